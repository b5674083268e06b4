/*
 * Declares the checks that a license security object answers: trial and expiry state, hardware key
 * binding, licensed agents, servers and databases, mailbox and terabyte limits, online activation
 * and the grace period. The installed-license case and the no-license case each implement it, so
 * callers hold one ISecurity whatever is installed. Methods returning bool answer yes or no, while
 * the online, limit and grace-period methods return a ClientErrorCode and give their details
 * through out parameters. It extends IDisposable, so holders can release it with Dispose or a
 * using block.
 */
using System;
using System.Collections.Generic;
using Valnenix.CLM.SharedTypes.ClientErrorCodes;
using Valnenix.CLM.SharedTypes.PowerControlsAgents;
using Valnenix.OEM.CLM.Core;

namespace Valnenix.CLM.CLS.Interfaces
{
    /// <summary>
    /// The licensing checks of the current license. A failing check either returns its refusal
    /// or throws a LicensingException whose ErrorCode is a ClientErrorCode.
    /// </summary>
    internal interface ISecurity : IDisposable
    {
        ILicenseReader LicenseReader { get; }

        bool IsFreeTrial();

        /// <summary>
        /// unlimited tells that no expiry date applies; daysRemaining is then 0 in the
        /// implementations shown, so check unlimited before reading the days.
        /// </summary>
        bool GetDaysRemaining(out double daysRemaining, out bool unlimited, out bool defaultLicense, out bool gracePeriodStarted);

        ClientErrorCodes.ClientErrorCode GetOnlineExpirationInfo(out double daysRemaining, out DateTime? startDate, out DateTime? expirationDate, out bool unlimited);

        bool CheckHaspMatchesLocalLicense(out int haspId);

        void CheckSeat();

        bool GetAgentNameByKey(PowerControlsAgent agentKey, out string agentName);

        bool CheckAgentKey(PowerControlsAgent agentKey, bool showMessage);

        bool CheckExchangeServerName(string serverName);

        bool CheckSharePointDatabase(string databaseName, Guid identifier);

        bool GetHaspKeyId(bool readFromHasp, out string id);

        string GetProductEdition();

        MailboxEnforcementType GetMailboxLimit(out int mailboxLimit, out bool enforced);

        TerabyteEnforcementType GetTerabyteLimit(out decimal terabyteLimit, out bool enforced);

        ClientErrorCodes.ClientErrorCode CheckOnlineActivation();

        /// <summary>
        /// mailboxIds is only read; the local implementation copies it into unlicensedMailboxIds.
        /// </summary>
        ClientErrorCodes.ClientErrorCode CheckOnlineMailboxLimit(List<Guid> mailboxIds, out bool isEnforcementActivated,
            out int maxMailboxesForLicense, out int currentUsedLicenses, out List<Guid> unlicensedMailboxIds);

        ClientErrorCodes.ClientErrorCode RegisterOnlineMailboxes(List<Guid> unlicensedMailboxIds, out int maxMailboxesForLicense, out int currentUsedLicenses);

        ClientErrorCodes.ClientErrorCode GetGracePeriodStartDateAsString(out string startDateString);

        ClientErrorCodes.ClientErrorCode GetGracePeriodTotalLength(out int gracePeriodTotalLength);

        ClientErrorCodes.ClientErrorCode GetGracePeriodRemainingDaysCount(out double gracePeriodRemainingDaysCount);

        ClientErrorCodes.ClientErrorCode GetGracePeriodStatus();

        ClientErrorCodes.ClientErrorCode GetGracePeriodFullInformation(out int gracePeriodLength, out double remainingGracePeriod, out string startDateString);

        ClientErrorCodes.ClientErrorCode CheckIfLicenseIsOnline(out bool enforced);

        /// <summary>
        /// The three SizeFormat values give the licensed total, the part in use and the extra space
        /// the database needs beyond the total.
        /// </summary>
        ClientErrorCodes.ClientErrorCode CheckSpDatabase(Guid databaseId, ulong databaseSize, out SizeFormat totalCapacity,
            out SizeFormat currentlyUsedCapacity, out SizeFormat additionalNeededCapacity);

        ClientErrorCodes.ClientErrorCode ProcessSpDatabase(Guid databaseId, ulong databaseSize);

        ClientErrorCodes.ClientErrorCode CheckTerabyteLimit(Guid databaseGuid, ulong databaseSize);

        ClientErrorCodes.ClientErrorCode ActivateLicense();
    }
}
