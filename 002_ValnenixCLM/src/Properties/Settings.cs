using System.Configuration;

namespace Valnenix.CLM.Properties
{
    /// <summary>
    /// Settings of the licensing module, read from the application's configuration file with
    /// the defaults given here.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        /// <summary>
        /// The shared settings object
        /// </summary>
        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Whether online licenses send heartbeats to the licensing web service
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("True")]
        public bool OutageHeartBeatEnabled
        {
            get { return (bool)this["OutageHeartBeatEnabled"]; }
        }

        /// <summary>
        /// Minutes between two heartbeats
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("15")]
        public int HeartBeatIntervalMinutes
        {
            get { return (int)this["HeartBeatIntervalMinutes"]; }
        }

        /// <summary>
        /// Address of the licensing web service; the endpoint of a location is appended to it
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("http://localhost:8735/LicensorService")]
        public string LicensingServiceAddress
        {
            get { return (string)this["LicensingServiceAddress"]; }
        }

        /// <summary>
        /// The administration server that hosts the Central License Service, as "address:port",
        /// used when the application names no server
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("localhost:8736")]
        public string CentralLicenseServer
        {
            get { return (string)this["CentralLicenseServer"]; }
        }
    }
}
