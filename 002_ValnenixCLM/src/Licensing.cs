using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Unity;
using Microsoft.Win32;
using Valnenix.BrandConfig;
using Valnenix.BrandConfig.BrandResourceWrapper;
using Valnenix.BrandSpecificServices.Services;
using Valnenix.CLM.CLS;
using Valnenix.CLM.CLS.Exceptions;
using Valnenix.CLM.CLS.Interfaces;
using Valnenix.CLM.CLS.UserControls;
using Valnenix.CLM.GUI;
using Valnenix.CLM.Interfaces;
using Valnenix.CLM.LicensorService;
using Valnenix.CLM.Properties;
using Valnenix.CLM.SharedTypes.ApplicationIds;
using Valnenix.CLM.SharedTypes.ClientErrorCodes;
using Valnenix.CLM.SharedTypes.PowerControlsAgents;
using Valnenix.CLM.Tokeniser;
using Valnenix.Controls.Licensing;
using Valnenix.Diagnostics;
using Valnenix.OEM.CLM.Core;
using Valnenix.OEM.CLM.OEM;
using Valnenix.PowerControls.IocTools;

namespace Valnenix.CLM
{
// ReSharper disable once CheckNamespace

    /// <summary>
    /// Licensing class: this is the main class that handles the license we are 
    /// using right now
    /// </summary>
    internal class Licensing : IDisposable
    {
        #region Private fields

        private ClientIdentifier _clientIdentifier;
        private bool _disposed;
        private readonly IAgentNameProvider _agentNameProvider;
        private readonly string _executableDirectoryPath;
        private readonly EncryptionDictionary _encryptionMap;
        private static HeartBeat _heartBeatInstance;
        private readonly EnforcementDictionary _flagMap;
        private IClsAccessor _clsAccessor;
        private readonly RegistryRootPathProvider _registryRootPathProvider;
        private readonly IRegistryService _registryService;
        private readonly IHistoryComboBoxManager _historyManager;
        private ServerLocation? _lasLocation;

        #endregion Private fields

        #region Constructors

        #region public

        /// <summary> 
        /// Constructor
        /// </summary>
        /// <param name="clientIdentifier">The displayable name of the application and its unique identifier</param>
        /// <param name="oasConnectInfo">Connection information for interacting with the OAS assembly</param>
        /// <param name="executableDirectoryPath">the directory where the executable of the application resides</param>
        /// <param name="encryptionMap">A map of encryption values</param>
        /// <param name="flagMap">A map of enforcement flags</param>
        /// <param name="agentNameProvider">Object that can resolve agent names from identifiers</param>
        internal Licensing(ClientIdentifier clientIdentifier, OasConnectInfo oasConnectInfo, string executableDirectoryPath,
            EncryptionDictionary encryptionMap, EnforcementDictionary flagMap, IAgentNameProvider agentNameProvider, RegistryRootPathProvider registryRootPathProvider)
        {
            Logger.MethodStart("Licensing::Licensing", clientIdentifier, oasConnectInfo, executableDirectoryPath);

            IConfigFeaturesReader configFeaturesReader = new ConfigFeaturesReader();
            UseLicenseKeyCode = configFeaturesReader.UseLicenseKeyCode();
            UseLocationSelectionFeature = configFeaturesReader.ShouldLocationDropDownBeVisible();

            _clientIdentifier = clientIdentifier;
            _executableDirectoryPath = executableDirectoryPath;
            _encryptionMap = encryptionMap;
            _flagMap = flagMap;
            _agentNameProvider = agentNameProvider;
            _registryRootPathProvider = registryRootPathProvider;

            // License history is kept under the current user hive, per application id.
            _registryService = DependencyInjection.Container.Instance.Resolve<IRegistryServiceFactory>().CreateRegistryLicenseHistoryService(
                _clientIdentifier.ApplicationId, Registry.CurrentUser);
            _historyManager = new HistoryComboProvider(_registryService);

            // Set on the passed connection info before ClsAccessor is created from it below.
            oasConnectInfo.ConnectionProgressAssemblyName = BrandResourceWrapper.BrandSpecific.Texts.IDS_BRAND_OAS_CONNECT_PROGRESS_DLL;

            // This needs UseLicenseKeyCode, so it runs after the config read. When key codes are
            // used, history entries matching the ini filter are deleted so the history offers no
            // license file paths.
            CleanUpRegistryValuesIfNeeded();

            _clsAccessor = new ClsAccessor(clientIdentifier, oasConnectInfo);

            // The constructor already builds a security object through the heartbeat start, which
            // needs _clsAccessor and all maps set above.
            RestartHeartBeat();

            Logger.MethodEnd("Licensing::Licensing");
        }

        /// <summary>
        /// Update in the registry
        /// </summary>
        private void CleanUpRegistryValuesIfNeeded()
        {
            // Nothing is removed when license files are in use.
            if (UseLicenseKeyCode)
            {
                _historyManager.DeleteValues(HistoryComboProvider.IsIniFilter);
            }
        }

        #endregion public

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Whether license key codes are used instead of license files
        /// </summary>
        public bool UseLicenseKeyCode { get; set; }

        /// <summary>
        /// Whether the licensing server location can be selected
        /// </summary>
        public bool UseLocationSelectionFeature { get; set; }

        #endregion Properties

        #region Public methods

        #region CLM main interface methods

        /// <summary>
        /// Show license information dialog
        /// </summary>
        /// <param name="parentWindow">Parent window</param>
        /// <param name="oasAgentStateOnLastDisplay">last known state of OAS agent after closing license dialog</param>
        /// <param name="licenseHasChanged">whether or not the license has changed in the dialog just now</param>
        /// <returns>Dialog result of license info dialog</returns>
        internal DialogResult ShowLicenseDialog(IWin32Window parentWindow, out ClientErrorCodes.ClientErrorCode oasAgentStateOnLastDisplay,
            out bool licenseHasChanged)
        {
            Logger.MethodStart("Licensing::ShowLicenseDialog", parentWindow);
            ThrowIfDisposed();

            LicenseInformationDialog lid = new LicenseInformationDialog(
                new RegistryService(Expander.ExpandTokenisedString(TokenisedStrings.STR_REGISTRY_ROOT_PATH), Registry.CurrentUser));
            _clsAccessor.ParentWindow = parentWindow;

            string licenseStringOnDialogShow = GetLicenseStringFromRegistry(_clientIdentifier.ApplicationId);
            LicenseInformationModel licenseInformationModel = new LicenseInformationModel(licenseStringOnDialogShow, _encryptionMap,
                _flagMap, _clsAccessor, _agentNameProvider, _clientIdentifier.ApplicationId, _registryRootPathProvider, _historyManager);
            lid.Model = licenseInformationModel;

            DialogResult highLevelResult = lid.ShowDialog(parentWindow);
            // Comparing with the string read before the dialog opened tells whether the dialog
            // changed the stored license. A changed license or a changed location restarts the
            // heartbeat so it runs with the current license id and server.
            licenseHasChanged = licenseStringOnDialogShow != GetLicenseStringFromRegistry(_clientIdentifier.ApplicationId);
            if (licenseHasChanged || lid.LocationHasChanged)
            {
                RestartHeartBeat();
            }

            oasAgentStateOnLastDisplay = licenseInformationModel.OASAgentStateOnLastDisplay;

            Logger.MethodEnd("Licensing::ShowLicenseDialog", highLevelResult);
            return highLevelResult;
        }

