namespace Valnenix.AdminServer.Common.Cam
{
    /// <summary>
    /// The kind of object that a session on an administration server is opened for.
    /// </summary>
    internal enum CommandObjectType
    {
        Service = 1,
    }
}
