/*
 * Stands in as the security object when no valid license is installed, so callers keep making the
 * same ISecurity calls. Calls that need license data throw the exception built by NoLicense, which
 * logs the application name first. Lookups for agents, servers and databases answer false and the
 * hardware key check passes. GetDaysRemaining answers zeros and false instead of throwing, and
 * GetHaspKeyId reads the registry through LocalSecurity's static reader.
 */
using System;
using System.Collections.Generic;
using Valnenix.CLM.CLS.Exceptions;
using Valnenix.CLM.CLS.Interfaces;
using Valnenix.CLM.Interfaces;
using Valnenix.CLM.SharedTypes.ClientErrorCodes;
using Valnenix.CLM.SharedTypes.PowerControlsAgents;
using Valnenix.Diagnostics;
using Valnenix.OEM.CLM.Core;
using Valnenix.OEM.CLM.OEM;

namespace Valnenix.CLM.CLS
{
    /// <summary>
    /// The security object when no license is installed: nothing is licensed. Checks that need
    /// license data throw a LicenseNotValid LicensingException; lookups answer false.
    /// </summary>
    internal sealed class NoLicenseSecurity : ISecurity
    {
        /// <summary>
        /// Gives the application name used in the log line and the exception message.
        /// </summary>
        private readonly ClientIdentifier _clientIdentifier;
        /// <summary>
        /// Together with the value name, locates the registry value that GetHaspKeyId reads.
        /// </summary>
        private readonly string _registryRootPath;
        private readonly string _haspIdValueName;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="licenseDataProvider">The provider that found no valid license</param>
        /// <param name="agentNameProvider">Resolves agent names</param>
        /// <param name="oemLicenseChecker">The OEM checker</param>
        /// <param name="clientIdentifier">The application</param>
        /// <param name="registryRootPath">The registry key of the licensing data</param>
        /// <param name="haspIdValueName">The registry value that keeps the HASP key id</param>
        internal NoLicenseSecurity(ILicenseDataProvider licenseDataProvider, IAgentNameProvider agentNameProvider, IOEMLicenseChecker oemLicenseChecker,
            ClientIdentifier clientIdentifier, string registryRootPath, string haspIdValueName)
        {
            // Key code licenses play no part here: useLicenseKeyCode is always false.
            LicenseReader = LicenseReaderFactory.GetLicenseReader(licenseDataProvider, agentNameProvider, oemLicenseChecker, false);
            _clientIdentifier = clientIdentifier;
            _registryRootPath = registryRootPath;
            _haspIdValueName = haspIdValueName;
        }

        public ILicenseReader LicenseReader { get; private set; }

        /// <summary>
        /// Each call writes a log line and returns, rather than throws, the exception, so each
        /// caller writes throw NoLicense(); its ErrorCode is LicenseNotValid as an int.
        /// </summary>
        private LicensingException NoLicense()
        {
            Logger.Write("No license is installed for " + _clientIdentifier.ApplicationName);
            return new LicensingException((int)ClientErrorCodes.ClientErrorCode.LicenseNotValid,
                "No license is installed for " + _clientIdentifier.ApplicationName + ".");
        }

        public bool IsFreeTrial()
        {
            // Being a trial is license data too, so this throws rather than answering false.
            throw NoLicense();
        }

        public bool GetDaysRemaining(out double daysRemaining, out bool unlimited, out bool defaultLicense, out bool gracePeriodStarted)
        {
            // Unlike the other time checks this does not throw: it reports no days, not unlimited,
            // and false.
            daysRemaining = 0;
            unlimited = defaultLicense = gracePeriodStarted = false;
            return false;
        }

        public ClientErrorCodes.ClientErrorCode GetOnlineExpirationInfo(out double daysRemaining, out DateTime? startDate, out DateTime? expirationDate, out bool unlimited)
        {
            throw NoLicense();
        }

        public bool CheckHaspMatchesLocalLicense(out int haspId)
        {
            // Without a license there is no HASP key to mismatch.
            haspId = 0;
            return true;
        }