        /// <summary>
        /// Display the policy disclosure, then, if Ok is pressed on that, the license request form
        /// </summary>
        /// <param name="parentWindow">Parent window</param>
        /// <returns>The dialog result</returns>
        internal DialogResult ShowLicensePrivacyDisclosureDialog(IWin32Window parentWindow)
        {
            Logger.MethodStart("Licensing::ShowLicensePrivacyDisclosureDialog", parentWindow);
            ThrowIfDisposed();

            LicensePrivacyDisclosure disclosureDialog =
                new LicensePrivacyDisclosure(BrandResourceWrapper.BrandSpecific.Texts.IDS_PRIVACY_POLICY_TEXT);
            DialogResult result = disclosureDialog.ShowDialog(parentWindow);
            // The request form opens only after the disclosure is accepted; any other result is
            // returned unchanged.
            if (result == DialogResult.OK)
            {
                LicenseCodeRequest dialog = new LicenseCodeRequest(new RegistryService(
                    Expander.ExpandTokenisedString(TokenisedStrings.STR_REGISTRY_ROOT_PATH), Registry.CurrentUser));
                result = dialog.ShowDialog(parentWindow);

                if (result == DialogResult.OK)
                {
                    try
                    {
                        // The service is contacted at the location picked on the request form, not
                        // the cached licensing location.
                        IServiceFacade serviceFacade = new ServiceFacade(dialog.CustomerLocation);
                        RequestLicenseResponse response = serviceFacade.RequestLicense(dialog.GatheredCustomerData);
                        // A successful response with a result other than the two handled cases
                        // shows no message and returns OK.
                        if (response.IsSuccessful)
                        {
                            switch (response.Result)
                            {
                                case RequestLicenseResult.KeySendingInitiated:
                                    Logger.Write("License request initiated successfully.", TraceLevel.Info);
                                    MessageBox.Show(parentWindow,
                                                    Expander.ExpandTokenisedString(TokenisedStrings.STR_LICENSE_REQUEST_COMPLETION_NOTE),
                                                    Expander.ExpandTokenisedString(TokenisedStrings.STR_LICENSE_CODE_REQ_TITLE));
                                    break;
                                case RequestLicenseResult.KeyAlreadyRequested:
                                    Logger.Write("License has already been requested for the specified email.", TraceLevel.Warning);
                                    MessageBox.Show(parentWindow,
                                                    Expander.ExpandTokenisedString(
                                                        TokenisedStrings.STR_LICENSE_REQUEST_ALREADY_REQUESTED),
                                                    Expander.ExpandTokenisedString(TokenisedStrings.STR_LICENSE_CODE_REQ_TITLE),
                                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    break;
                            }
                        }
                        else
                        {
                            Logger.Write("Unsuccessful service request", TraceLevel.Error);
                            MessageBox.Show(parentWindow,
                                            Expander.ExpandTokenisedString(TokenisedStrings.STR_LICENSE_REQUEST_UNSUCCESSFUL),
                                            Expander.ExpandTokenisedString(TokenisedStrings.STR_LICENSE_CODE_REQ_TITLE),
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                            // Abort marks a service failure, distinct from Cancel by the user.
                            result = DialogResult.Abort;
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger.Fail(exception.Message, true);
                        // Any exception during the request also yields Abort.
                        result = DialogResult.Abort;
                        MessageBox.Show(parentWindow, Expander.ExpandTokenisedString(TokenisedStrings.STR_LICENSE_REQUEST_FAILED_NOTE),
                                        Expander.ExpandTokenisedString(TokenisedStrings.STR_LICENSE_CODE_REQ_TITLE), MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);
                    }
                }
            }

            Logger.MethodEnd("Licensing::ShowLicensePrivacyDisclosureDialog", result);
            return result;
        }

        /// <summary>
        /// Starting up the HEARTBEAT
        /// </summary>
        internal void RestartHeartBeat()
        {
            Logger.MethodStart("Licensing::RestartHeartBeat");

            try
            {
                // The previous heartbeat is always stopped first so at most one runs.
                // _heartBeatInstance is static, so all Licensing instances share it and the last
                // restart wins.
                StopHeartBeat();

                if (Settings.Default.OutageHeartBeatEnabled)
                {
                    string licenseId;
                    // No parent window is passed, so anything this security object shows has no
                    // owner.
                    using (ISecurity licensingSecurity = CreateSecurity(null))
                    {
                        bool isOnline;
                        // Licenses without an id, or not enforced online, get no heartbeat; the
                        // early return leaves it stopped.
                        if (!licensingSecurity.LicenseReader.GetLicenseId(out licenseId, out isOnline) || string.IsNullOrEmpty(licenseId) || !isOnline)
                        {
                            return;
                        }
                    }

                    string registryRootPath = Expander.ExpandTokenisedString(TokenisedStrings.STR_REGISTRY_ROOT_PATH);
                    string registryLasOutageInformation = Expander.ExpandTokenisedString(TokenisedStrings.STR_REGISTRY_LAS_OUTAGE_INFORMATION);
                    IOutageLogger outageLogger = new OutageLogger(registryRootPath, registryLasOutageInformation);
                    // False is passed so a missing location is not thrown here; the heartbeat then
                    // talks to ServerLocation.Undefined.
                    IServiceFacade serviceFacade = new ServiceFacade(TryReadServerLocation(false));
                    _heartBeatInstance = new HeartBeat(licenseId, outageLogger, serviceFacade);
                }
            }
            catch (Exception x)
            {
                // Failures are only logged; licensing carries on without a heartbeat.
                Logger.Fail(x.Message, true);   // doesn't disable LAS usage
            }
            finally
            {
                Logger.MethodEnd("Licensing::RestartHeartBeat");
            }
        }

        /// <summary>
        /// Turning off the HEARTBEAT if it's active
        /// </summary>
        internal void StopHeartBeat()
        {
            Logger.MethodStart("Licensing::StopHeartBeat");
            try
            {
                if (_heartBeatInstance != null)
                {
                    _heartBeatInstance.Dispose();
                    _heartBeatInstance = null;
                }
            }
            catch (Exception x)
            {
                // A failing Dispose is only logged; the field may then keep the old instance.
                Logger.Fail(x.Message, true);   // doesn't disable LAS usage
            }
            finally
            {
                Logger.MethodEnd("Licensing::StopHeartBeat");
            }
        }

        /// <summary>
        /// Shows notification dialog on free trial mode.
        /// </summary>
        /// <param name="parentWindow">Parent window</param>
        /// <param name="isFreeTrial">Indicates if free trial is being used or not</param>
        /// <returns>The result of the licensing procedure</returns>
        internal ClientErrorCodes.ClientErrorCode FreeTrialModeCheck(IWin32Window parentWindow, out bool isFreeTrial)
        {
            Logger.MethodStart("Licensing.FreeTrialModeCheck");
            ThrowIfDisposed();

            ClientErrorCodes.ClientErrorCode result = ClientErrorCodes.ClientErrorCode.NoError;
            isFreeTrial = false;

            try
            {
                // skipLocationCheck is true, so the trial check never reads the location or probes
                // licensing servers.
                using (ISecurity security = CreateSecurity(parentWindow, true))
                {
                    if (security.IsFreeTrial())
                    {
                        isFreeTrial = true;
                        double daysRemaining;
                        bool unlimited;
                        bool defaultLicense;
                        bool gracePeriodStarted;
                        if (!security.GetDaysRemaining(out daysRemaining, out unlimited, out defaultLicense, out gracePeriodStarted))
                        {
                            // If the remaining days cannot be determined, the dialog shows 0.
                            daysRemaining = 0;
                        }

                        // The cast truncates toward zero, so 2.9 days remaining is shown as 2.
                        FreeTrialDialog freeTrialDialog = new FreeTrialDialog((int)daysRemaining, this, UseLicenseKeyCode);
                        // Only Cancel counts as declining the trial; any other way of closing the
                        // dialog counts as accepting it.
                        result = freeTrialDialog.ShowDialog(parentWindow) == DialogResult.Cancel
                                     ? ClientErrorCodes.ClientErrorCode.FreeTrialLicenseUsageCanceled
                                     : ClientErrorCodes.ClientErrorCode.NoError;
                    }

                    return result;
                }
            }
            catch (LicensingException licEx)
            {
                // The exception code is cast directly, so LicensingException codes must use
                // ClientErrorCode values.
                result = (ClientErrorCodes.ClientErrorCode)licEx.ErrorCode;
                return result;
            }
            finally
            {
                Logger.MethodEnd("Licensing.FreeTrialModeCheck", result);
            }
        }

        /// <summary>
        /// Checks license. Common processing for all kind of licences.
        /// </summary>
        /// <param name="parentWindow">Parent window</param>
        /// <returns>The result of the licensing procedure.</returns>
        internal ClientErrorCodes.ClientErrorCode GeneralLicenseCheck(IWin32Window parentWindow)
        {
            Logger.MethodStart("Licensing::GeneralLicenseCheck");
            ThrowIfDisposed();

            // Stays LicenseNotValid only if a non-licensing exception escapes, in which case it is
            // only logged.
            ClientErrorCodes.ClientErrorCode result = ClientErrorCodes.ClientErrorCode.LicenseNotValid;
            try
            {
                using (ISecurity security = CreateSecurity(parentWindow))
                {
                    int haspId;
                    // The dongle is checked first; on a mismatch the seat check is not attempted.
                    if (!security.CheckHaspMatchesLocalLicense(out haspId))
                    {
                        result = ClientErrorCodes.ClientErrorCode.HaspNotMatching;
                        return result;
                    }

                    // CheckSeat signals failure only by throwing LicensingException, which is
                    // turned into the returned code below.
                    security.CheckSeat();
                    result = ClientErrorCodes.ClientErrorCode.NoError;
                    return result;
                }
            }
            catch (LicensingException licEx)
            {
                result = (ClientErrorCodes.ClientErrorCode)licEx.ErrorCode;
                return result;
            }
            finally
            {
                Logger.MethodEnd("Licensing::GeneralLicenseCheck", result);
            }
        }

        /// <summary>
        /// Returns the name of the agent by the specified key.
        /// </summary>
        /// <param name="parentWindow">Parent window</param>
        /// <param name="agentKey">The agent key.</param>
        /// <param name="agentName">Returns the name of the agent if the agent has been enabled for the license and its 
        /// name can be found in the dictionary, empty string if there it is not found in the license or does not resolve
        /// to a known agent</param>
        /// <returns>Status code</returns>
        internal ClientErrorCodes.ClientErrorCode GetAgentNameByKey(IWin32Window parentWindow, PowerControlsAgent agentKey, out string agentName)
        {
            Logger.MethodStart("Licensing::GetAgentNameByKey", agentKey);
            // Set before ThrowIfDisposed so the out value is defined on every path that returns.
            agentName = "";
            ThrowIfDisposed();

            try
            {
                using (ISecurity security = CreateSecurity(parentWindow))
                {
                    // False from the lookup maps to UnknownAgent whether the agent is absent from
                    // the license or its name is unknown.
                    ClientErrorCodes.ClientErrorCode result = security.GetAgentNameByKey(agentKey, out agentName)
                                                                  ? ClientErrorCodes.ClientErrorCode.NoError
                                                                  : ClientErrorCodes.ClientErrorCode.UnknownAgent;
                    Logger.MethodEnd("Licensing::GetAgentNameByKey", result);
                    return result;
                }
            }
            catch (LicensingException licEx)
            {
                ClientErrorCodes.ClientErrorCode result = (ClientErrorCodes.ClientErrorCode)licEx.ErrorCode;
                Logger.MethodEnd("Licensing::GetAgentNameByKey", result);
                return result;
            }
        }

        /// <summary>
        /// Checks if the given agent key is present in the license.
        /// </summary>
        /// <param name="parentWindow">Parent window</param>
        /// <param name="agentKey">The agent key.</param>
        /// <returns>Status code</returns>
        internal ClientErrorCodes.ClientErrorCode CheckAgentKey(IWin32Window parentWindow, PowerControlsAgent agentKey)
        {
            Logger.MethodStart("Licensing::CheckAgentKey", agentKey);
            ThrowIfDisposed();

            try
            {
                using (ISecurity security = CreateSecurity(parentWindow))
                {
                    // False is passed as the second argument for every check made through this
                    // method.
                    ClientErrorCodes.ClientErrorCode result = security.CheckAgentKey(agentKey, false)
                                                                  ? ClientErrorCodes.ClientErrorCode.NoError
                                                                  : ClientErrorCodes.ClientErrorCode.UnknownAgent;
                    Logger.MethodEnd("Licensing::CheckAgentKey", result);
                    return result;
                }
            }
            catch (LicensingException licEx)
            {
                ClientErrorCodes.ClientErrorCode result = (ClientErrorCodes.ClientErrorCode)licEx.ErrorCode;
                Logger.MethodEnd("Licensing::CheckAgentKey", result);
                return result;
            }
        }

        /// <summary>
        /// Gets the current license's days remaining information.
        /// </summary>
        /// <param name="parentWindow">Parent window</param>
        /// <param name="daysRemaining">License days remaining</param>
        /// <param name="startDate">License start date</param>
        /// <param name="expirationDate">License expiration date</param>
        /// <param name="unlimited">Whether the license is unlimited or not</param>
        /// <param name="defaultLicense">Whether default license is used or not</param>
        /// <param name="isOnlineEnforcement">whether the license uses online enforcement</param>
        /// <returns>Status code</returns>
        internal ClientErrorCodes.ClientErrorCode GetExpirationInfo(IWin32Window parentWindow, out double daysRemaining,
            out DateTime? startDate, out DateTime? expirationDate, out bool unlimited, out bool defaultLicense, out bool isOnlineEnforcement)
        {
            Logger.MethodStart("Licensing::GetDaysRemaining", parentWindow);
            ThrowIfDisposed();

            daysRemaining = 0;
            unlimited = defaultLicense = false;
            isOnlineEnforcement = false;
            startDate = null;
            expirationDate = null;
            ClientErrorCodes.ClientErrorCode result = ClientErrorCodes.ClientErrorCode.Undefined;
            try
            {
                using (ISecurity security = CreateSecurity(parentWindow))
                {
                    string licenseId;
                    bool isOnline;
                    // Online licenses get their expiry from the licensing service; on that path
                    // defaultLicense stays false and GracePeriodStarted is never reported.
                    if (security.LicenseReader.GetLicenseId(out licenseId, out isOnline))
                    {
                        if (isOnline)
                        {
                            isOnlineEnforcement = true;
                            return security.GetOnlineExpirationInfo(out daysRemaining, out startDate, out expirationDate, out unlimited);
                        }
                    }

                    bool gracePeriodStarted;
                    // For a failed local read the out values keep whatever GetDaysRemaining set.
                    result = !security.GetDaysRemaining(out daysRemaining, out unlimited, out defaultLicense, out gracePeriodStarted)
                                    ? ClientErrorCodes.ClientErrorCode.LicenseNotValid
                                    : ClientErrorCodes.ClientErrorCode.NoError;

                    // A started grace period overrides both NoError and LicenseNotValid.
                    if (gracePeriodStarted)
                    {
                        result = ClientErrorCodes.ClientErrorCode.GracePeriodStarted;
                    }

                    return result;
                }
            }
            catch (LicensingException licEx)
            {
                result = (ClientErrorCodes.ClientErrorCode)licEx.ErrorCode;
                Logger.MethodEnd("Licensing::GetDaysRemaining", result);
                return result;
            }
            finally
            {
                Logger.MethodEnd("Licensing::GetDaysRemaining", result);
            }
        }

        /// <summary>
        /// Checks exchange server name
        /// </summary>
        /// <param name="parentWindow">Parent window</param>
        /// <param name="serverName">Server name</param>
        /// <returns>Status code describing the result of the check</returns>
        internal ClientErrorCodes.ClientErrorCode CheckExchangeServerName(IWin32Window parentWindow, String serverName)
        {
            Logger.MethodStart("Licensing::CheckExchangeServerName", parentWindow, serverName);
            ThrowIfDisposed();

            try
            {
                using (ISecurity security = CreateSecurity(parentWindow))
                {
                    // A name that does not match the license is reported as MappingError.
                    ClientErrorCodes.ClientErrorCode result = security.CheckExchangeServerName(serverName)
                                                                  ? ClientErrorCodes.ClientErrorCode.NoError
                                                                  : ClientErrorCodes.ClientErrorCode.MappingError;
                    Logger.MethodEnd("Licensing::CheckExchangeServerName", result);
                    return result;
                }
            }
            catch (LicensingException licEx)
            {
                ClientErrorCodes.ClientErrorCode result = (ClientErrorCodes.ClientErrorCode)licEx.ErrorCode;
                Logger.MethodEnd("Licensing::CheckExchangeServerName", result);
                return result;
            }
        }

        /// <summary>
        /// Checks SharePoint database
        /// </summary>
        /// <param name="parentWindow">Parent window</param>
        /// <param name="databaseName">The name of the database</param>
        /// <param name="identifier">The server identifier of the database</param>
        /// <returns>Status code describing the result of the check</returns>
        internal ClientErrorCodes.ClientErrorCode CheckSharePointDatabase(IWin32Window parentWindow, String databaseName, Guid identifier)
        {
            Logger.MethodStart("Licensing::CheckSharePointDatabase", parentWindow, databaseName, identifier);
            ThrowIfDisposed();

            try
            {
                using (ISecurity security = CreateSecurity(parentWindow))
                {
                    // A database that does not match the license is reported as
                    // DatabaseMappingError.
                    ClientErrorCodes.ClientErrorCode result = security.CheckSharePointDatabase(databaseName, identifier)
                                                                  ? ClientErrorCodes.ClientErrorCode.NoError
                                                                  : ClientErrorCodes.ClientErrorCode.DatabaseMappingError;
                    Logger.MethodEnd("Licensing::CheckSharePointDatabase", result);
                    return result;
                }
            }
            catch (LicensingException licEx)
            {
                ClientErrorCodes.ClientErrorCode result = (ClientErrorCodes.ClientErrorCode)licEx.ErrorCode;
                Logger.MethodEnd("Licensing::CheckSharePointDatabase", result);
                return result;
            }
        }

        /// <summary>
        /// Gets the HASP key id.
        /// </summary>
        /// <param name="readFromHasp">Whether to read the data from HASP or from registry </param>
        /// <param name="id">The HASP key id.</param>
        /// <returns>true if the id is found, false otherwise.</returns>
        internal bool GetHaspKeyId(bool readFromHasp, out String id)
        {
            Logger.MethodStart("Licensing::GetHaspKeyId", readFromHasp);
            ThrowIfDisposed();

            try
            {
                // No parent window is used, so this works before any window exists.
                using (ISecurity security = CreateSecurity(null))
                {
                    bool result = security.GetHaspKeyId(readFromHasp, out id);
                    Logger.MethodEnd("Licensing::GetHaspKeyId", result);
                    return result;
                }
            }
            catch (LicensingException licenseEx)
            {
                // On failure the id is emptied so callers never see a partial value.
                id = String.Empty;
                Logger.Write(licenseEx.Message);
                Logger.MethodEnd("Licensing::GetHaspKeyId", false);
                return false;
            }
        }

        /// <summary>
        /// Gets the product edition.
        /// </summary>
        /// <param name="parentWindow">Parent window</param>
        /// <returns>The activated product edition</returns>
        internal String GetProductEdition(IWin32Window parentWindow)
        {
            Logger.MethodStart("Licensing::GetProductEdition");
            ThrowIfDisposed();

            try
            {
                using (ISecurity security = CreateSecurity(parentWindow))
                {
                    String result = security.GetProductEdition();
                    Logger.MethodEnd("Licensing::GetProductEdition", result);
                    return result;
                }
            }
            catch (LicensingException licenseEx)
            {
                Logger.Write(licenseEx.Message);
                Logger.MethodEnd("Licensing::GetProductEdition", "");
                // Empty string means the edition could not be read.
                return "";
            }
        }

        /// <summary>
        /// Gets the mailbox limit of the license. If enforced value is set to true, there'll be an not-to-be exceeded
        /// limit, otherwise, the value serves as a guideline, which should not be "physically" enforced, rather, we should
        /// just "caution" the user. When the product used doesn't uses mailboxes (eg. EV), then we'll get 0 as mailboxLimit value.
        /// </summary>
        /// <param name="parentWindow">Parent window</param>
        /// <param name="mailboxLimit">Mailbox limit of the license</param>
        /// <param name="enforced">Whether the limit is enforced or not</param>
        /// <returns>The type of the enforcement</returns>
        internal MailboxEnforcementType GetMailboxLimit(IWin32Window parentWindow, out int mailboxLimit, out bool enforced)
        {
            Logger.MethodStart("Licensing::GetMailboxLimit");
            ThrowIfDisposed();

            try
            {
                using (ISecurity security = CreateSecurity(parentWindow))
                {
                    // For products without mailboxes the limit comes back as 0.
                    MailboxEnforcementType result = security.GetMailboxLimit(out mailboxLimit, out enforced);
                    Logger.MethodEnd("Licensing::GetMailboxLimit", result);
                    return result;
                }
            }
            catch (LicensingException licenseEx)
            {
                Logger.Write(licenseEx.Message);
                Logger.MethodEnd("Licensing::GetMailboxLimit", false);
                // On failure the limit is 0 and enforced is true with type None; callers must
                // check the type before treating 0 as a hard limit.
                mailboxLimit = 0;
                enforced = true;
                return MailboxEnforcementType.None;
            }
        }

        /// <summary>
        /// Gets the terabyte limit of the license. If enforced value is set to true, there'll be an not-to-be exceeded
        /// limit, otherwise, the value serves as a guideline, which should not be "physically" enforced, rather, we should
        /// just "caution" the user.
        /// </summary>
        /// <param name="parentWindow">Parent window</param>
        /// <param name="terabyteLimit">Terabyte limit of the license</param>
        /// <param name="enforced">Whether the limit is enforced or not</param>
        /// <returns>The type of the enforcement</returns>
        internal TerabyteEnforcementType GetTerabyteLimit(IWin32Window parentWindow, out decimal terabyteLimit, out bool enforced)
        {
            Logger.MethodStart("Licensing::GetTerabyteLimit");
            ThrowIfDisposed();

            try
            {
                using (ISecurity security = CreateSecurity(parentWindow))
                {
                    TerabyteEnforcementType result = security.GetTerabyteLimit(out terabyteLimit, out enforced);
                    Logger.MethodEnd("Licensing::GetTerabyteLimit", result);
                    return result;
                }
            }
            catch (LicensingException licenseEx)
            {
                Logger.Write(licenseEx.Message);
                Logger.MethodEnd("Licensing::GetTerabyteLimit", false);
                // Same failure convention as the mailbox limit: 0, enforced, type None.
                terabyteLimit = 0.00m;
                enforced = true;
                return TerabyteEnforcementType.None;
            }
        }

        /// <summary>
        /// Gets the license string from registry
        /// </summary>
        /// <param name="licenseString">Returns the license string in case the method is called successfully. Empty string otherwise.</param>
        /// <returns>True, in case of successful call, false otherwise.</returns>
        internal bool GetLicenseStringFromRegistry(out String licenseString)
        {
            Logger.MethodStart("Licensing::GetLicenseStringFromRegistry");
            ThrowIfDisposed();

            // Always returns true. An empty string means nothing was found in the registry or
            // beside the executable, and a non-empty string may be a file path rather than license
            // content.
            licenseString = GetLicenseStringFromRegistry(_clientIdentifier.ApplicationId);

            Logger.MethodEnd("Licensing::GetLicenseStringFromRegistry", true);
            return true;
        }

        /// <summary>
        /// Tests license file.
        /// </summary>
        /// <param name="filePath">Path of license file</param>
        /// <returns>Whether the file contains valid licensing information</returns>
        internal bool TestLicenseFile(String filePath)
        {
            Logger.MethodStart("Licensing::TestLicenseFile", filePath);
            ThrowIfDisposed();

            // False selects the file-based provider, so filePath is read as a license file.
            bool result = LicenseDataProviderFactory.GetDataProvider(false, filePath, _encryptionMap, _flagMap).IsHealthy;
            Logger.MethodEnd("Licensing::TestLicenseFile", result);
            return result;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is connected to server.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is connected to server; otherwise, <c>false</c>.
        /// </value>
        internal bool IsConnectedToServer
        {
            get
            {
                Logger.MethodStart("Licensing::IsConnectedToServer");
                ThrowIfDisposed();

                bool result = false;

                // The accessor is null only after disposal, which ThrowIfDisposed already rejects.
                if (_clsAccessor != null)
                {
                    result = _clsAccessor.IsConnectedToServer;
                }

                Logger.MethodEnd("Licensing::IsConnectedToServer", result);
                return result;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is exchange quota licensing enabled.
        /// Checks the KQP in the connected server.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is exchange quota licensing enabled; otherwise, <c>false</c>.
        /// </value>
        internal bool IsExchangeQuotaLicensingEnabled
        {
            get
            {
                Logger.MethodStart("Licensing::IsExchangeQuotaLicensingEnabled");
                ThrowIfDisposed();

                bool result = false;

                if (_clsAccessor != null)
                {
                    result = _clsAccessor.IsExchangeQuotaLicensingEnabled;
                }

                Logger.MethodEnd("Licensing::IsExchangeQuotaLicensingEnabled", result);
                return result;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is share point quota licensing enabled.
        /// Checks the KQP in the connected server.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is share point quota licensing enabled; otherwise, <c>false</c>.
        /// </value>
        internal bool IsSharePointQuotaLicensingEnabled
        {
            get
            {
                Logger.MethodStart("Licensing::IsSharePointQuotaLicensingEnabled");
                ThrowIfDisposed();

                bool result = false;

                if (_clsAccessor != null)
                {
                    result = _clsAccessor.IsSharePointQuotaLicensingEnabled;
                }

                Logger.MethodEnd("Licensing::IsSharePointQuotaLicensingEnabled", result);
                return result;
            }
        }

        /// <summary>
        /// Checks if the current license needs to be get activated.
        /// </summary>
        /// <param name="parentWindow">Parent Window</param>
        /// <returns>Returns whether the online license activation has to be performed</returns>
        internal ClientErrorCodes.ClientErrorCode CheckOnlineActivation(IWin32Window parentWindow)
        {
            Logger.MethodStart("Licensing::CheckOnlineActivation");
            ThrowIfDisposed();

            try
            {
                using (ISecurity security = CreateSecurity(parentWindow))
                {
                    ClientErrorCodes.ClientErrorCode result = security.CheckOnlineActivation();
                    Logger.MethodEnd("Licensing::CheckOnlineActivation", result);
                    return result;
                }
            }
            catch (LicensingException licenseEx)
            {
                Logger.Write(licenseEx.Message);
                Logger.MethodEnd("Licensing::CheckOnlineActivation", "");
                // A licensing exception is reported as OnlineActivationCheckFailed rather than
                // with its own code.
                return ClientErrorCodes.ClientErrorCode.OnlineActivationCheckFailed;
            }
        }

        /// <summary>
        /// Checks the mailbox usage to ensure that the license limit is not exceeded, either already or by the given new ones.
        /// </summary>
        /// <param name="parentWindow">Parent Window</param>
        /// <param name="mailboxIds">The system identifiers of the potential new mailboxes to be used</param>
        /// <param name="isEnforcementActivated">Indicates whether the enforcement logic is activated or not</param>
        /// <param name="maxMailboxesForLicense">Returns the mailbox allowance of the license</param>
        /// <param name="currentUsedLicenses">Returns the number of licenses in use</param>
        /// <param name="unlicensedMailboxIds">Returns the ids of the mailboxes that have not been licensed</param>
        /// <returns>Returns the success of the mailbox usage</returns>
        internal ClientErrorCodes.ClientErrorCode CheckOnlineMailboxLimit(IWin32Window parentWindow, List<Guid> mailboxIds,
                                                                          out bool isEnforcementActivated,
                                                                          out int maxMailboxesForLicense, out int currentUsedLicenses,
                                                                          out List<Guid> unlicensedMailboxIds)
        {
            Logger.MethodStart("Licensing.CheckOnlineMailboxLimit");
            // These starting values are what callers get when an exception occurs. Every exception
            // type, not only LicensingException, is logged and swallowed here;
            // unlicensedMailboxIds is then null.
            ClientErrorCodes.ClientErrorCode failure = ClientErrorCodes.ClientErrorCode.LicenseNotValid;
            maxMailboxesForLicense = 0;
            currentUsedLicenses = 0;
            unlicensedMailboxIds = null;
            isEnforcementActivated = false;
            ThrowIfDisposed();

            try
            {
                using (ISecurity security = CreateSecurity(parentWindow))
                {
                    failure = security.CheckOnlineMailboxLimit(mailboxIds, out isEnforcementActivated, out maxMailboxesForLicense,
                                                               out currentUsedLicenses, out unlicensedMailboxIds);
                }
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0} - Exception was caught: {1}", "Licensing.CheckOnlineMailboxLimit", ex.Message),
                             TraceLevel.Error);
            }

            Logger.MethodEnd("Licensing.CheckOnlineMailboxLimit", failure);
            return failure;
        }

        /// <summary>
        /// Registers new mailbox usage.
        /// </summary>
        /// <param name="parentWindow">Parent Window</param>
        /// <param name="unlicensedMailboxIds">The system identifiers of the mailboxes to be registered for online licensing</param>
        /// <param name="maxMailboxesForLicense">Returns the mailbox allowance of the license</param>
        /// <param name="currentUsedLicenses">Returns the number of licenses in use</param>
        /// <returns>Returns the success of the mailbox registration</returns>
        internal ClientErrorCodes.ClientErrorCode RegisterOnlineMailboxes(IWin32Window parentWindow, List<Guid> unlicensedMailboxIds,
                                                                          out int maxMailboxesForLicense, out int currentUsedLicenses)
        {
            Logger.MethodStart("Licensing.RegisterOnlineMailboxes");
            // On an exception the result stays LicenseNotValid and both counts stay 0.
            ClientErrorCodes.ClientErrorCode failure = ClientErrorCodes.ClientErrorCode.LicenseNotValid;
            maxMailboxesForLicense = 0;
            currentUsedLicenses = 0;
            ThrowIfDisposed();

            try
            {
                using (ISecurity security = CreateSecurity(parentWindow))
                {
                    failure = security.RegisterOnlineMailboxes(unlicensedMailboxIds, out maxMailboxesForLicense, out currentUsedLicenses);
                }
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0} - Exception was caught: {1}", "Licensing.RegisterOnlineMailboxes", ex.Message),
                             TraceLevel.Error);
            }

            Logger.MethodEnd("Licensing.RegisterOnlineMailboxes", failure);
            return failure;
        }

        /// <summary>
        /// Gets the grace period start date. Returns empty string, if the grace period has not been started yet.
        /// </summary>
        /// <param name="parentWindow">Parent Window</param>
        /// <param name="startDateString">Returns the start date or empty string, in case the grace period has not been started</param>
        /// <returns>Returns whether the call has been successful and the startDateString output parameter is filled properly</returns>
        internal ClientErrorCodes.ClientErrorCode GetGracePeriodStartDateAsString(IWin32Window parentWindow, out string startDateString)
        {
            Logger.MethodStart("Licensing.GetGracePeriodStartDateAsString");
            // Empty means either no grace period has started or the call failed; the returned code
            // tells which.
            startDateString = String.Empty;
            ClientErrorCodes.ClientErrorCode failure = ClientErrorCodes.ClientErrorCode.LicenseNotValid;
            ThrowIfDisposed();

            try
            {
                using (ISecurity security = CreateSecurity(parentWindow))
                {
                    failure = security.GetGracePeriodStartDateAsString(out startDateString);
                }
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0} - Exception was caught: {1}", "Licensing.GetGracePeriodStartDateAsString", ex.Message),
                             TraceLevel.Error);
            }

            Logger.MethodEnd("Licensing.GetGracePeriodStartDateAsString", failure);
            return failure;
        }

        /// <summary>
        /// Gets the total length of the grace period length as configured in the license.
        /// </summary>
        /// <param name="parentWindow">Parent Window</param>
        /// <param name="gracePeriodTotalLength">Returns the total grace period length</param>
        /// <returns>Returns whether the call has been successful and the gracePeriodTotalLength output parameter is filled properly</returns>
        internal ClientErrorCodes.ClientErrorCode GetGracePeriodTotalLength(IWin32Window parentWindow, out int gracePeriodTotalLength)
        {
            Logger.MethodStart("Licensing.GetGracePeriodTotalLength");
            // -1 marks a length that was not filled.
            gracePeriodTotalLength = -1;
            ClientErrorCodes.ClientErrorCode failure = ClientErrorCodes.ClientErrorCode.LicenseNotValid;
            ThrowIfDisposed();

            try
            {
                using (ISecurity security = CreateSecurity(parentWindow))
                {
                    failure = security.GetGracePeriodTotalLength(out gracePeriodTotalLength);
                }
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0} - Exception was caught: {1}", "Licensing.GetGracePeriodTotalLength", ex.Message),
                             TraceLevel.Error);
            }

            Logger.MethodEnd("Licensing.GetGracePeriodTotalLength", failure);
            return failure;
        }

