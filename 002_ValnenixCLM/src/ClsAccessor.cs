/*
 * Connects a client to a remote central license service and answers licensing questions through
 * it. ConnectAndGetReady runs a fixed chain: ConnectToServer builds a ClientAccessModule,
 * OpenLicenseService obtains the session number, ValidateIdentity and
 * GetListOfAvailableLicenseModules send commands on that session, and CreateSecurityCheckers turns
 * the returned module names into checker objects. The steps report failure by throwing
 * LicensingException, which becomes an error dialog that lets the user retry or give up. Later
 * queries either send a command on the same session or delegate to a checker, and a missing
 * checker means that kind of check is not enforced. The state field records the outcome, and the
 * ADS flag is read from and written back to the current user's registry around each connection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;

using Valnenix.AdminServer.Common.Cam;

using Valnenix.CLM.CLS;
using Valnenix.CLM.CLS.Definitions;
using Valnenix.CLM.CLS.Exceptions;
using Valnenix.CLM.Interfaces;
using Valnenix.CLM.MessageBoxes.MessageBoxYesNo;
using Valnenix.CLM.SharedTypes.Rules;
using Valnenix.CLM.Tokeniser;

using Valnenix.Diagnostics;
using Valnenix.General;
using Valnenix.PCAS.ServerInterface;

using Microsoft.Win32;


namespace Valnenix.CLM
{
    /// <summary>
    /// Instances start with no connection; a caller is expected to set ParentWindow, call
    /// ConnectAndGetReady, and then use the query methods while IsReadyForChecks holds. The
    /// clientAccessModule, licensingServiceSessionNumber and the four checker fields are shared by
    /// all steps, so they must be filled in the order ConnectAndGetReady uses.
    /// </summary>
    internal class ClsAccessor : IClsAccessor
    {
        // This is the key of the registry value in which we toggle ADS usage.
        static string STR_USE_ADS_REG_KEY_NAME = "bConnectServerADS"; 

        /// <summary>
        /// Must equal a name in the server's service list exactly, because
        /// IsLicenseServiceAvailableOnTheServer uses an ordinal string comparison and
        /// OpenLicenseService opens the service by this same name.
        /// </summary>
        private const string STR_LICENSING_SERVICE_NAME = "Central License Service";
        /// <summary>
        /// These four module names are the switch cases in CreateSecurityCheckers; a name from the
        /// server that differs in any character, including case, matches no case and gets no
        /// checker.
        /// </summary>
        private const string STR_SEAT_MODULE_NAME = "License Service Seat Module";
        private const string STR_SUBSCRIPTION_MODULE_NAME = "License Service Subscription Module";
        private const string STR_EXCHANGE_QUOTA_MODULE_NAME = "License Service Exchange Quota Module";
        private const string STR_SHAREPOINT_QUOTA_MODULE_NAME = "License Service SharePoint Quota Module";

        private ClientIdentifier clientIdentifier;
        private OasConnectInfo oasConnectInfo;
        /// <summary>
        /// Only set when the caller asked for a specific server; otherwise it stays null and that
        /// null is what Connect receives.
        /// </summary>
        private ServerInfo serverInfo;
        /// <summary>
        /// The four checker fields are null when the server did not list that module or its checker
        /// failed to construct, and each public query treats null as "not enforced".
        /// </summary>
        private RemoteSeatChecker remoteSeatChecker;
        private RemoteSubscriptionChecker remoteSubscriptionChecker;
        private RemoteSharePointQuotaChecker remoteSharePointQuotaChecker;
        private RemoteExchangeQuotaChecker remoteExchangeQuotaChecker;
        private ClientAccessModule clientAccessModule;
        /// <summary>
        /// Changed by the connection steps and by any command failure; IsReadyForChecks reports
        /// whether it equals ReadyForChecks.
        /// </summary>
        private ClsAccessorState state;
        private IWin32Window parentWindow;
        /// <summary>
        /// Set from the requested server in the constructor and replaced with the actually
        /// connected address after a successful Connect.
        /// </summary>
        private string serverAddress;
        private bool disposed;
        /// <summary>
        /// Starts at uint.MaxValue and is written through a ref argument by
        /// OpenServiceByServiceName; every DoServiceCommand call and every checker constructor in
        /// this class receives it.
        /// </summary>
        private uint licensingServiceSessionNumber = uint.MaxValue;

        #region Constructor and support methods.
        
        /// <summary>
        /// Only stores the inputs and precomputes serverAddress; no network or registry work
        /// happens until ConnectAndGetReady.
        /// </summary>
        internal ClsAccessor(ClientIdentifier clientIdentifier, OasConnectInfo oasConnectInfo)
        {
            string methodName = "ClsAccessor::ClsAccessor";

            Logger.MethodStart(methodName, clientIdentifier, oasConnectInfo);

            this.clientIdentifier = clientIdentifier;
            this.oasConnectInfo = oasConnectInfo;

            // Both conditions are needed: the switch says a server was requested, and the non-null
            // location is what ServerInfo is built from.
            if ((oasConnectInfo.ServerSwitchUsed) && (null != oasConnectInfo.ServerLocation))
            {
                this.serverInfo = new ServerInfo(oasConnectInfo.ServerLocation);

                // For example, an Address of "licsrv" and a Port of 4000 give "licsrv:4000";
                // formatting with the invariant culture keeps the text independent of the user's
                // regional settings.
                this.serverAddress = serverInfo.Address + ":" + serverInfo.Port.ToString(CultureInfo.InvariantCulture);
            }

            Logger.MethodEnd(methodName);
        }

        /// <summary>
        /// Asks the connected module for its service list on every read and looks for
        /// STR_LICENSING_SERVICE_NAME. It returns false both when GetServiceList fails and when no
        /// entry matches, so a caller cannot tell the two apart. It dereferences
        /// clientAccessModule, so ConnectToServer must have succeeded first. retVal is assigned
        /// before each return so the finally block logs the real result.
        /// </summary>
        private bool IsLicenseServiceAvailableOnTheServer
        {
            get
            {
                string methodName = "ClsAccessor::IsLicenseServiceAvailableOnTheServer";

                Logger.MethodStart(methodName);

                bool retVal = false;

                try
                {
                    List<ServiceInformation> serviceList;

                    if (!this.clientAccessModule.GetServiceList(out serviceList))
                    {
                        return retVal;
                    }

                    foreach (ServiceInformation sinfo in serviceList)
                    {
                        if (STR_LICENSING_SERVICE_NAME == sinfo.Name)
                        {
                            retVal = true;
                            return retVal;
                        }
                    }

                    return retVal;
                }
                finally
                {
                    Logger.MethodEnd(methodName, retVal);
                }
            }
        }

        /// <summary>
        /// Guards the methods that talk to the server; the simple property getters further down do
        /// not call it.
        /// </summary>
        private void ThrowIfDisposed()
        {
            if (disposed)
            {
                Logger.Write("Attempted to use disposed ClsAccessor object.");

                throw new ObjectDisposedException("ClsAccessor");
            }
        }

        /// <summary>
        /// Builds a fresh ClientAccessModule and connects it, using the ADS flag from the registry
        /// and the server chosen in the constructor. On success it records the connected address
        /// and persists whatever ADS setting Connect left behind; on failure it sets state to
        /// NoServer, drops the module and throws RpcUnavailable, which ShowErrorDialog maps to the
        /// "cannot contact server" text.
        /// </summary>
        private void ConnectToServer()
        {
            string methodName = "ClsAccessor::ConnectToServer";

            Logger.MethodStart(methodName);

            this.ThrowIfDisposed();

            try
            {
                // In case this is retried, throw away existing connection.
                if (null != this.clientAccessModule)
                {
                    // Reached when ConnectAndGetReady retries after an earlier attempt left a
                    // module in place; the old reference is replaced on the next statement.
                    this.clientAccessModule.BailOut();
                }

                // Create module to attempt the actual connection.
                this.clientAccessModule = new ClientAccessModule();

                // Read the ADS usage flag from the registry.

                this.GetUseAdsFlagForConnectionFromRegistry();

                // Because in the next snippet we actually take a variable to API,
                // we need to take that value out and put it in a local bool variable.
                // The variable will be over written inside connect and we will take it
                // back in and over write the OasConnectInfo.  Any way we do this, we have to be aware
                // that the API does get overwritten.

                Boolean useAdsToFindServer = oasConnectInfo.UseAdsToFindServer;

                // Initiate the connection.
                if (this.clientAccessModule.Connect
                (
                      new ApplicationInfo
                    (
                          this.clientIdentifier.ApplicationName
                        , this.clientIdentifier.ApplicationVersion
                    )
                    , this.oasConnectInfo.ConnectionProgressAssemblyName
                    , this.oasConnectInfo.ParentWindowHandle
                    , false // Go either first or through ADS.
                    , this.oasConnectInfo.ShowManageConnections
                    , this.oasConnectInfo.ConsoleMode
                    , this.serverInfo
                    , ref useAdsToFindServer
                ))
                {
                    // Replaces any address computed in the constructor, so ServerAddress reports
                    // where the connection actually went rather than where it was requested.
                    this.serverAddress = this.clientAccessModule.Address +
                        ":" + this.clientAccessModule.Port.ToString(CultureInfo.InvariantCulture);

                    // Set or unset the registry key.
                    this.oasConnectInfo.UseAdsToFindServer = useAdsToFindServer;
                    // Runs only on the success path, so a failed attempt never changes the stored
                    // preference.
                    this.SetUseAdsFlagForConnectionInRegistry();
                }
                else
                {
                    // NoServer distinguishes this failure from NoLicenseService and Fail set by
                    // the later steps.
                    this.state = ClsAccessorState.NoServer;

                    string message = "Unable to connect to server.";

                    Logger.Write(message, TraceLevel.Warning);

                    if (null != this.clientAccessModule)
                    {
                        // Disposing and nulling here makes IsConnectedToServer return false and
                        // leaves the next retry to create a new module.
                        this.clientAccessModule.Dispose();
                        this.clientAccessModule = null;
                    }

                    // RpcUnavailable is the code ShowErrorDialog uses to pick the "no contact with
                    // server" message.
                    throw new LicensingException((int)ServerErrorCode.RpcUnavailable, message);
                }
            }
            finally
            {
                Logger.MethodEnd(methodName);
            }
        }

        /// <summary>
        /// Checks that the server advertises the license service and then opens it, which fills
        /// licensingServiceSessionNumber. Both failures throw BadInitializationService, so the
        /// dialog text is the same, but state differs: NoLicenseService when the service is absent,
        /// Fail when opening it fails.
        /// </summary>
        private void OpenLicenseService()
        {
            string methodName = "ClsAccessor::OpenLicenseService";

            Logger.MethodStart(methodName);

            this.ThrowIfDisposed();

            try
            {
                if (!this.IsLicenseServiceAvailableOnTheServer)
                {
                    this.state = ClsAccessorState.NoLicenseService;

                    string message = "No license service available on server.";

                    Logger.Write(message, TraceLevel.Warning);

                    throw new LicensingException((int)ServerErrorCode.BadInitializationService, message);
                }

                // The ref argument is how the session number reaches the field; if this call
                // fails, the field keeps whatever value it held before.
                if (!this.clientAccessModule.OpenServiceByServiceName(STR_LICENSING_SERVICE_NAME,
                    CommandObjectType.Service,
                    ref this.licensingServiceSessionNumber))
                {
                    this.state = ClsAccessorState.Fail;

                    string message = "License service failed to open.";

                    Logger.Write(message, TraceLevel.Error);

                    throw new LicensingException((int)ServerErrorCode.BadInitializationService, message);
                }
            }
            finally
            {
                Logger.MethodEnd(methodName);
            }
        }

        /// <summary>
        /// Sends the client identifier to the service on the open session and accepts only a
        /// SecurityCommandResponse whose ErrorCode is ok. The three failures are a command that did
        /// not go through, a reply of the wrong type and a reply carrying an error; each sets state
        /// to Fail and throws.
        /// </summary>
        private void ValidateIdentity()
        {
            string methodName = "ClsAccessor::ValidateIdentity";

            Logger.MethodStart(methodName);

            this.ThrowIfDisposed();

            try
            {
                object untypedObject;
                if (!this.clientAccessModule.DoServiceCommand(this.licensingServiceSessionNumber,
                    (uint)SecurityCommandCodes.ValidateIdentity, this.clientIdentifier, out untypedObject))
                {
                    this.state = ClsAccessorState.Fail;

                    string message = "ValidateIdentity command failed";

                    Logger.Write(message, TraceLevel.Error);

                    throw new LicensingException((int)ServerErrorCode.BadInternalLogic, message);
                }

                SecurityCommandResponse response;

                // Returns false when the untyped reply cannot be taken as a
                // SecurityCommandResponse, which is treated as an internal logic failure rather
                // than a server error.
                if (!Definitions.CrackTypedValueOutOfGenericObject<SecurityCommandResponse>(untypedObject, out response))
                {
                    this.state = ClsAccessorState.Fail;

                    string message = "ValidateIdentity command did not return SecurityCommandResponse.";

                    Logger.Write(message, TraceLevel.Error);

                    throw new LicensingException((int)ServerErrorCode.BadInternalLogic, message);
                }
                else
                {
                    if (ServerErrorCode.ok != response.ErrorCode)
                    {
                        this.state = ClsAccessorState.Fail;

                        string message = "ValidateIdentity command returned error.";

                        Logger.Write(message, TraceLevel.Error);

                        // The server's own code is passed on unchanged, so ConnectAndGetReady's
                        // dialog can show a specific reason such as an unsupported application
                        // version.
                        throw new LicensingException((int)response.ErrorCode, message);
                    }
                }
            }
            finally
            {
                Logger.MethodEnd(methodName);
            }
        }

        /// <summary>
        /// Asks the service which license modules it offers; the reply must be an ok
        /// SecurityCommandResponse whose Results is a ReadOnlyCollection of strings. The out
        /// parameter is assigned only on the success path, and every other path throws, so callers
        /// always receive a collection when the method returns normally.
        /// </summary>
        private void GetListOfAvailableLicenseModules(out ReadOnlyCollection<string> licenseModules)
        {
            string methodName = "ClsAccessor::GetListOfAvailableLicenseModules";

            Logger.MethodStart(methodName);

            this.ThrowIfDisposed();

            try
            {
                object untypedObject;
                // The command takes no parameters, so null is passed as the argument object.
                if (!this.clientAccessModule.DoServiceCommand(this.licensingServiceSessionNumber,
                    (uint)SecurityCommandCodes.GetModuleNames, null /* no params */, out untypedObject))
                {
                    this.state = ClsAccessorState.Fail;

                    string message = "GetListOfAvailableModules command failed";

                    Logger.Write(message, TraceLevel.Error);

                    throw new LicensingException((int)ServerErrorCode.BadInternalLogic, message);
                }

                SecurityCommandResponse response;

                if (!Definitions.CrackTypedValueOutOfGenericObject<SecurityCommandResponse>(untypedObject, out response))
                {
                    this.state = ClsAccessorState.Fail;

                    string message = "GetListOfAvailableModules command did not return SecurityCommandResponse.";

                    Logger.Write(message, TraceLevel.Error);

                    throw new LicensingException((int)ServerErrorCode.BadInternalLogic, message);
                }
                else
                {
                    if (ServerErrorCode.ok != response.ErrorCode)
                    {
                        this.state = ClsAccessorState.Fail;

                        string message = "GetListOfAvailableModules command returned error.";

                        Logger.Write(message, TraceLevel.Error);

                        throw new LicensingException((int)response.ErrorCode, message);
                    }

                    ReadOnlyCollection<string> tempLicenseModules;
                    // The Results payload is checked separately from the response type, because a
                    // well-formed response can still carry the wrong kind of object.
                    if (!Definitions.CrackTypedValueOutOfGenericObject
                        <ReadOnlyCollection<string>>(response.Results, out tempLicenseModules))
                    {
                        this.state = ClsAccessorState.Fail;

                        string message = "GetListOfAvailableModules SecurityCommandResponse.Results" +
                            " contained unexpected type.";

                        Logger.Write(message, TraceLevel.Error);

                        throw new LicensingException((int)ServerErrorCode.BadInternalLogic, message);
                    }

                    // Expected result is a list of strings.
                    licenseModules = tempLicenseModules;
                }
            }
            finally
            {
                Logger.MethodEnd(methodName);
            }
        }

        /// <summary>
        /// Rebuilds the four checkers from the server's module list. All four are cleared first, so
        /// any module missing from the list stays null and its check becomes unenforced. The list
        /// index i is passed to each checker constructor. A checker whose constructor reports
        /// failure is logged and nulled rather than thrown, so connection still succeeds. For
        /// example, a list of the seat module name followed by an unknown name yields a seat
        /// checker built with index 0, a warning for index 1, and null for the other three.
        /// </summary>
        private void CreateSecurityCheckers(ReadOnlyCollection<string> listOfModuleNames)
        {
            Logger.MethodStart("ClsAccessor::CreateSecurityCheckers");

            this.remoteSeatChecker = null;
            this.remoteSubscriptionChecker = null;
            this.remoteSharePointQuotaChecker = null;
            this.remoteExchangeQuotaChecker = null;

            for (int i = 0; i < listOfModuleNames.Count; i++)
            {
                string moduleName = listOfModuleNames[i];

                bool succeeded;

                // A duplicate module name in the list would construct a second checker and
                // overwrite the first one in the field.
                switch (moduleName)
                {
                    case STR_SEAT_MODULE_NAME:
                        this.remoteSeatChecker = new RemoteSeatChecker(this.clientAccessModule,
                            this.licensingServiceSessionNumber, i, out succeeded);

                        if (succeeded)
                        {
                            // Each case ends in continue so that only names that matched no case
                            // reach the "unrecognized" warning below the switch.
                            continue;
                        }

                        Logger.Write("Failed to construct RemoteSeatChecker.", TraceLevel.Error);

                        this.remoteSeatChecker = null;
                        continue;

                    case STR_SUBSCRIPTION_MODULE_NAME:
                        this.remoteSubscriptionChecker = new RemoteSubscriptionChecker(this.clientAccessModule,
                            this.licensingServiceSessionNumber, i, out succeeded);

                        if (succeeded)
                        {
                            continue;
                        }

                        Logger.Write("failed to construct RemoteSubscriptionChecker.", TraceLevel.Error);

                        this.remoteSubscriptionChecker = null;
                        continue;

                    case STR_EXCHANGE_QUOTA_MODULE_NAME:
                        this.remoteExchangeQuotaChecker = new RemoteExchangeQuotaChecker(this.clientAccessModule,
                            this.licensingServiceSessionNumber, i, out succeeded);

                        if (succeeded)
                        {
                            continue;
                        }

                        Logger.Write("Failed to construct RemoteExchangeQuotaChecker.", TraceLevel.Error);

                        this.remoteExchangeQuotaChecker = null;
                        continue;

                    case STR_SHAREPOINT_QUOTA_MODULE_NAME:
                        this.remoteSharePointQuotaChecker = new RemoteSharePointQuotaChecker(this.clientAccessModule,
                            this.licensingServiceSessionNumber,
                            i, out succeeded);

                        if (succeeded)
                        {
                            continue;
                        }

                        Logger.Write("Failed to construct RemoteSharePointQuotaChecker.", TraceLevel.Error);

                        this.remoteSharePointQuotaChecker = null;
                        continue;
                }

                // Reached only when the switch matched no case, since every case leaves the loop
                // iteration with continue.
                Logger.Write("Unrecognized security module name.", TraceLevel.Warning);
            }
        }

        /// <summary>
        /// Only drops the references; after this the seat and subscription queries report
        /// unrestricted and the quota queries report permissionDenied until CreateSecurityCheckers
        /// runs again.
        /// </summary>
        private void DestroySecurityCheckers()
        {
            string methodName = "ClsAccessor::DestroySecurityCheckers";

            Logger.MethodStart(methodName);

            if (null != this.remoteSeatChecker)
            {
                this.remoteSeatChecker = null;
            }

            if (null != this.remoteSubscriptionChecker)
            {
                this.remoteSubscriptionChecker = null;
            }

            if (null != this.remoteSharePointQuotaChecker)
            {
                this.remoteSharePointQuotaChecker = null;
            }

            if (null != this.remoteExchangeQuotaChecker)
            {
                this.remoteExchangeQuotaChecker = null;
            }

            Logger.MethodEnd(methodName);
        }

        /// <summary>
        /// Sets oasConnectInfo.UseAdsToFindServer from the registry. A missing key or a value that
        /// is not an int both fall back to true. Otherwise, any nonzero int is true, so 1 gives
        /// true and 0 gives false, while a string value "1" is not an int and also falls back to
        /// true. MethodEnd is called by hand on each path because there is no finally block.
        /// </summary>
        private void GetUseAdsFlagForConnectionFromRegistry()
        {
            string methodName = "ClsAccessor::GetUseAdsFlagForConnectionFromRegistry";
            
            Logger.MethodStart(methodName);

            // Open root key for reading and writing
            using (RegistryKey rootKey = Registry.CurrentUser.OpenSubKey(Expander.ExpandTokenisedString
                (TokenisedStrings.STR_REGISTRY_ROOT_PATH), true))
            {
                if (null == rootKey)
                {
                    string message = "Registry key not found: " + Expander.ExpandTokenisedString
                        (TokenisedStrings.STR_REGISTRY_ROOT_PATH);

                    Logger.Write(message, TraceLevel.Error);

                    // Default to using ADS.

                    this.oasConnectInfo.UseAdsToFindServer = true;

                    Logger.MethodEnd(methodName);

                    return;
                }

                // Get value from registry.
                object regVal = rootKey.GetValue(STR_USE_ADS_REG_KEY_NAME);

                // The is-int test rejects both a missing value, which GetValue returns as null,
                // and a value stored with a non-integer type.
                if ( !(regVal is int))
                {
                    string message = "Registry value not found: " + Expander.ExpandTokenisedString
                        (TokenisedStrings.STR_REGISTRY_ROOT_PATH) + "\\" + STR_USE_ADS_REG_KEY_NAME;

                    Logger.Write(message, TraceLevel.Error);

                    // Default to using ADS

                    this.oasConnectInfo.UseAdsToFindServer = true;

                    Logger.MethodEnd(methodName);

                    return;
                }
                
                // Store as bool not int.
                this.oasConnectInfo.UseAdsToFindServer = ((int)regVal) != 0;
                
                Logger.MethodEnd(methodName);
            }
        }

        /// <summary>
        /// Writes the current UseAdsToFindServer as 1 or 0 through Convert.ToInt32. A missing root
        /// key is not created, so nothing is stored in that case. The three exception types caught
        /// below are logged and not rethrown, so a registry problem never undoes a successful
        /// connection.
        /// </summary>
        private void SetUseAdsFlagForConnectionInRegistry()
        {
            string methodName = "ClsAccessor::SetUseAdsFlagForConnectionInRegistry";

            Logger.MethodStart(methodName);

            // Open root key for reading and writing
            using (RegistryKey rootKey = Registry.CurrentUser.OpenSubKey(Expander.ExpandTokenisedString
                (TokenisedStrings.STR_REGISTRY_ROOT_PATH), true))
            {
                if (null == rootKey)
                {
                    string message = "Registry key not found: " + Expander.ExpandTokenisedString
                        (TokenisedStrings.STR_REGISTRY_ROOT_PATH);

                    Logger.Write(message, TraceLevel.Error);

                    // No need to set to default, we are trying to make a change.

                    Logger.MethodEnd(methodName);

                    return;
                }

                try
                {
                    // Convert.ToInt32 turns true into 1 and false into 0, matching what
                    // GetUseAdsFlagForConnectionFromRegistry reads back as nonzero or zero.
                    rootKey.SetValue(STR_USE_ADS_REG_KEY_NAME, Convert.ToInt32(this.oasConnectInfo.UseAdsToFindServer));
                }
                catch (System.IO.IOException e)
                {
                    Logger.Write(string.Format(CultureInfo.InvariantCulture, "Failed to write registry value: {0}", e.Message), 
                        TraceLevel.Error);
                }
                catch (System.UnauthorizedAccessException e)
                {
                    Logger.Write(string.Format(CultureInfo.InvariantCulture, "Failed to write registry value: {0}", e.Message),
                        TraceLevel.Error);
                }
                catch (System.Security.SecurityException e)
                {
                    Logger.Write(string.Format(CultureInfo.InvariantCulture, "Failed to write registry value: {0}", e.Message),
                        TraceLevel.Error);
                }

            } // End using (RegistryKey rootKey ...

            // Call method end since the return was not explicit.

            Logger.MethodEnd(methodName);
        }
        #endregion

        #region IDisposable and support methods.
        /// <summary>
        /// Calls Dispose(true) and then GC.SuppressFinalize so the runtime skips finalization of
        /// this object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases clientAccessModule only when called with disposing true; the disposed flag is
        /// set either way, so a second call does nothing and later guarded calls throw
        /// ObjectDisposedException. The checker fields are not touched here.
        /// </summary>
        void Dispose(bool disposing)
        {
            string methodName = "ClsAccessor::Dispose(bool)";

            Logger.MethodStart(methodName, disposing);

            if (!this.disposed)
            {
                if (disposing)
                {
                    if (null != this.clientAccessModule)
                    {
                        this.clientAccessModule.Dispose();
                        this.clientAccessModule = null;
                    }
                }

                this.disposed = true;
            }

            Logger.MethodEnd(methodName);
        }
        #endregion

        #region support methods
        /// <summary>
        /// Maps a server error code to a caption, header and message, all taken from tokenised
        /// strings, and shows them in a modal LicensingMessageBox owned by parentWindow. The
        /// unhealthy and request cases share a template whose {0} is filled with a reason string,
        /// after ConvertToLf is applied to the template. Unknown codes are logged and shown with
        /// the generic request failure text. ConnectAndGetReady reads the returned DialogResult to
        /// decide between retrying and giving up.
        /// </summary>
        private DialogResult ShowErrorDialog(ServerErrorCode serverErrorCode)
        {
            Logger.MethodStart("ClsAccessor::ShowErrorDialog");

            string title;
            string header;
            string message;

            switch (serverErrorCode)
            {
                case ServerErrorCode.RpcUnavailable:
                    title = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_CAPTION);
                    header = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_NO_CONTACT_HEADER);
                    message = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_NO_CONTACT_SERVER);
                    break;

                case ServerErrorCode.BadInitializationService:
                    title = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_CAPTION);
                    header = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_NO_CONTACT_HEADER);
                    message = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_NO_CONTACT_SERVICE);
                    break;

                case ServerErrorCode.ModuleUnhealthyLicenseMissing:
                    string licenseMissingString = Expander.ExpandTokenisedString
                        (TokenisedStrings.STR_CLS_ERROR_UNHEALTHY_LICENSE_MISSING);

                    title = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_CAPTION);
                    header = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_UNHEALTHY_HEADER);
                    // CurrentCulture is used here because this text is shown to the user, unlike
                    // the invariant culture used for log messages and addresses.
                    message = string.Format(CultureInfo.CurrentCulture, Expander.ConvertToLf(Expander.ExpandTokenisedString
                        (TokenisedStrings.STR_CLS_ERROR_UNHEALTHY)), licenseMissingString);

                    break;

                case ServerErrorCode.ModuleUnhealthyLicenseInvalid:
                    string licenseInvalidString = Expander.ExpandTokenisedString
                        (TokenisedStrings.STR_CLS_ERROR_UNHEALTHY_LICENSE_INVALID);

                    title = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_CAPTION);
                    header = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_UNHEALTHY_HEADER);
                    message = string.Format(CultureInfo.CurrentCulture, Expander.ConvertToLf(Expander.ExpandTokenisedString
                        (TokenisedStrings.STR_CLS_ERROR_UNHEALTHY)), licenseInvalidString);

                    break;

                case ServerErrorCode.ModuleUnhealthyHaspMissing:
                    string haspMissingString = Expander.ExpandTokenisedString
                        (TokenisedStrings.STR_CLS_ERROR_UNHEALTHY_HASP_MISSING);

                    title = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_CAPTION);
                    header = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_UNHEALTHY_HEADER);
                    message = string.Format(CultureInfo.CurrentCulture, Expander.ConvertToLf(Expander.ExpandTokenisedString
                        (TokenisedStrings.STR_CLS_ERROR_UNHEALTHY)), haspMissingString);
                    break;

                case ServerErrorCode.ModuleUnhealthyHaspInvalid:
                    string haspInvalidString = Expander.ExpandTokenisedString
                        (TokenisedStrings.STR_CLS_ERROR_UNHEALTHY_HASP_INVALID);

                    title = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_CAPTION);
                    header = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_UNHEALTHY_HEADER);

                    message = string.Format(CultureInfo.CurrentCulture, Expander.ConvertToLf(Expander.ExpandTokenisedString
                        (TokenisedStrings.STR_CLS_ERROR_UNHEALTHY)), haspInvalidString);

                    break;

                case ServerErrorCode.ModuleUnhealthyGenericFailure:
                    string genericFailureString = Expander.ExpandTokenisedString
                        (TokenisedStrings.STR_CLS_ERROR_UNHEALTHY_GENERIC_FAILURE);

                    title = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_CAPTION);
                    header = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_UNHEALTHY_HEADER);
                    message = string.Format(CultureInfo.CurrentCulture, Expander.ConvertToLf(Expander.ExpandTokenisedString
                        (TokenisedStrings.STR_CLS_ERROR_UNHEALTHY)), genericFailureString);

                    break;

                case ServerErrorCode.RequestUnsupportedApplicationSuite:
                    string suiteString = Expander.ExpandTokenisedString
                        (TokenisedStrings.STR_CLS_ERROR_REQUEST_UNSUPPORTED_APP_SUITE);

                    title = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_CAPTION);
                    header = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_REQUEST_FAILURE_HEADER);
                    message = string.Format(CultureInfo.CurrentCulture, Expander.ConvertToLf(Expander.ExpandTokenisedString
                        (TokenisedStrings.STR_CLS_ERROR_REQUEST_FAILURE)), suiteString);

                    break;

                case ServerErrorCode.RequestUnsupportedApplication:
                    string appString = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_REQUEST_UNSUPPORTED_APP);

                    title = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_CAPTION);
                    header = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_REQUEST_FAILURE_HEADER);
                    message = string.Format(CultureInfo.CurrentCulture, Expander.ConvertToLf(Expander.ExpandTokenisedString
                        (TokenisedStrings.STR_CLS_ERROR_REQUEST_FAILURE)), appString);

                    break;

                case ServerErrorCode.RequestUnsupportedApplicationVersion:
                    string appVerString = Expander.ExpandTokenisedString
                        (TokenisedStrings.STR_CLS_ERROR_REQUEST_UNSUPPORTED_APP_VERSION);

                    title = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_CAPTION);
                    header = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_REQUEST_FAILURE_HEADER);

                    message = string.Format(CultureInfo.CurrentCulture, Expander.ConvertToLf(Expander.ExpandTokenisedString
                        (TokenisedStrings.STR_CLS_ERROR_REQUEST_FAILURE)), appVerString);

                    break;

                // These four codes share one generic request failure message instead of a
                // code-specific reason.
                case ServerErrorCode.RequestMissingOrBadCertificate:
                case ServerErrorCode.RequestBadBinary:
                case ServerErrorCode.BadParameter:
                case ServerErrorCode.BadInternalState:
                    string genericReqString = Expander.ExpandTokenisedString
                        (TokenisedStrings.STR_CLS_ERROR_REQUEST_GENERIC_FAILURE);

                    title = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_CAPTION);
                    header = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_REQUEST_FAILURE_HEADER);
                    message = string.Format(CultureInfo.CurrentCulture, Expander.ConvertToLf(Expander.ExpandTokenisedString
                        (TokenisedStrings.STR_CLS_ERROR_REQUEST_FAILURE)), genericReqString);

                    break;

                // Also reached for codes that were cast from an arbitrary integer in
                // ConnectAndGetReady and match no enum member named here.
                default:

                    Logger.Write("Unexpected server error code.", TraceLevel.Error);

                    string genericDefString = Expander.ExpandTokenisedString
                        (TokenisedStrings.STR_CLS_ERROR_REQUEST_GENERIC_FAILURE);

                    title = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_CAPTION);
                    header = Expander.ExpandTokenisedString(TokenisedStrings.STR_CLS_ERROR_REQUEST_FAILURE_HEADER);
                    message = string.Format(CultureInfo.CurrentCulture, Expander.ConvertToLf(Expander.ExpandTokenisedString
                        (TokenisedStrings.STR_CLS_ERROR_REQUEST_FAILURE)), genericDefString);

                    break;
            }

            // The using block disposes the form once ShowDialog returns, after its result has been
            // captured for the return value.
            using (LicensingMessageBox retryForm = new LicensingMessageBox(title, header, message, MessageBoxIcon.Asterisk))
            {
                return retryForm.ShowDialog(this.parentWindow);
            }
        }
        #endregion

        #region IClsAccessor declaration of member functions.
        /// <summary>
        /// Owner window for the error dialogs; it may still be null when ConnectAndGetReady runs,
        /// in which case the dialog is shown without an explicit owner.
        /// </summary>
        public IWin32Window ParentWindow
        {
            set
            {
                this.parentWindow = value;
            }

            get
            {
                return this.parentWindow;
            }
        }

        /// <summary>
        /// True only after ConnectAndGetReady has run every step, and it becomes false as soon as a
        /// later failure or Disconnect changes state.
        /// </summary>
        public bool IsReadyForChecks
        {
            get
            {
                this.ThrowIfDisposed();

                return (ClsAccessorState.ReadyForChecks == this.state);
            }
        }

        public ClientIdentifier ClientIdentifier { get { return this.clientIdentifier; } }

        /// <summary>
        /// Runs the connection chain in the only order that works: ConnectToServer creates the
        /// module, OpenLicenseService provides the session number, ValidateIdentity and the module
        /// list use that session, and the list decides which checkers exist. A LicensingException
        /// from any step shows an error dialog; an OK result turns into a "User cancelled"
        /// exception, and any other result starts the loop again from ConnectToServer. Exceptions
        /// of other types are not caught by the loop.
        /// </summary>
        public void ConnectAndGetReady()
        {
            string methodName = "ClsAccessor::ConnectAndGetReady";

            Logger.MethodStart(methodName);

            this.ThrowIfDisposed();

            try
            {
                while (true)
                {
                    try
                    {
                        this.ConnectToServer();
                        this.OpenLicenseService();
                        this.ValidateIdentity();

                        ReadOnlyCollection<string> listOfModuleNames;
                        this.GetListOfAvailableLicenseModules(out listOfModuleNames);

                        this.CreateSecurityCheckers(listOfModuleNames);

                        this.state = ClsAccessorState.ReadyForChecks;

                        return;
                    }
                    catch (LicensingException ex)
                    {
                        // The exception's ErrorCode is an integer, so values outside
                        // ServerErrorCode fall through to the default branch of ShowErrorDialog.
                        DialogResult dialog = this.ShowErrorDialog((ServerErrorCode)ex.ErrorCode);
                        if (DialogResult.OK == dialog)
                        {
                            // Thrown inside the catch block, so it leaves the while loop instead
                            // of being caught again by the same handler.
                            throw new LicensingException((int)ServerErrorCode.BadInitializationService, "User cancelled");
                        }
                    }
                }
            }
            finally
            {
                Logger.MethodEnd(methodName);
            }
        }

        /// <summary>
        /// Defaults performValidation to true, the only setting the three-argument overload
        /// accepts.
        /// </summary>
        public ReadOnlyCollection<string> GetLicenseSection(string sectionTitle, bool encrypted)
        {
            return this.GetLicenseSection(sectionTitle, encrypted, true);
        }

        /// <summary>
        /// Reads a whole license file section from the service, sending the section title and the
        /// encrypted flag in that order. A request with validation turned off throws before any
        /// command is sent. ModuleNoMatchingResource still throws but leaves state unchanged, so a
        /// missing section does not take the accessor out of ReadyForChecks; any other error code
        /// sets Fail. The result is copied into a new list and returned read-only.
        /// </summary>
        public ReadOnlyCollection<string> GetLicenseSection(string sectionTitle, bool encrypted, bool performValidation)
        {
            string methodName = "ClsAccessor::GetLicenseSection";

            Logger.MethodStart(methodName, sectionTitle, encrypted);

            this.ThrowIfDisposed();

            List<string> retVal = new List<string>();

            try
            {
                // The server reads this parameter list by position, so the order of the Add calls
                // must not change.
                List<object> param = new List<object>();
                param.Add(sectionTitle);
                param.Add(encrypted);

                if (!performValidation)
                    throw new LicensingException("Remote licensing doesn't allow " +
                        "clients to disable section validation at this time.");

                object untypedObject;

                if (!this.clientAccessModule.DoServiceCommand(this.licensingServiceSessionNumber,
                    (uint)SecurityCommandCodes.ReadLicenseFileSection, param.AsReadOnly(), out untypedObject))
                {
                    this.state = ClsAccessorState.Fail;

                    string message = "ReadLicenseFileSection command failed";

                    Logger.Write(message, TraceLevel.Error);

                    throw new LicensingException((int)ServerErrorCode.BadInternalLogic, message);
                }

                SecurityCommandResponse response;

                if (!Definitions.CrackTypedValueOutOfGenericObject<SecurityCommandResponse>(untypedObject, out response))
                {
                    this.state = ClsAccessorState.Fail;

                    string message = "ReadLicenseFileSection command did not return SecurityCommandResponse.";

                    Logger.Write(message, TraceLevel.Error);

                    throw new LicensingException((int)ServerErrorCode.BadInternalLogic, message);
                }
                else
                {
                    if (ServerErrorCode.ok != response.ErrorCode)
                    {
                        if (ServerErrorCode.ModuleNoMatchingResource != response.ErrorCode)
                        {
                            this.state = ClsAccessorState.Fail;
                        }

                        string message = "ReadLicenseFileSection command returned error.";

                        Logger.Write(message, TraceLevel.Error);

                        throw new LicensingException((int)response.ErrorCode, message);
                    }

                    ReadOnlyCollection<string> tempValue;
                    if (!Definitions.CrackTypedValueOutOfGenericObject<ReadOnlyCollection<string>>
                        (response.Results, out tempValue))
                    {
                        this.state = ClsAccessorState.Fail;

                        string message = "ReadLicenseFileSection SecurityCommandResponse.Result was unexpected type.";

                        Logger.Write(message, TraceLevel.Error);

                        throw new LicensingException((int)ServerErrorCode.BadInternalLogic, message);
                    }

                    // Copying into retVal lets the finally block log the returned lines; on the
                    // failure paths it logs the still empty list instead.
                    retVal.AddRange(tempValue);

                    return retVal.AsReadOnly();
                }
            }
            finally
            {
                Logger.MethodEnd(methodName, retVal.AsReadOnly());
            }
        }

        /// <summary>
        /// Reads one value from a license section, sending title, prefix, encrypted and optional in
        /// that order. Error handling matches GetLicenseSection: ModuleNoMatchingResource throws
        /// without changing state, and every other failure sets Fail. retVal starts as an empty
        /// string so the finally block has something to log when an early check throws.
        /// </summary>
        public string GetLicenseValue(string sectionTitle, string valuePrefix, bool encrypted, bool optional)
        {
            string methodName = "ClsAccessor::GetLicenseValue";

            Logger.MethodStart(methodName, sectionTitle, valuePrefix, encrypted, optional);

            this.ThrowIfDisposed();

            string retVal = "";

            try
            {
                List<object> param = new List<object>();
                param.Add(sectionTitle);
                param.Add(valuePrefix);
                param.Add(encrypted);
                param.Add(optional);

                object untypedObject;

                if (!this.clientAccessModule.DoServiceCommand(this.licensingServiceSessionNumber,
                    (uint)SecurityCommandCodes.ReadLicenseFileValue, param.AsReadOnly(), out untypedObject))
                {
                    this.state = ClsAccessorState.Fail;

                    string message = "ReadLicenseFileValue command failed";

                    Logger.Write(message, TraceLevel.Error);

                    throw new LicensingException((int)ServerErrorCode.BadInternalLogic, message);
                }

                SecurityCommandResponse response;

                if (!Definitions.CrackTypedValueOutOfGenericObject<SecurityCommandResponse>(untypedObject, out response))
                {
                    this.state = ClsAccessorState.Fail;

                    string message = "ReadLicenseFileValue command did not return SecurityCommandResponse.";

                    Logger.Write(message, TraceLevel.Error);

                    throw new LicensingException((int)ServerErrorCode.BadInternalLogic, message);
                }
                else
                {
                    if (ServerErrorCode.ok != response.ErrorCode)
                    {
                        if (ServerErrorCode.ModuleNoMatchingResource != response.ErrorCode)
                        {
                            this.state = ClsAccessorState.Fail;
                        }

                        string message = "ReadLicenseFileValue command returned error.";

                        Logger.Write(message, TraceLevel.Error);

                        throw new LicensingException((int)response.ErrorCode, message);
                    }
                    // The typed extraction writes straight into retVal, so on success the same
                    // variable is returned and logged.
                    if (!Definitions.CrackTypedValueOutOfGenericObject<string>(response.Results, out retVal))
                    {
                        this.state = ClsAccessorState.Fail;

                        string message = "ReadLicenseFileValue SecurityCommandResponse.Result was unexpected type.";

                        Logger.Write(message, TraceLevel.Error);

                        throw new LicensingException((int)ServerErrorCode.BadInternalLogic, message);
                    }

                    return retVal;
                }
            }
            finally
            {
                Logger.MethodEnd(methodName, retVal);
            }
        }

        /// <summary>
        /// Reads the license enforcement setting from the service with a parameterless command.
        /// Unlike the section and value readers, every error code here, including
        /// ModuleNoMatchingResource, sets state to Fail. Unrestricted is only the starting value
        /// logged when a failure path throws; a successful call returns the server's value.
        /// </summary>
        public Enforcements Enforcement
        {
            get
            {
                string methodName = "ClsAccessor::Enforcement";

                Logger.MethodStart(methodName);

                this.ThrowIfDisposed();

                Enforcements retVal = Enforcements.Unrestricted;

                try
                {
                    object untypedObject;

                    if (!this.clientAccessModule.DoServiceCommand(this.licensingServiceSessionNumber,
                        (uint)SecurityCommandCodes.ReadLicenseFileEnforcement, null /* no params */, out untypedObject))
                    {
                        this.state = ClsAccessorState.Fail;

                        string message = "ReadLicenseFileEnforcement command failed";

                        Logger.Write(message, TraceLevel.Error);

                        throw new LicensingException((int)ServerErrorCode.BadInternalLogic, message);
                    }

                    SecurityCommandResponse response;

                    if (!Definitions.CrackTypedValueOutOfGenericObject<SecurityCommandResponse>(untypedObject, out response))
                    {
                        this.state = ClsAccessorState.Fail;

                        string message = "ReadLicenseEnforcement command did not return SecurityCommandResponse.";

                        Logger.Write(message, TraceLevel.Error);

                        throw new LicensingException((int)ServerErrorCode.BadInternalLogic, message);
                    }
                    else
                    {
                        if (ServerErrorCode.ok != response.ErrorCode)
                        {
                            this.state = ClsAccessorState.Fail;

                            string message = "ReadLicenseFileEnforcement command returned error.";

                            Logger.Write(message, TraceLevel.Error);

                            throw new LicensingException((int)response.ErrorCode, message);
                        }

                        if (!Definitions.CrackTypedValueOutOfGenericObject<Enforcements>(response.Results, out retVal))
                        {
                            this.state = ClsAccessorState.Fail;

                            string message = "ReadLicenseFileEnforcement SecurityCommandResponse.Result was unexpected type.";

                            Logger.Write(message, TraceLevel.Error);

                            throw new LicensingException((int)ServerErrorCode.BadInternalLogic, message);
                        }

                        return retVal;
                    }
                }
                finally
                {
                    Logger.MethodEnd(methodName, retVal);
                }
            }
        }

        /// <summary>
        /// With no subscription checker it reports unlimited with 0.0 days; otherwise it delegates
        /// to the checker. A LicensingException from the checker sets state to Fail and is rethrown
        /// with throw, which keeps its original stack trace.
        /// </summary>
        public void GetDaysRemaining(out double daysRemaining, out bool unlimited)
        {
            string methodName = "ClsAccessor::GetDaysRemaining";

            Logger.MethodStart(methodName);

            this.ThrowIfDisposed();

            // The out parameters get defaults before the try block so they hold defined values on
            // every exit, including a thrown exception.
            daysRemaining = 0.0;
            unlimited = false;

            try
            {
                if (null == this.remoteSubscriptionChecker)
                {
                    Logger.Write("No subscription enforcement.", TraceLevel.Info);

                    unlimited = true;

                    return;
                }

                this.remoteSubscriptionChecker.GetDaysRemaining(out daysRemaining, out unlimited);
            }
            catch (LicensingException)
            {
                this.state = ClsAccessorState.Fail;

                throw;
            }
            finally
            {
                Logger.MethodEnd(methodName);
            }
        }

        /// <summary>
        /// Null until either the constructor saw a requested server or a connection succeeded;
        /// Disconnect does not clear it.
        /// </summary>
        public string ServerAddress
        {
            get
            {
                return this.serverAddress;
            }
        }

        /// <summary>
        /// Disposes the module, drops the checkers and sets state to NoServer.
        /// licensingServiceSessionNumber and serverAddress are left as they were, and a later
        /// ConnectAndGetReady rebuilds everything from a new module.
        /// </summary>
        public void Disconnect()
        {
            string methodName = "ClsAccessor::Disconnect";

            Logger.MethodStart(methodName);

            this.ThrowIfDisposed();

            if (null != this.clientAccessModule)
            {
                this.clientAccessModule.Dispose();
                this.clientAccessModule = null;
            }

            this.DestroySecurityCheckers();

            this.state = ClsAccessorState.NoServer;

            Logger.MethodEnd(methodName);
        }


        /// <summary>
        /// With no seat checker it returns true and reports 0 remaining of 0 total, so callers must
        /// not read the counts as a real limit in that case. Otherwise it delegates, and a
        /// LicensingException sets Fail before being rethrown.
        /// </summary>
        public bool DoesClientHaveSeat(out int seatsRemaining, out int totalSeats)
        {
            string methodName = "ClsAccessor::DoesClientHaveSeat";

            Logger.MethodStart(methodName);

            this.ThrowIfDisposed();

            bool retVal = false;
            seatsRemaining = 0;
            totalSeats = 0;

            try
            {
                if (null == this.remoteSeatChecker)
                {
                    Logger.Write("No seat enforcement.", TraceLevel.Info);

                    retVal = true;
                    return retVal;
                }

                retVal = this.remoteSeatChecker.DoesClientHaveSeat(out seatsRemaining, out totalSeats);
                return retVal;
            }
            catch (LicensingException)
            {
                this.state = ClsAccessorState.Fail;

                throw;
            }
            finally
            {
                Logger.MethodEnd(methodName, retVal);
            }
        }

        /// <summary>
        /// True exactly when CreateSecurityCheckers built a SharePoint quota checker; it does not
        /// check whether the object has been disposed.
        /// </summary>
        public bool IsSharePointQuotaLicensingEnabled
        {
            get
            {
                return null != this.remoteSharePointQuotaChecker;
            }
        }

        /// <summary>
        /// The opposite default of the seat check: without a SharePoint quota checker the answer is
        /// permissionDenied with vacantSlots 0, not permission granted. Otherwise the checker
        /// decides, and its LicensingException sets Fail before being rethrown.
        /// </summary>
        public QuotaErrorCode IsDatabaseQuotaLicensed(string databaseName, Guid identifier, out int vacantSlots)
        {
            string methodName = "ClsAccessor::IsDatabaseQuotaLicensed";

            Logger.MethodStart(methodName, databaseName, identifier);

            this.ThrowIfDisposed();

            // unknown is only what the finally block logs if an exception escapes before retVal is
            // assigned.
            QuotaErrorCode retVal = QuotaErrorCode.unknown;
            vacantSlots = 0;

            try
            {
                if (!this.IsSharePointQuotaLicensingEnabled)
                {
                    Logger.Write("No SharePoint quota enforcement - permission denied.", TraceLevel.Info);

                    retVal = QuotaErrorCode.permissionDenied;

                    return retVal;
                }

                retVal = this.remoteSharePointQuotaChecker.IsDatabaseLicensed(databaseName, identifier, out vacantSlots);

                return retVal;
            }
            catch (LicensingException)
            {
                this.state = ClsAccessorState.Fail;

                throw;
            }
            finally
            {
                Logger.MethodEnd(methodName, retVal);
            }
        }

        /// <summary>
        /// Asks the SharePoint quota checker to record the database against the license; without a
        /// checker it returns permissionDenied, and a LicensingException sets Fail and is rethrown.
        /// </summary>
        public QuotaErrorCode AddDatabaseToQuotaLicense(string databaseName, Guid identifier)
        {
            string methodName = "ClsAccessor::AddDatabaseToQuotaLicense";

            Logger.MethodStart(methodName, databaseName, identifier);

            this.ThrowIfDisposed();

            QuotaErrorCode retVal = QuotaErrorCode.unknown;

            try
            {
                if (null == this.remoteSharePointQuotaChecker)
                {
                    Logger.Write("No SharePoint quota enforcement - add database failed.", TraceLevel.Info);

                    retVal = QuotaErrorCode.permissionDenied;

                    return retVal;
                }

                retVal = this.remoteSharePointQuotaChecker.AddDatabaseToLicense(databaseName, identifier);

                return retVal;
            }
            catch (LicensingException)
            {
                this.state = ClsAccessorState.Fail;

                throw;
            }
            finally
            {
                Logger.MethodEnd(methodName, retVal);
            }
        }

        /// <summary>
        /// Does not call ThrowIfDisposed; after Dispose or Disconnect the module reference is null,
        /// so this simply returns false.
        /// </summary>
        public bool IsConnectedToServer
        {
            get
            {
                // The null test runs first, so Connected is only read on a module that exists.
                return (null != this.clientAccessModule) &&
                       (this.clientAccessModule.Connected);
            }
        }

        /// <summary>
        /// True exactly when CreateSecurityCheckers built an Exchange quota checker for the
        /// server's module list.
        /// </summary>
        public bool IsExchangeQuotaLicensingEnabled
        {
            get
            {
                return null != this.remoteExchangeQuotaChecker;
            }
        }

        /// <summary>
        /// Same pattern as IsDatabaseQuotaLicensed, for Exchange servers: no checker gives
        /// permissionDenied with vacantSlots 0, otherwise the checker's answer is returned, and its
        /// LicensingException sets Fail and is rethrown.
        /// </summary>
        public QuotaErrorCode IsServerQuotaLicensed(string serverName, out int vacantSlots)
        {
            string methodName = "ClsAccessor::IsServerQuotaLicensed";

            Logger.MethodStart(methodName, serverName);

            this.ThrowIfDisposed();

            QuotaErrorCode retVal = QuotaErrorCode.unknown;
            vacantSlots = 0;

            try
            {
                if (!this.IsExchangeQuotaLicensingEnabled)
                {
                    Logger.Write("No exchange quota enforcement - permission denied.", TraceLevel.Info);

                    retVal = QuotaErrorCode.permissionDenied;

                    return retVal;
                }

                retVal = this.remoteExchangeQuotaChecker.IsServerLicensed(serverName, out vacantSlots);

                return retVal;
            }
            catch (LicensingException)
            {
                this.state = ClsAccessorState.Fail;

                throw;
            }
            finally
            {
                Logger.MethodEnd(methodName, retVal);
            }
        }

        /// <summary>
        /// Asks the Exchange quota checker to add the named server to the license; without a
        /// checker the result is permissionDenied, and a LicensingException sets Fail before being
        /// rethrown.
        /// </summary>
        public QuotaErrorCode AddServerToQuotaLicense(string serverName)
        {
            string methodName = "ClsAccessor::AddServerToQuotaLicense";

            Logger.MethodStart(methodName, serverName);

            this.ThrowIfDisposed();

            QuotaErrorCode retVal = QuotaErrorCode.unknown;

            try
            {
                if (null == this.remoteExchangeQuotaChecker)
                {
                    Logger.Write("No exchange quota enforcement - add database failed.", TraceLevel.Info);

                    retVal = QuotaErrorCode.permissionDenied;

                    return retVal;
                }

                retVal = this.remoteExchangeQuotaChecker.AddServerToLicense(serverName);

                return retVal;
            }
            catch (LicensingException)
            {
                this.state = ClsAccessorState.Fail;

                throw;
            }
            finally
            {
                Logger.MethodEnd(methodName, retVal);
            }
        }
        #endregion
    }
}