        public void CheckSeat()
        {
            throw NoLicense();
        }

        public bool GetAgentNameByKey(PowerControlsAgent agentKey, out string agentName)
        {
            // The name is cleared because an out value must be set; every lookup answers false.
            agentName = "";
            return false;
        }

        public bool CheckAgentKey(PowerControlsAgent agentKey, bool showMessage)
        {
            return false;
        }

        public bool CheckExchangeServerName(string serverName)
        {
            // Server and database lookups answer false rather than throwing, as if nothing were
            // listed.
            return false;
        }

        public bool CheckSharePointDatabase(string databaseName, Guid identifier)
        {
            return false;
        }

        public bool GetHaspKeyId(bool readFromHasp, out string id)
        {
            // Only the id last recorded in the registry can be given.
            return LocalSecurity.ReadHaspKeyId(_registryRootPath, _haspIdValueName, readFromHasp, out id);
        }

        public string GetProductEdition()
        {
            throw NoLicense();
        }

        public MailboxEnforcementType GetMailboxLimit(out int mailboxLimit, out bool enforced)
        {
            // Limits throw instead of answering None, which LocalSecurity gives for a license with
            // no limit set.
            throw NoLicense();
        }

        public TerabyteEnforcementType GetTerabyteLimit(out decimal terabyteLimit, out bool enforced)
        {
            throw NoLicense();
        }

        public ClientErrorCodes.ClientErrorCode CheckOnlineActivation()
        {
            // Online checks throw rather than return an error code, so callers must catch the
            // LicensingException as well as checking codes.
            throw NoLicense();
        }

        public ClientErrorCodes.ClientErrorCode CheckOnlineMailboxLimit(List<Guid> mailboxIds, out bool isEnforcementActivated,
            out int maxMailboxesForLicense, out int currentUsedLicenses, out List<Guid> unlicensedMailboxIds)
        {
            throw NoLicense();
        }

        public ClientErrorCodes.ClientErrorCode RegisterOnlineMailboxes(List<Guid> unlicensedMailboxIds, out int maxMailboxesForLicense, out int currentUsedLicenses)
        {
            throw NoLicense();
        }

        public ClientErrorCodes.ClientErrorCode GetGracePeriodStartDateAsString(out string startDateString)
        {
            throw NoLicense();
        }

        public ClientErrorCodes.ClientErrorCode GetGracePeriodTotalLength(out int gracePeriodTotalLength)
        {
            throw NoLicense();
        }

        public ClientErrorCodes.ClientErrorCode GetGracePeriodRemainingDaysCount(out double gracePeriodRemainingDaysCount)
        {
            throw NoLicense();
        }

        public ClientErrorCodes.ClientErrorCode GetGracePeriodStatus()
        {
            throw NoLicense();
        }

        public ClientErrorCodes.ClientErrorCode GetGracePeriodFullInformation(out int gracePeriodLength, out double remainingGracePeriod, out string startDateString)
        {
            throw NoLicense();
        }

        public ClientErrorCodes.ClientErrorCode CheckIfLicenseIsOnline(out bool enforced)
        {
            // Even asking whether the license is online throws, while LocalSecurity always answers
            // NoError.
            throw NoLicense();
        }

        public ClientErrorCodes.ClientErrorCode CheckSpDatabase(Guid databaseId, ulong databaseSize, out SizeFormat totalCapacity,
            out SizeFormat currentlyUsedCapacity, out SizeFormat additionalNeededCapacity)
        {
            throw NoLicense();
        }

        public ClientErrorCodes.ClientErrorCode ProcessSpDatabase(Guid databaseId, ulong databaseSize)
        {
            throw NoLicense();
        }

        public ClientErrorCodes.ClientErrorCode CheckTerabyteLimit(Guid databaseGuid, ulong databaseSize)
        {
            // Database checks throw too, so no database or capacity passes without a license.
            throw NoLicense();
        }

        public ClientErrorCodes.ClientErrorCode ActivateLicense()
        {
            throw NoLicense();
        }

        /// <summary>
        /// Holds no resources; disposing does nothing.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