        /// <summary>
        /// Gets the remaining grace period in days.
        /// </summary>
        /// <param name="parentWindow">Parent Window</param>
        /// <param name="gracePeriodRemainingDaysCount">Returns the remaining grace period length</param>
        /// <returns>Returns whether the call has been successful and the gracePeriodRemainingDaysCount output parameter is filled properly</returns>
        internal ClientErrorCodes.ClientErrorCode GetGracePeriodRemainingDaysCount(IWin32Window parentWindow,
                                                                                   out double gracePeriodRemainingDaysCount)
        {
            Logger.MethodStart("Licensing.GetGracePeriodRemainingDaysCount");
            // -1 marks a count that was not filled; real values may be fractional days.
            gracePeriodRemainingDaysCount = -1;
            ClientErrorCodes.ClientErrorCode failure = ClientErrorCodes.ClientErrorCode.LicenseNotValid;
            ThrowIfDisposed();

            try
            {
                using (ISecurity security = CreateSecurity(parentWindow))
                {
                    failure = security.GetGracePeriodRemainingDaysCount(out gracePeriodRemainingDaysCount);
                }
            }
            catch (Exception ex)
            {
                Logger.Write(
                    String.Format("{0} - Exception was caught: {1}", "Licensing.GetGracePeriodRemainingDaysCount", ex.Message),
                    TraceLevel.Error);
            }

            Logger.MethodEnd("Licensing.GetGracePeriodRemainingDaysCount", failure);
            return failure;
        }

