namespace Valnenix.CLM.LicensorService
{
    /// <summary>
    /// The state of a license at the licensing web service.
    /// </summary>
    internal enum LicenseStatus
    {
        NotExists = 0,
        Active,
    }
}
