using System;
using System.Windows.Forms;
using Valnenix.BrandSpecificServices.Services;
using Valnenix.CLM.CLS.Exceptions;
using Valnenix.CLM.Interfaces;
using Valnenix.CLM.SharedTypes.ClientErrorCodes;
using Valnenix.CLM.Tokeniser;
using Valnenix.Controls.Licensing;
using Valnenix.OEM.CLM.Core;
using Valnenix.OEM.CLM.OEM;
using Valnenix.PCAS.ServerInterface;

namespace Valnenix.CLM.CLS
{
    /// <summary>
    /// The security object of a license kept by the Central License Service: seats, the
    /// subscription and the quotas are asked at the server through the accessor, which is
    /// connected on first use; the rest is read from the license as locally.
    /// </summary>
    internal class RemoteSecurity : LocalSecurity
    {
        private readonly IClsAccessor _clsAccessor;
        private readonly bool _connectOnDemand;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parentWindow">Owner of the connection dialogs</param>
        /// <param name="licenseDataProvider">The license</param>
        /// <param name="clsAccessor">The accessor of the Central License Service</param>
        /// <param name="connectOnDemand">Whether the accessor connects when a check needs it</param>
        /// <param name="agentNameProvider">Resolves agent names</param>
        /// <param name="oemLicenseChecker">The OEM checker</param>
        /// <param name="serverLocation">The location of the licensing web service</param>
        internal RemoteSecurity(IWin32Window parentWindow, ILicenseDataProvider licenseDataProvider, IClsAccessor clsAccessor, bool connectOnDemand,
            IAgentNameProvider agentNameProvider, IOEMLicenseChecker oemLicenseChecker, ServerLocation serverLocation)
            : base(licenseDataProvider, oemLicenseChecker, clsAccessor.ClientIdentifier.ApplicationId,
                Expander.ExpandTokenisedString(TokenisedStrings.STR_REGISTRY_OPTION_VALUE), new ServiceFacade(serverLocation), false)
        {
            _clsAccessor = clsAccessor;
            _connectOnDemand = connectOnDemand;
        }

        private IClsAccessor ReadyAccessor()
        {
            if (!_clsAccessor.IsReadyForChecks)
            {
                if (!_connectOnDemand)
                {
                    throw new LicensingException((int)ClientErrorCodes.ClientErrorCode.LicenseNotValid, "Not connected to the Central License Service.");
                }

                try
                {
                    _clsAccessor.ConnectAndGetReady();
                }
                catch (LicensingException x)
                {
                    // Server codes are not client codes: the caller gets LicenseNotValid.
                    throw new LicensingException((int)ClientErrorCodes.ClientErrorCode.LicenseNotValid, x.Message);
                }
            }

            return _clsAccessor;
        }

        public override bool GetDaysRemaining(out double daysRemaining, out bool unlimited, out bool defaultLicense, out bool gracePeriodStarted)
        {
            ReadyAccessor().GetDaysRemaining(out daysRemaining, out unlimited);
            defaultLicense = false;
            gracePeriodStarted = false;
            return unlimited || daysRemaining > 0;
        }

        public override void CheckSeat()
        {
            int seatsRemaining;
            int totalSeats;
            if (!ReadyAccessor().DoesClientHaveSeat(out seatsRemaining, out totalSeats))
            {
                throw new LicensingException((int)ClientErrorCodes.ClientErrorCode.LicenseNotValid,
                    "No seat is free: " + totalSeats + " seats are in use.");
            }
        }

        public override bool CheckExchangeServerName(string serverName)
        {
            IClsAccessor accessor = ReadyAccessor();
            if (!accessor.IsExchangeQuotaLicensingEnabled)
            {
                return base.CheckExchangeServerName(serverName);
            }

            int vacantSlots;
            QuotaErrorCode result = accessor.IsServerQuotaLicensed(serverName, out vacantSlots);
            if (result != QuotaErrorCode.ok && vacantSlots > 0)
            {
                result = accessor.AddServerToQuotaLicense(serverName);
            }

            return result == QuotaErrorCode.ok;
        }

        public override bool CheckSharePointDatabase(string databaseName, Guid identifier)
        {
            IClsAccessor accessor = ReadyAccessor();
            if (!accessor.IsSharePointQuotaLicensingEnabled)
            {
                return base.CheckSharePointDatabase(databaseName, identifier);
            }

            int vacantSlots;
            QuotaErrorCode result = accessor.IsDatabaseQuotaLicensed(databaseName, identifier, out vacantSlots);
            if (result != QuotaErrorCode.ok && vacantSlots > 0)
            {
                result = accessor.AddDatabaseToQuotaLicense(databaseName, identifier);
            }

            return result == QuotaErrorCode.ok;
        }
    }
}
