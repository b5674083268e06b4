using Valnenix.CLM;

namespace Valnenix.OEM.CLM.Core
{
    /// <summary>
    /// Creates the data provider for a license string.
    /// </summary>
    internal static class LicenseDataProviderFactory
    {
        /// <summary>
        /// Creates the provider for a key code or for the path of a license file
        /// </summary>
        internal static ILicenseDataProvider GetDataProvider(bool useLicenseKeyCode, string licenseString,
            EncryptionDictionary encryptionMap, EnforcementDictionary flagMap)
        {
            return GetDataProvider(useLicenseKeyCode ? DataProviderTypes.KeyCode : DataProviderTypes.IniFile, licenseString, encryptionMap, flagMap);
        }

        /// <summary>
        /// Creates the provider of the given type
        /// </summary>
        internal static ILicenseDataProvider GetDataProvider(DataProviderTypes type, string licenseString,
            EncryptionDictionary encryptionMap, EnforcementDictionary flagMap)
        {
            if (type == DataProviderTypes.KeyCode)
            {
                return new KeyCodeLicenseDataProvider(licenseString, encryptionMap);
            }

            return new IniFileLicenseDataProvider(licenseString, encryptionMap);
        }
    }
}
