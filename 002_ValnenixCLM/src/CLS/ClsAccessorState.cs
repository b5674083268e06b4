namespace Valnenix.CLM.CLS
{
    /// <summary>
    /// The state of the connection to the Central License Service.
    /// </summary>
    internal enum ClsAccessorState
    {
        NoServer = 0,
        NoLicenseService,
        Fail,
        ReadyForChecks,
    }
}
