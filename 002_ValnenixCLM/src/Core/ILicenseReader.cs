namespace Valnenix.OEM.CLM.Core
{
    /// <summary>
    /// Reads the contents of a valid license.
    /// </summary>
    internal interface ILicenseReader
    {
        /// <summary>
        /// The license data read from
        /// </summary>
        ILicenseDataProvider LicenseDataProvider { get; }

        /// <summary>
        /// Gets the id of the license and whether it is enforced online
        /// </summary>
        /// <returns>False when the license is not valid or has no id</returns>
        bool GetLicenseId(out string licenseId, out bool isOnline);

        /// <summary>
        /// Gets a value of the license; throws a LicenseNotValid LicensingException when the
        /// license is not valid
        /// </summary>
        string GetValue(string section, string key);
    }
}
