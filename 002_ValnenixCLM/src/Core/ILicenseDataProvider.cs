using Valnenix.CLM;

namespace Valnenix.OEM.CLM.Core
{
    /// <summary>
    /// The data of one license.
    /// </summary>
    internal interface ILicenseDataProvider
    {
        /// <summary>
        /// What was found
        /// </summary>
        LicenseDataProviderState Status { get; }

        /// <summary>
        /// Whether the license is valid
        /// </summary>
        bool IsHealthy { get; }

        /// <summary>
        /// The application's agents and their license codes
        /// </summary>
        EncryptionDictionary EncryptionMap { get; }

        /// <summary>
        /// A value of the license, or null when it has none
        /// </summary>
        string GetValue(string section, string key);
    }
}
