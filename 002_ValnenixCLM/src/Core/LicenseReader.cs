/*
 * Guards a license data provider so that nothing is read unless IsHealthy is true. GetLicenseId
 * then reports false with empty outputs. GetValue throws a LicenseNotValid LicensingException
 * whose message names the provider's Status.
 */
using System;
using Valnenix.CLM.CLS.Exceptions;
using Valnenix.CLM.SharedTypes.ClientErrorCodes;

namespace Valnenix.OEM.CLM.Core
{
    /// <summary>
    /// Reads the contents of a license; nothing is read from a license that is not valid.
    /// </summary>
    internal class LicenseReader : ILicenseReader
    {
        internal LicenseReader(ILicenseDataProvider licenseDataProvider)
        {
            LicenseDataProvider = licenseDataProvider;
        }

        public ILicenseDataProvider LicenseDataProvider { get; private set; }

        public bool GetLicenseId(out string licenseId, out bool isOnline)
        {
            // The outputs are set first, so an unhealthy license yields an empty id and offline.
            licenseId = "";
            isOnline = false;
            if (!LicenseDataProvider.IsHealthy)
            {
                return false;
            }

            licenseId = LicenseDataProvider.GetValue("License", "Id") ?? "";
            // The license is online only when Enforcement equals "Online", ignoring case; a
            // missing value means offline.
            isOnline = string.Equals(LicenseDataProvider.GetValue("License", "Enforcement"), "Online", StringComparison.OrdinalIgnoreCase);
            return licenseId.Length > 0;
        }

        public string GetValue(string section, string key)
        {
            if (!LicenseDataProvider.IsHealthy)
            {
                throw new LicensingException((int)ClientErrorCodes.ClientErrorCode.LicenseNotValid,
                    "No valid license (" + LicenseDataProvider.Status + ")");
            }

            return LicenseDataProvider.GetValue(section, key);
        }
    }
}
