using System.Configuration;
using Valnenix.CLM.Interfaces;
using Valnenix.Diagnostics;

namespace Valnenix.CLM
{
    /// <summary>
    /// Reads the licensing features from the appSettings of the application's configuration
    /// file. A missing or unreadable value switches the feature off.
    /// </summary>
    internal class ConfigFeaturesReader : IConfigFeaturesReader
    {
        private const string UseLicenseKeyCodeKey = "UseLicenseKeyCode";
        private const string ShowLocationDropDownKey = "ShowLicensingLocationDropDown";

        public bool UseLicenseKeyCode()
        {
            return ReadFlag(UseLicenseKeyCodeKey);
        }

        public bool ShouldLocationDropDownBeVisible()
        {
            return ReadFlag(ShowLocationDropDownKey);
        }

        private static bool ReadFlag(string key)
        {
            Logger.MethodStart("ConfigFeaturesReader::ReadFlag", key);
            bool result;
            if (!bool.TryParse(ConfigurationManager.AppSettings[key], out result))
            {
                result = false;
            }

            Logger.MethodEnd("ConfigFeaturesReader::ReadFlag", result);
            return result;
        }
    }
}