        /// <summary>
        /// Gets the status of the grace period
        /// </summary>
        /// <param name="parentWindow">Parent Window</param>
        /// <returns>Returns whether the call has been successful and gives back information about the grace period status</returns>
        internal ClientErrorCodes.ClientErrorCode GetGracePeriodStatus(IWin32Window parentWindow)
        {
            Logger.MethodStart("Licensing.GetGracePeriodStatus");
            ClientErrorCodes.ClientErrorCode failure = ClientErrorCodes.ClientErrorCode.LicenseNotValid;
            ThrowIfDisposed();

            try
            {
                using (ISecurity security = CreateSecurity(parentWindow))
                {
                    failure = security.GetGracePeriodStatus();
                }
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0} - Exception was caught: {1}", "Licensing.GetGracePeriodStatus", ex.Message),
                             TraceLevel.Error);
            }

            Logger.MethodEnd("Licensing.GetGracePeriodStatus", failure);
            return failure;
        }

        /// <summary>
        /// Gets the grace period length, start date and the remaining grace period days count all together.
        /// </summary>
        /// <param name="parentWindow">Parent Window</param>
        /// <param name="gracePeriodLength">Returns the total length of the grace period</param>
        /// <param name="remainingGracePeriod">Returns the remaining grace period length</param>
        /// <param name="startDateString">Returns the start date or empty string, in case the grace period has not been started</param>
        /// <returns>Returns whether the call has been successful and all the out parameters are filled properly</returns>
        internal ClientErrorCodes.ClientErrorCode GetGracePeriodFullInformation(IWin32Window parentWindow, out int gracePeriodLength,
                                                                                out double remainingGracePeriod,
                                                                                out string startDateString)
        {
            Logger.MethodStart("Licensing.GetOnlineGracePeriodInformation");
            // -1 and empty string mark values that were not filled when the call fails.
            gracePeriodLength = -1;
            remainingGracePeriod = -1;
            startDateString = String.Empty;
            ClientErrorCodes.ClientErrorCode failure = ClientErrorCodes.ClientErrorCode.LicenseNotValid;
            ThrowIfDisposed();

            try
            {
                using (ISecurity security = CreateSecurity(parentWindow))
                {
                    failure = security.GetGracePeriodFullInformation(out gracePeriodLength, out remainingGracePeriod, out startDateString);
                }
            }
            catch (Exception ex)
            {
                Logger.Write(
                    String.Format("{0} - Exception was caught: {1}", "Licensing.GetOnlineGracePeriodInformation", ex.Message),
                    TraceLevel.Error);
            }

            Logger.MethodEnd("Licensing.GetOnlineGracePeriodInformation", failure);
            return failure;
        }

        /// <summary>
        /// Checks whether the license is online or not
        /// </summary>
        /// <param name="parentWindow">Parent Window</param>
        /// <param name="enforced">Indicates whether the license is online or not</param>
        /// <returns>Returns whether the check has been successful.</returns>
        internal ClientErrorCodes.ClientErrorCode CheckIfLicenseIsOnline(IWin32Window parentWindow, out bool enforced)
        {
            Logger.MethodStart("Licensing.CheckIfLicenseIsOnline");
            // Stays false when the check fails, so a failed call reads like an offline license
            // unless the code is checked.
            enforced = false;
            ClientErrorCodes.ClientErrorCode failure = ClientErrorCodes.ClientErrorCode.LicenseNotValid;
            ThrowIfDisposed();

            try
            {
                using (ISecurity security = CreateSecurity(parentWindow))
                {
                    failure = security.CheckIfLicenseIsOnline(out enforced);
                }
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0} - Exception was caught: {1}", "Licensing.CheckIfLicenseIsOnline", ex.Message),
                             TraceLevel.Error);
            }

            Logger.MethodEnd("Licensing.CheckIfLicenseIsOnline", failure);
            return failure;
        }

        /// <summary>
        /// Gets the current capacity  information of the database.
        /// </summary>
        /// <param name="parentWindow">Parent window</param>
        /// <param name="databaseId">The server identifier of the database</param>
        /// <param name="databaseSize">The size of the database to be checked</param>
        /// <param name="totalCapacity">An object containing the value and the formatting of the total capacity of the database</param>
        /// <param name="currentlyUsedCapacity">An object containing the value and the formatting of the currenly used capacity of the database</param>
        /// <param name="additionalNeededCapacity">An object containing the value and the formatting of the additionally needed capacity of the database</param>
        /// <returns>Status code describing the result of the check</returns>
        internal ClientErrorCodes.ClientErrorCode CheckSpDatabase(IWin32Window parentWindow, Guid databaseId, ulong databaseSize,
                                                                  out SizeFormat totalCapacity, out SizeFormat currentlyUsedCapacity,
                                                                  out SizeFormat additionalNeededCapacity)
        {
            Logger.MethodStart("Licensing.CheckSPDatabase");
            ThrowIfDisposed();

            // Undefined is replaced on every path: by the service result or by LicenseNotValid on
            // an exception.
            ClientErrorCodes.ClientErrorCode result = ClientErrorCodes.ClientErrorCode.Undefined;
            totalCapacity = null;
            currentlyUsedCapacity = null;
            // The sizes stay null when an exception occurs.
            additionalNeededCapacity = null;

            try
            {
                using (ISecurity security = CreateSecurity(parentWindow))
                {
                    result = security.CheckSpDatabase(databaseId, databaseSize, out totalCapacity, out currentlyUsedCapacity,
                                                      out additionalNeededCapacity);
                    return result;
                }
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0} - Exception was caught: {1}", "Licensing.CheckSPDatabase", ex.Message), TraceLevel.Error);
                // Any exception, not only licensing ones, is reported as LicenseNotValid.
                result = ClientErrorCodes.ClientErrorCode.LicenseNotValid;
                return result;
            }
            finally
            {
                Logger.MethodEnd("Licensing.CheckSPDatabase", result);
            }
        }

        /// <summary>
        /// Processes the capacity requirements of the passed database.
        /// </summary>
        /// <param name="parentWindow">Parent window</param>
        /// <param name="databaseId">The server identifier of the database</param>
        /// <param name="databaseSize">The size of the database to be checked</param>
        /// <returns>Status code describing the result of the check</returns>
        internal ClientErrorCodes.ClientErrorCode ProcessSpDatabase(IWin32Window parentWindow, Guid databaseId, ulong databaseSize)
        {
            Logger.MethodStart("Licensing.ProcessSPDatabase");
            ThrowIfDisposed();

            ClientErrorCodes.ClientErrorCode result = ClientErrorCodes.ClientErrorCode.Undefined;

            try
            {
                using (ISecurity security = CreateSecurity(parentWindow))
                {
                    // Unlike CheckSpDatabase, this applies the database's capacity requirement
                    // rather than only reporting it.
                    result = security.ProcessSpDatabase(databaseId, databaseSize);
                    return result;
                }
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0} - Exception was caught: {1}", "Licensing.ProcessSPDatabase", ex.Message), TraceLevel.Error);
                result = ClientErrorCodes.ClientErrorCode.LicenseNotValid;
                return result;
            }
            finally
            {
                Logger.MethodEnd("Licensing.ProcessSPDatabase", result);
            }
        }

        /// <summary>
        /// Checks terabyte enforcement's current usage.
        /// </summary>
        /// <param name="parentWindow">Parent window</param>
        /// <param name="databaseGuid">The identifier of the database to check</param>
        /// <param name="databaseSize">The size of the database</param>
        /// <returns>Status code describing the result of the check</returns>
        internal ClientErrorCodes.ClientErrorCode CheckTerabyteLimit(IWin32Window parentWindow, Guid databaseGuid, ulong databaseSize)
        {
            Logger.MethodStart("Licensing.CheckTerabyteLimit");
            // Returned unchanged when any exception is caught.
            ClientErrorCodes.ClientErrorCode result = ClientErrorCodes.ClientErrorCode.LicenseNotValid;
            ThrowIfDisposed();

            try
            {
                using (ISecurity security = CreateSecurity(parentWindow))
                {
                    result = security.CheckTerabyteLimit(databaseGuid, databaseSize);
                }
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0} - Exception was caught: {1}", "Licensing.CheckTerabyteLimit", ex.Message),
                             TraceLevel.Error);
            }

            Logger.MethodEnd("Licensing.CheckTerabyteLimit", result);
            return result;
        }

        /// <summary>
        /// Activates the license online.
        /// </summary>
        /// <param name="parentWindow">The parent window.</param>
        /// <param name="displayConfirmationDialog">Display confirmation dialog or not. If it equals to true, you must use
        /// a blocking call for this method to avoid ObjectDisposed exception.</param>
        /// <returns>Status code describing the result of the check</returns>
        internal ClientErrorCodes.ClientErrorCode ActivateLicense(IWin32Window parentWindow, bool displayConfirmationDialog)
        {
            Logger.MethodStart("Licensing::ActivateLicense");
            ThrowIfDisposed();

            try
            {
                // When the user declines, no security object is created and the service is not
                // contacted. The dialog blocks, so this object must stay alive until it closes.
                if (displayConfirmationDialog &&
                    MessageBox.Show(parentWindow, TokenisedStrings.STR_ERR_ONLINE_LICENSE_ACTIVATION_REQUIRED_MESSAGE,
                                    TokenisedStrings.STR_ERR_ONLINE_LICENSE_ACTIVATION_REQUIRED_TITLE,
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return ClientErrorCodes.ClientErrorCode.LicenseActivationWasCanceled;
                }

                using (ISecurity security = CreateSecurity(parentWindow))
                {
                    // Activation errors come back as codes; only exceptions become
                    // LicenseNotValid.
                    return security.ActivateLicense();
                }
            }
            catch (Exception ex)
            {
                Logger.Write(
                    String.Format("{0} - Exception was caught: {1}", "Licensing::ActivateLicense", ex.Message),
                    TraceLevel.Error);
                return ClientErrorCodes.ClientErrorCode.LicenseNotValid;
            }
            finally
            {
                Logger.MethodEnd("Licensing::ActivateLicense", ClientErrorCodes.ClientErrorCode.LicenseNotValid);
            }
        }

        /// <summary>
        /// Check that a oem path is Valid
        /// </summary>
        /// <param name="parentWindow">Parent window</param>
        /// <param name="sourceId">the sourceid to check</param>
        /// <param name="errorMessage">an error string if not valid</param>
        internal ClientErrorCodes.ClientErrorCode IsAValidOemPath(IWin32Window parentWindow, string sourceId, out string errorMessage)
        {
            Logger.MethodStart("Licensing::IsAValidOEMPath", sourceId);
            // Starts as not authorised; only a successful path check turns it into NoError.
            ClientErrorCodes.ClientErrorCode result = ClientErrorCodes.ClientErrorCode.OEMNotAuthorised;
            errorMessage = "";
            try
            {
                using (ISecurity security = CreateSecurity(parentWindow))
                {
                    // The checker fills errorMessage by reference when the path is not valid.
                    OEM.CLM.OEM.OEMCheckInformation oemCheckInformation =
                        new OEM.CLM.OEM.OEMCheckInformation(parentWindow, _executableDirectoryPath, security.LicenseReader.LicenseDataProvider);

                    if (oemCheckInformation.GetOEMLicensee(_agentNameProvider.OemDict).IsAValidOEMPath(oemCheckInformation, sourceId, ref errorMessage))
                    {
                        result = ClientErrorCodes.ClientErrorCode.NoError;
                    }

                    return result;
                }
            }
            catch (LicensingException licenseEx)
            {
                // Only licensing exceptions are caught here; any other exception propagates to the
                // caller.
                result = (ClientErrorCodes.ClientErrorCode)licenseEx.ErrorCode;
                return result;
            }
            finally
            {
                Logger.MethodEnd("Licensing::IsAValidOEMPath", String.Format("OEM message '{0}', resultCode '{1}'", errorMessage, result));
            }
        }

        #endregion CLM main interface methods

        #region IDisposable interface methods

        /// <summary>
        /// Dispose method
        /// </summary>
        public void Dispose()
        {
            // All cleanup is done in Dispose(bool).
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable interface methods

        /// <summary>
        /// Tries to read the server location from the LAS registry
        /// </summary>
        /// <param name="rethrowLicenseException">whether the license exception should be rethrown in the case the read fails</param>
        /// <returns>the read value</returns>
        public static ServerLocation TryReadServerLocation(bool rethrowLicenseException = true)
        {
            ServerLocation location = ServerLocation.Undefined;
            IRegistryService registryService = new RegistryService(Expander.ExpandTokenisedString(TokenisedStrings.STR_REGISTRY_ROOT_PATH), Registry.CurrentUser);
            try
            {
                // The stored integer is cast without a range check, so an unknown number becomes
                // an unnamed ServerLocation value.
                location = (ServerLocation)registryService.ReadData<int>(Expander.ExpandTokenisedString(TokenisedStrings.STR_REGISTRY_LOCATION_KEY_NAME));
            }
            catch (Exception x)
            {
                // Any read failure, such as a missing value or a wrong type, is logged; the
                // location then stays Undefined unless the exception is rethrown.
                string errorPrefix = Expander.ExpandTokenisedString(TokenisedStrings.STR_ERR_LOCATION_READ_FAILED);
                Logger.Write(errorPrefix + " Details:" + x.Message, TraceLevel.Error);
                if (rethrowLicenseException)
                {
                    throw new LicensingException((int)ClientErrorCodes.ClientErrorCode.RegistryError, errorPrefix);
                }
            }

            return location;
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Throws if this object has already been disposed
        /// </summary>
        private void ThrowIfDisposed()
        {
            if (_disposed)
            {
                Logger.Write("attempted to use disposed Licensing object");
                // Every public entry point calls this first, so a disposed object fails fast
                // instead of using a null accessor.
                throw new ObjectDisposedException("Licensing");
            }
        }

        /// <summary>
        /// Releases the server connection and stops the heartbeat
        /// </summary>
        /// <param name="disposing">Whether managed resources should be released</param>
        private void Dispose(bool disposing)
        {
            Logger.MethodStart("Licensing::Dispose(bool)", disposing);
            // Repeated Dispose calls do nothing after the first.
            if (!_disposed)
            {
                if (disposing)
                {
                    // The accessor is disposed and nulled before the heartbeat is stopped;
                    // property getters check for null to match.
                    if (_clsAccessor != null)
                    {
                        _clsAccessor.Dispose();
                        _clsAccessor = null;
                    }

                    // This stops the static heartbeat, which other Licensing instances may also be
                    // relying on.
                    StopHeartBeat();
                }

                _disposed = true;
            }

            Logger.MethodEnd("Licensing::Dispose(bool)");
        }

        /// <summary>
        /// Creates the security object matching the current license
        /// </summary>
        /// <param name="parentWindow">Parent window</param>
        /// <param name="skipLocationCheck">Whether the licensing server location should not be determined</param>
        /// <returns>The security object</returns>
        private ISecurity CreateSecurity(IWin32Window parentWindow, bool skipLocationCheck = false)
        {
            Logger.MethodStart("Licensing::CreateSecurity");
            ApplicationId applicationId = _clientIdentifier.ApplicationId;
            ILicenseDataProvider licenseDataProvider = LicenseDataProviderFactory.GetDataProvider(UseLicenseKeyCode,
                GetLicenseStringFromRegistry(applicationId), _encryptionMap, _flagMap);
            OEMCheckInformation oemCheckInformation = new OEMCheckInformation(parentWindow, _executableDirectoryPath, licenseDataProvider);
            string registryRootPath = _registryRootPathProvider.GetPath();

            // The no-license path is taken only when the registry itself holds no license string
            // and the provider built from the full lookup is not valid. The file fallback is
            // switched off for the first lookup, so a license.ini next to the executable that
            // parses as valid still leads to local or remote security below.
            if (string.IsNullOrEmpty(GetLicenseStringFromRegistry(applicationId, false)) && licenseDataProvider.Status != LicenseDataProviderState.Valid)
            {
                IOEMLicenseChecker oemLicenseChecker = oemCheckInformation.GetOEMLicensee(_agentNameProvider.OemDict);
                return new NoLicenseSecurity(licenseDataProvider, _agentNameProvider, oemLicenseChecker, _clsAccessor.ClientIdentifier,
                    registryRootPath, Expander.ExpandTokenisedString(TokenisedStrings.STR_REGISTRY_OPTION_VALUE));
            }

            ServerLocation serverLocation = ServerLocation.Undefined;
            // With skipLocationCheck the location stays Undefined and no registry read or service
            // probing happens; the free trial check relies on this.
            if (!skipLocationCheck)
            {
                // The server location is resolved once per instance and cached in _lasLocation.
                // Later calls reuse it even if the registry value changes, until a new Licensing
                // object is created.
                if (!_lasLocation.HasValue)
                {
                    if (UseLocationSelectionFeature)
                    {
                        _lasLocation = TryReadServerLocation();
                    }
                    else if (_clientIdentifier.ApplicationName.Contains("Valnenix"))
                    {
                        _lasLocation = TryDeduceServerLocation(licenseDataProvider, oemCheckInformation);
                    }
                    else
                    {
                        _lasLocation = ServerLocation.Undefined;
                    }
                }

                // _lasLocation always has a value at this point, so this yields the cached
                // location.
                serverLocation = _lasLocation.GetValueOrDefault();
            }

            LocalSecurity localSecurity = new LocalSecurity(licenseDataProvider, oemCheckInformation.GetOEMLicensee(_agentNameProvider.OemDict),
                _clsAccessor.ClientIdentifier.ApplicationId, Expander.ExpandTokenisedString(TokenisedStrings.STR_REGISTRY_OPTION_VALUE),
                new ServiceFacade(serverLocation), UseLicenseKeyCode);
            // When CLS is not enabled the local object is returned and any existing server
            // connection is dropped, so a later remote check has to reconnect through the
            // accessor.
            if (!localSecurity.IsClsEnabled)
            {
                if (_clsAccessor != null)
                {
                    _clsAccessor.Disconnect();
                }

                Logger.MethodEnd("Licensing::CreateSecurity", localSecurity);
                return localSecurity;
            }

            // The local object is only needed to learn IsClsEnabled; it is disposed here before
            // the remote object replaces it.
            localSecurity.Dispose();
            // The remote path always reads the license as an ini file, whatever UseLicenseKeyCode
            // says.
            ILicenseDataProvider clsDataProvider = LicenseDataProviderFactory.GetDataProvider(DataProviderTypes.IniFile,
                GetLicenseStringFromRegistry(applicationId), _encryptionMap, _flagMap);
            // The accessor is shared across calls, so the owner window of its dialogs is the one
            // passed by the most recent caller.
            _clsAccessor.ParentWindow = parentWindow;
            RemoteSecurity remoteSecurity = new RemoteSecurity(parentWindow, clsDataProvider, _clsAccessor, true, _agentNameProvider,
                oemCheckInformation.GetOEMLicensee(_agentNameProvider.OemDict), serverLocation);
            Logger.MethodEnd("Licensing::CreateSecurity");
            return remoteSecurity;
        }

        /// <summary>
        /// Reads the license string from the registry, falling back to a license file next to the executable
        /// </summary>
        /// <param name="appId">The application identifier</param>
        /// <param name="useDefaultLicensePath">Whether the default license file should be looked for when the registry holds none</param>
        /// <returns>The license string or empty string</returns>
        private string GetLicenseStringFromRegistry(ApplicationId appId, bool useDefaultLicensePath = true)
        {
            Logger.MethodStart("Licensing::GetLicenseStringFromRegistry");
            string licenseRegistryPath = Expander.ExpandTokenisedString(TokenisedStrings.STR_LIC_REGISTRY_PATH);
            string licenseString = string.Empty;
            using (RegistryKey licenseKey = Registry.CurrentUser.OpenSubKey(licenseRegistryPath))
            {
                if (licenseKey != null)
                {
                    // The license is stored in the value named "0"; a value of any other type than
                    // string counts as absent.
                    object value = licenseKey.GetValue("0");
                    if (value is string)
                    {
                        licenseString = (string)value;
                    }
                    else
                    {
                        Logger.Write("registry value not found: " + Expander.ExpandTokenisedString(TokenisedStrings.STR_REGISTRY_ROOT_PATH) + "\\0",
                                     TraceLevel.Warning);
                    }
                }
                else
                {
                    Logger.Write("registry key not found: " + Expander.ExpandTokenisedString(TokenisedStrings.STR_REGISTRY_ROOT_PATH),
                                 TraceLevel.Warning);
                }
            }

            // Fallback order is license.ini in the executable directory, then license.ini in its
            // parent. In that case the returned string is a full file path, not license content,
            // so consumers of this string must accept either form.
            if (useDefaultLicensePath && string.IsNullOrEmpty(licenseString))
            {
                licenseString = Path.GetFullPath(Path.Combine(_executableDirectoryPath, "license.ini"));
                if (!File.Exists(licenseString))
                {
                    licenseString = Path.GetFullPath(Path.Combine(_executableDirectoryPath, "..\\license.ini"));
                    if (!File.Exists(licenseString))
                    {
                        // Empty is returned when neither file exists.
                        licenseString = string.Empty;
                    }
                }
            }

            Logger.MethodEnd("Licensing::GetLicenseStringFromRegistry", !string.IsNullOrEmpty(licenseString));
            return licenseString;
        }

        /// <summary>
        /// Tries to deduce the server location from the available licensing servers (initial LAS usage)
        /// and stores to the LAS registry.
        /// </summary>
        /// <param name="licenseDataProvider">license data information</param>
        /// <param name="oemCheckInformation">oem check information</param>
        /// <param name="rethrowLicenseException">whether the license exception should be rethrown in the case nothing is found</param>
        /// <returns>the read value</returns>
        private ServerLocation TryDeduceServerLocation(ILicenseDataProvider licenseDataProvider, Valnenix.OEM.CLM.OEM.OEMCheckInformation oemCheckInformation, bool rethrowLicenseException = true)
        {
            string licenseId;
            bool isOnline;
            if (LicenseReaderFactory.GetLicenseReader(licenseDataProvider, new AgentNameProvider(licenseDataProvider.EncryptionMap),
                                                      oemCheckInformation.GetOEMLicensee(_agentNameProvider.OemDict), UseLicenseKeyCode).GetLicenseId(out licenseId, out isOnline))
            {
                // Every ServerLocation value is probed in enum order, Undefined included. A
                // location whose service call throws counts as not knowing the license, and the
                // first location that knows it wins.
                List<ServerLocation> paths = Enum.GetValues(typeof(ServerLocation)).Cast<ServerLocation>().Where(loc =>
                    {
                        IServiceFacade serviceFacade = new ServiceFacade(loc);
                        try
                        {
                            return serviceFacade.GetLicenseInformation(licenseId, LicenseInformationFlags.Status).LicenseStatus != LicenseStatus.NotExists;
                        }
                        catch
                        {
                            return false;
                        }
                    }).ToList();
                IRegistryService registryService = new RegistryService(Expander.ExpandTokenisedString(TokenisedStrings.STR_REGISTRY_ROOT_PATH), Registry.CurrentUser);
                // Undefined is written when no location knows the license, so the registry value
                // always exists afterwards and the read below succeeds.
                if (paths.Count() > 0)
                {
                    registryService.SaveData(Expander.ExpandTokenisedString(TokenisedStrings.STR_REGISTRY_LOCATION_KEY_NAME), (int)paths.First());
                }
                else
                {
                    registryService.SaveData(Expander.ExpandTokenisedString(TokenisedStrings.STR_REGISTRY_LOCATION_KEY_NAME), (int)ServerLocation.Undefined);
                }
            }

            // The result is read back from the registry rather than taken from the list. When
            // GetLicenseId fails nothing is saved, so the read returns whatever was stored before,
            // and with rethrowLicenseException a missing value raises a RegistryError
            // LicensingException.
            return TryReadServerLocation(rethrowLicenseException);
        }

        #endregion Private methods
    }
}
