namespace Valnenix.AdminServer.Common.Cam
{
    /// <summary>
    /// A service that an administration server offers.
    /// </summary>
    internal class ServiceInformation
    {
        /// <summary>
        /// Name of the service
        /// </summary>
        internal string Name { get; private set; }
    }
}
