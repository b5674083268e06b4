using Valnenix.CLM.Interfaces;
using Valnenix.OEM.CLM.OEM;

namespace Valnenix.OEM.CLM.Core
{
    /// <summary>
    /// Creates the reader of a license.
    /// </summary>
    internal static class LicenseReaderFactory
    {
        /// <summary>
        /// Creates the reader of the license that the provider holds
        /// </summary>
        internal static ILicenseReader GetLicenseReader(ILicenseDataProvider licenseDataProvider, IAgentNameProvider agentNameProvider,
            IOEMLicenseChecker oemLicenseChecker, bool useLicenseKeyCode)
        {
            return new LicenseReader(licenseDataProvider);
        }
    }
}
