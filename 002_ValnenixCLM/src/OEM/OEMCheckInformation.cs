using System.Collections.Generic;
using System.Windows.Forms;
using Valnenix.OEM.CLM.Core;

namespace Valnenix.OEM.CLM.OEM
{
    /// <summary>
    /// What an OEM check needs: the owner window, the application's folder and the license.
    /// </summary>
    internal class OEMCheckInformation
    {
        private readonly ILicenseDataProvider _licenseDataProvider;

        internal OEMCheckInformation(IWin32Window parentWindow, string executableDirectoryPath, ILicenseDataProvider licenseDataProvider)
        {
            _licenseDataProvider = licenseDataProvider;
        }

        /// <summary>
        /// Gets the checker of the OEM licensee that the license names
        /// </summary>
        /// <param name="oemDict">The OEM licensees known to the application: OEM code → name</param>
        internal IOEMLicenseChecker GetOEMLicensee(Dictionary<string, string> oemDict)
        {
            string licensee = null;
            string oemCode = _licenseDataProvider.IsHealthy ? _licenseDataProvider.GetValue("License", "Oem") : null;
            if (oemCode != null && oemDict != null)
            {
                oemDict.TryGetValue(oemCode, out licensee);
            }

            return new OEMLicenseChecker(licensee);
        }
    }
}
