namespace Valnenix.CLM.SharedTypes.PowerControlsAgents
{
    /// <summary>
    /// The agents of the suite that a license can enable.
    /// </summary>
    internal enum PowerControlsAgent
    {
        Exchange = 1,
        SharePoint = 2,
    }
}
