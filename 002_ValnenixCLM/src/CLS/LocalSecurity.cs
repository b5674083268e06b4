/*
 * Answers each licensing check for a license installed on this machine by reading values from its
 * [License] section and, for an online license, by asking the licensing web service whether the
 * license is active. Small helpers turn the section's text into flags, dates, comma lists and the
 * online mode, and the public checks build on them and on each other. No answer is cached: each
 * call reads the section again, and OutageStart builds a new logger on every read. The hardware
 * key id comes from the registry through a static reader that NoLicenseSecurity uses too.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Win32;
using Valnenix.BrandSpecificServices.Services;
using Valnenix.CLM.CLS.Interfaces;
using Valnenix.CLM.LicensorService;
using Valnenix.CLM.SharedTypes.ClientErrorCodes;
using Valnenix.CLM.SharedTypes.PowerControlsAgents;
using Valnenix.CLM.Tokeniser;
using Valnenix.Diagnostics;
using Valnenix.OEM.CLM.Core;
using Valnenix.OEM.CLM.OEM;

namespace Valnenix.CLM.CLS
{
    /// <summary>
    /// The security object of a license installed on this machine. Every check reads the
    /// license's [License] section through the license reader, which throws a LicenseNotValid
    /// LicensingException while the license is not valid. Online licenses are asked about at the
    /// licensing web service.
    /// </summary>
    internal class LocalSecurity : ISecurity
    {
        /// <summary>
        /// One binary terabyte, 2^40 = 1,099,511,627,776 bytes, so a limit of 2.5 is
        /// 2,748,779,069,440 bytes.
        /// </summary>
        private const ulong BytesPerTerabyte = 1024UL * 1024 * 1024 * 1024;
        private readonly IServiceFacade _serviceFacade;
        private readonly string _haspIdValueName;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="licenseDataProvider">The license</param>
        /// <param name="oemLicenseChecker">The OEM checker</param>
        /// <param name="applicationId">The application</param>
        /// <param name="haspIdValueName">The registry value that keeps the HASP key id</param>
        /// <param name="serviceFacade">The licensing web service of the license's location</param>
        /// <param name="useLicenseKeyCode">Whether the license is a key code</param>
        internal LocalSecurity(ILicenseDataProvider licenseDataProvider, IOEMLicenseChecker oemLicenseChecker, ApplicationId applicationId,
            string haspIdValueName, IServiceFacade serviceFacade, bool useLicenseKeyCode)
        {
            // The reader resolves agent names from the same encryption map that CheckAgentKey
            // looks codes up in.
            LicenseReader = LicenseReaderFactory.GetLicenseReader(licenseDataProvider, new AgentNameProvider(licenseDataProvider.EncryptionMap),
                oemLicenseChecker, useLicenseKeyCode);
            _haspIdValueName = haspIdValueName;
            _serviceFacade = serviceFacade;
        }

        public ILicenseReader LicenseReader { get; private set; }

        /// <summary>
        /// Whether the license is kept by the Central License Service
        /// </summary>
        internal bool IsClsEnabled
        {
            // The && keeps the Cls flag from being read unless the provider is healthy.
            get { return LicenseReader.LicenseDataProvider.IsHealthy && Flag("Cls"); }
        }

        /// <summary>
        /// A value of the license's [License] section
        /// </summary>
        private string Value(string key)
        {
            return LicenseReader.GetValue("License", key);
        }

        private bool Flag(string key)
        {
            bool flag;
            // bool.TryParse ignores case and surrounding spaces, so "True" counts; a missing or
            // unreadable value counts as false.
            return bool.TryParse(Value(key), out flag) && flag;
        }

        private DateTime? Date(string key)
        {
            DateTime date;
            // Text without a zone is taken as UTC; a missing or unreadable date gives null, which
            // the expiry methods treat as no expiry, that is unlimited.
            return DateTime.TryParse(Value(key), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out date) ? date : (DateTime?)null;
        }

        private IList<string> List(string key)
        {
            // A missing value gives an empty list; "a, b,,c " gives a, b and c, with blank entries
            // dropped.
            return (Value(key) ?? "").Split(',').Select(item => item.Trim()).Where(item => item.Length > 0).ToList();
        }

        private bool IsOnline
        {
            // Any Enforcement value other than Online, in any letter case, or none at all, counts
            // as a local license.
            get { return string.Equals(Value("Enforcement"), "Online", StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// Whether the licensing web service knows the license as active
        /// </summary>
        private bool IsActiveAtService()
        {
            LicenseInformation information = _serviceFacade.GetLicenseInformation(Value("Id"), LicenseInformationFlags.Status);
            // A failed call counts as not active, the same as any status other than Active.
            return information.IsSuccessful && information.LicenseStatus == LicenseStatus.Active;
        }

        private DateTime? OutageStart
        {
            get
            {
                // A new OutageLogger over the expanded registry paths is built on each read, so
                // the outage start is never cached here.
                return new OutageLogger(Expander.ExpandTokenisedString(TokenisedStrings.STR_REGISTRY_ROOT_PATH),
                    Expander.ExpandTokenisedString(TokenisedStrings.STR_REGISTRY_LAS_OUTAGE_INFORMATION)).OutageStart;
            }
        }

        public bool IsFreeTrial()
        {
            return string.Equals(Value("Edition"), "Trial", StringComparison.OrdinalIgnoreCase);
        }

        public virtual bool GetDaysRemaining(out double daysRemaining, out bool unlimited, out bool defaultLicense, out bool gracePeriodStarted)
        {
            DateTime? expires = Date("Expires");
            unlimited = !expires.HasValue;
            // For example, an expiry ten days ahead gives about 10.0 and true; one that passed
            // yesterday gives about -1.0 and false. With no expiry the days stay 0 and the method
            // returns true.
            daysRemaining = unlimited ? 0 : (expires.Value - DateTime.UtcNow).TotalDays;
            // defaultLicense is never true here; a grace period counts as started only for an
            // online license with an outage start on record.
            defaultLicense = false;
            gracePeriodStarted = IsOnline && OutageStart.HasValue;
            return unlimited || daysRemaining > 0;
        }

        public ClientErrorCodes.ClientErrorCode GetOnlineExpirationInfo(out double daysRemaining, out DateTime? startDate, out DateTime? expirationDate, out bool unlimited)
        {
            startDate = Date("Starts");
            expirationDate = Date("Expires");
            unlimited = !expirationDate.HasValue;
            daysRemaining = unlimited ? 0 : (expirationDate.Value - DateTime.UtcNow).TotalDays;
            // The dates come from the local section, but the result depends only on the service
            // reporting the license active.
            return IsActiveAtService() ? ClientErrorCodes.ClientErrorCode.NoError : ClientErrorCodes.ClientErrorCode.LicenseNotValid;
        }

        public bool CheckHaspMatchesLocalLicense(out int haspId)
        {
            // A license bound to a HASP key matches only the key id recorded on this machine.
            string licensedHasp = Value("Hasp");
            haspId = 0;
            if (string.IsNullOrEmpty(licensedHasp))
            {
                return true;
            }

            string recorded;
            // The recorded id must parse as an int and equal the licensed text exactly: "0123"
            // against "0123" passes with haspId 123, while "123" against "0123" fails, though
            // haspId is still set to 123.
            return GetHaspKeyId(false, out recorded) && int.TryParse(recorded, out haspId) && recorded == licensedHasp;
        }

        public virtual void CheckSeat()
        {
            // A local license has no seat limit; reading it proves it is valid.
            Value("Id");
        }

        public bool GetAgentNameByKey(PowerControlsAgent agentKey, out string agentName)
        {
            agentName = "";
            // The name is looked up only after CheckAgentKey passes, which needs a map entry, so
            // the name is then the agent's enum name; a failed check leaves it empty.
            return CheckAgentKey(agentKey, false) && new AgentNameProvider(LicenseReader.LicenseDataProvider.EncryptionMap).TryGetAgentName(agentKey, out agentName);
        }

        public bool CheckAgentKey(PowerControlsAgent agentKey, bool showMessage)
        {
            string code;
            // An agent is licensed when the map gives it a code and that code appears in the
            // Agents list, compared case-sensitively.
            return LicenseReader.LicenseDataProvider.EncryptionMap.TryGetValue(agentKey, out code) && List("Agents").Contains(code);
        }

        public virtual bool CheckExchangeServerName(string serverName)
        {
            // An entry of * allows any server, other names match in any letter case, and an empty
            // list allows none.
            return List("ExchangeServers").Any(name => name == "*" || string.Equals(name, serverName, StringComparison.OrdinalIgnoreCase));
        }

        public virtual bool CheckSharePointDatabase(string databaseName, Guid identifier)
        {
            // A database matches by *, by name in any letter case, or by its identifier in Guid's
            // default lowercase hyphenated form.
            return List("SharePointDatabases").Any(name => name == "*" || string.Equals(name, databaseName, StringComparison.OrdinalIgnoreCase) ||
                                                           name == identifier.ToString());
        }

        public bool GetHaspKeyId(bool readFromHasp, out string id)
        {
            return ReadHaspKeyId(Expander.ExpandTokenisedString(TokenisedStrings.STR_REGISTRY_ROOT_PATH), _haspIdValueName, readFromHasp, out id);
        }

        /// <summary>
        /// Reads the HASP key id that the registry keeps from when the license was installed; the
        /// HASP key itself is hardware that is not read here
        /// </summary>
        internal static bool ReadHaspKeyId(string registryRootPath, string valueName, bool readFromHasp, out string id)
        {
            id = string.Empty;
            // Asking for the hardware key itself always fails with an empty id, after logging.
            if (readFromHasp)
            {
                Logger.Write("No HASP key reader is available.");
                return false;
            }

            // A missing subkey or a value that is not a string gives an empty id and false; the
            // using block is fine with a null key.
            using (RegistryKey rootKey = Registry.CurrentUser.OpenSubKey(registryRootPath))
            {
                id = (rootKey == null ? null : rootKey.GetValue(valueName) as string) ?? string.Empty;
            }

            return id.Length > 0;
        }

        public string GetProductEdition()
        {
            return Value("Edition") ?? "";
        }

        public MailboxEnforcementType GetMailboxLimit(out int mailboxLimit, out bool enforced)
        {
            // enforced is read apart from the limit, so it can be true while the limit is missing;
            // the type is then None with a limit of 0.
            enforced = Flag("MailboxEnforced");
            if (!int.TryParse(Value("MailboxLimit"), out mailboxLimit))
            {
                mailboxLimit = 0;
                return MailboxEnforcementType.None;
            }

            return IsOnline ? MailboxEnforcementType.Online : MailboxEnforcementType.Local;
        }

        public TerabyteEnforcementType GetTerabyteLimit(out decimal terabyteLimit, out bool enforced)
        {
            enforced = Flag("TerabyteEnforced");
            // Read in the invariant culture, so "2.5" is two and a half terabytes and a comma is
            // only a thousands separator, as in "1,024".
            if (!decimal.TryParse(Value("TerabyteLimit"), NumberStyles.Number, CultureInfo.InvariantCulture, out terabyteLimit))
            {
                terabyteLimit = 0.00m;
                return TerabyteEnforcementType.None;
            }

            return IsOnline ? TerabyteEnforcementType.Online : TerabyteEnforcementType.Local;
        }

        public ClientErrorCodes.ClientErrorCode CheckOnlineActivation()
        {
            // A local license always passes; an online one passes only when the service reports it
            // active.
            return !IsOnline || IsActiveAtService() ? ClientErrorCodes.ClientErrorCode.NoError : ClientErrorCodes.ClientErrorCode.OnlineActivationCheckFailed;
        }

        public ClientErrorCodes.ClientErrorCode CheckOnlineMailboxLimit(List<Guid> mailboxIds, out bool isEnforcementActivated,
            out int maxMailboxesForLicense, out int currentUsedLicenses, out List<Guid> unlicensedMailboxIds)
        {
            bool enforced;
            GetMailboxLimit(out maxMailboxesForLicense, out enforced);
            isEnforcementActivated = enforced;
            currentUsedLicenses = 0;
            // Every given id comes back as unlicensed and the used count stays 0; the service is
            // asked whatever the Enforcement value is.
            unlicensedMailboxIds = new List<Guid>(mailboxIds);
            if (!IsActiveAtService())
            {
                return ClientErrorCodes.ClientErrorCode.LicenseNotValid;
            }

            // For example, enforced with a limit of 50: 50 ids give NoError and 51 give
            // LicenseNotValid. A missing limit reads as 0, so an enforced license then refuses any
            // non-empty list.
            return !enforced || mailboxIds.Count <= maxMailboxesForLicense ? ClientErrorCodes.ClientErrorCode.NoError : ClientErrorCodes.ClientErrorCode.LicenseNotValid;
        }

        public ClientErrorCodes.ClientErrorCode RegisterOnlineMailboxes(List<Guid> unlicensedMailboxIds, out int maxMailboxesForLicense, out int currentUsedLicenses)
        {
            bool enforced;
            List<Guid> stillUnlicensed;
            // Nothing is recorded: registering repeats the limit check on the given ids and
            // returns its result.
            return CheckOnlineMailboxLimit(unlicensedMailboxIds, out enforced, out maxMailboxesForLicense, out currentUsedLicenses, out stillUnlicensed);
        }

        public ClientErrorCodes.ClientErrorCode GetGracePeriodStartDateAsString(out string startDateString)
        {
            DateTime? start = OutageStart;
            // The start is shown as a short date in the current culture, or empty with no outage;
            // the result depends only on the license being online.
            startDateString = start.HasValue ? start.Value.ToString("d", CultureInfo.CurrentCulture) : string.Empty;
            return IsOnline ? ClientErrorCodes.ClientErrorCode.NoError : ClientErrorCodes.ClientErrorCode.LicenseNotValid;
        }

        public ClientErrorCodes.ClientErrorCode GetGracePeriodTotalLength(out int gracePeriodTotalLength)
        {
            // A local license, or a missing or unreadable GracePeriodDays, gives -1 and
            // LicenseNotValid.
            if (!IsOnline || !int.TryParse(Value("GracePeriodDays"), out gracePeriodTotalLength))
            {
                gracePeriodTotalLength = -1;
                return ClientErrorCodes.ClientErrorCode.LicenseNotValid;
            }

            return ClientErrorCodes.ClientErrorCode.NoError;
        }

        public ClientErrorCodes.ClientErrorCode GetGracePeriodRemainingDaysCount(out double gracePeriodRemainingDaysCount)
        {
            int total;
            ClientErrorCodes.ClientErrorCode result = GetGracePeriodTotalLength(out total);
            DateTime? start = OutageStart;
            // For example, 14 days with an outage 3.5 days ago leaves 10.5; one 20 days ago leaves
            // 0, not -6; with no outage all 14 remain; an error gives -1.
            gracePeriodRemainingDaysCount = result != ClientErrorCodes.ClientErrorCode.NoError ? -1
                : start.HasValue ? Math.Max(0, total - (DateTime.UtcNow - start.Value).TotalDays) : total;
            return result;
        }

        public ClientErrorCodes.ClientErrorCode GetGracePeriodStatus()
        {
            double remaining;
            ClientErrorCodes.ClientErrorCode result = GetGracePeriodRemainingDaysCount(out remaining);
            // Without an outage the grace period has not begun, so NoError comes back rather than
            // GracePeriodStarted.
            if (result != ClientErrorCodes.ClientErrorCode.NoError || !OutageStart.HasValue)
            {
                return result;
            }

            return remaining > 0 ? ClientErrorCodes.ClientErrorCode.GracePeriodStarted : ClientErrorCodes.ClientErrorCode.LicenseNotValid;
        }

        public ClientErrorCodes.ClientErrorCode GetGracePeriodFullInformation(out int gracePeriodLength, out double remainingGracePeriod, out string startDateString)
        {
            // The first two results are dropped; the returned code comes from
            // GetGracePeriodRemainingDaysCount, which repeats the length check, so a local license
            // still fills the outputs, with -1 for both counts.
            GetGracePeriodTotalLength(out gracePeriodLength);
            GetGracePeriodStartDateAsString(out startDateString);
            return GetGracePeriodRemainingDaysCount(out remainingGracePeriod);
        }

        public ClientErrorCodes.ClientErrorCode CheckIfLicenseIsOnline(out bool enforced)
        {
            enforced = IsOnline;
            return ClientErrorCodes.ClientErrorCode.NoError;
        }

        public ClientErrorCodes.ClientErrorCode CheckSpDatabase(Guid databaseId, ulong databaseSize, out SizeFormat totalCapacity,
            out SizeFormat currentlyUsedCapacity, out SizeFormat additionalNeededCapacity)
        {
            decimal limit;
            bool enforced;
            GetTerabyteLimit(out limit, out enforced);
            // A missing limit gives 0 bytes; a limit above 2^24 = 16,777,216 terabytes would
            // exceed ulong and make the cast throw OverflowException.
            ulong total = (ulong)(limit * BytesPerTerabyte);
            totalCapacity = new SizeFormat(total);
            currentlyUsedCapacity = new SizeFormat(0);
            // For example, a 3 TB database against a 2 TB limit needs 1 TB more; used capacity is
            // always 0, and all three values are filled even when the limit is not enforced.
            additionalNeededCapacity = new SizeFormat(databaseSize > total ? databaseSize - total : 0);
            return CheckTerabyteLimit(databaseId, databaseSize);
        }

        public ClientErrorCodes.ClientErrorCode ProcessSpDatabase(Guid databaseId, ulong databaseSize)
        {
            return CheckTerabyteLimit(databaseId, databaseSize);
        }

        public ClientErrorCodes.ClientErrorCode CheckTerabyteLimit(Guid databaseGuid, ulong databaseSize)
        {
            decimal limit;
            bool enforced;
            // No limit, or a limit that is not enforced, always passes; ProcessSpDatabase records
            // nothing and returns this same check.
            if (GetTerabyteLimit(out limit, out enforced) == TerabyteEnforcementType.None || !enforced)
            {
                return ClientErrorCodes.ClientErrorCode.NoError;
            }

            // Only online licenses ask the service here; a local one goes straight to the size
            // check.
            if (IsOnline && !IsActiveAtService())
            {
                return ClientErrorCodes.ClientErrorCode.LicenseNotValid;
            }

            // The comparison is in bytes and inclusive: with a limit of 2, a database of exactly
            // 2,199,023,255,552 bytes passes and one byte more fails.
            return databaseSize <= limit * BytesPerTerabyte ? ClientErrorCodes.ClientErrorCode.NoError : ClientErrorCodes.ClientErrorCode.DatabaseMappingError;
        }

        public ClientErrorCodes.ClientErrorCode ActivateLicense()
        {
            // Only an online license that the service reports active gives NoError; a local
            // license gives LicenseNotValid.
            return IsOnline && IsActiveAtService() ? ClientErrorCodes.ClientErrorCode.NoError : ClientErrorCodes.ClientErrorCode.LicenseNotValid;
        }

        public virtual void Dispose()
        {
        }
    }
}
