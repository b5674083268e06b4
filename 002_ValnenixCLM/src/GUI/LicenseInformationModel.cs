using System.IO;
using Microsoft.Win32;
using Valnenix.CLM.Interfaces;
using Valnenix.CLM.SharedTypes.ClientErrorCodes;
using Valnenix.CLM.Tokeniser;
using Valnenix.Controls;
using Valnenix.Diagnostics;
using Valnenix.OEM.CLM.Core;

namespace Valnenix.CLM.GUI
{
    /// <summary>
    /// What the license dialog shows and changes: the installed license string, its history,
    /// the state of the license and of the Central License Service connection.
    /// </summary>
    internal class LicenseInformationModel
    {
        private readonly EncryptionDictionary _encryptionMap;
        private readonly EnforcementDictionary _flagMap;
        private readonly IClsAccessor _clsAccessor;

        /// <summary>
        /// Constructor
        /// </summary>
        internal LicenseInformationModel(string licenseString, EncryptionDictionary encryptionMap, EnforcementDictionary flagMap, IClsAccessor clsAccessor,
            IAgentNameProvider agentNameProvider, ApplicationId applicationId, RegistryRootPathProvider registryRootPathProvider, IHistoryComboBoxManager historyManager)
        {
            _encryptionMap = encryptionMap;
            _flagMap = flagMap;
            _clsAccessor = clsAccessor;
            HistoryProvider = historyManager as IHistoryComboBoxProvider;
            Evaluate(licenseString);
        }

        /// <summary>
        /// The installed license string: a license file path or a key code
        /// </summary>
        internal string LicenseString { get; private set; }

        /// <summary>
        /// The license history for the dialog's history combo box
        /// </summary>
        internal IHistoryComboBoxProvider HistoryProvider { get; private set; }

        /// <summary>
        /// The state of the license when the dialog last showed it
        /// </summary>
        internal ClientErrorCodes.ClientErrorCode OASAgentStateOnLastDisplay { get; private set; }

        /// <summary>
        /// What the dialog says about the license
        /// </summary>
        internal string StatusText { get; private set; }

        /// <summary>
        /// What the dialog says about the Central License Service
        /// </summary>
        internal string ServerText
        {
            get
            {
                return _clsAccessor.IsConnectedToServer
                    ? "Connected to the Central License Service at " + _clsAccessor.ServerAddress
                    : "Not connected to the Central License Service";
            }
        }

        /// <summary>
        /// Installs a license string for the application; an empty string removes the license
        /// </summary>
        internal void ApplyLicenseString(string licenseString)
        {
            Logger.MethodStart("LicenseInformationModel::ApplyLicenseString", licenseString);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Expander.ExpandTokenisedString(TokenisedStrings.STR_LIC_REGISTRY_PATH)))
            {
                if (string.IsNullOrEmpty(licenseString))
                {
                    key.DeleteValue("0", false);
                }
                else
                {
                    key.SetValue("0", licenseString);
                }
            }

            Evaluate(licenseString);
            Logger.MethodEnd("LicenseInformationModel::ApplyLicenseString", OASAgentStateOnLastDisplay);
        }

        private void Evaluate(string licenseString)
        {
            LicenseString = licenseString ?? "";
            bool isFile = LicenseString.IndexOfAny(new[] { '\\', '/' }) >= 0 || Path.HasExtension(LicenseString);
            ILicenseDataProvider provider = LicenseDataProviderFactory.GetDataProvider(
                isFile ? DataProviderTypes.IniFile : DataProviderTypes.KeyCode, LicenseString, _encryptionMap, _flagMap);
            OASAgentStateOnLastDisplay = provider.IsHealthy ? ClientErrorCodes.ClientErrorCode.NoError : ClientErrorCodes.ClientErrorCode.LicenseNotValid;
            switch (provider.Status)
            {
                case LicenseDataProviderState.Missing:
                    StatusText = LicenseString.Length == 0 ? "No license is installed." : "The license file was not found.";
                    break;
                case LicenseDataProviderState.Malformed:
                    StatusText = "The license is not in a readable form.";
                    break;
                case LicenseDataProviderState.NotVerified:
                    StatusText = "The license could not be verified.";
                    break;
                default:
                    StatusText = "The license is valid.";
                    break;
            }
        }
    }
}
