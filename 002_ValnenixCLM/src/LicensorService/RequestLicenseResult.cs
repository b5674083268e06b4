namespace Valnenix.CLM.LicensorService
{
    /// <summary>
    /// What the licensing web service did with a license request.
    /// </summary>
    internal enum RequestLicenseResult
    {
        None = 0,
        KeySendingInitiated,
        KeyAlreadyRequested,
    }
}
