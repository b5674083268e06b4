using System;
using System.Threading;
using Valnenix.BrandSpecificServices.Services;
using Valnenix.CLM.Interfaces;
using Valnenix.CLM.LicensorService;
using Valnenix.CLM.Properties;
using Valnenix.Diagnostics;

namespace Valnenix.CLM
{
    /// <summary>
    /// Tells the licensing web service at regular intervals that an online license is in use,
    /// and records an outage while the service does not answer.
    /// </summary>
    internal class HeartBeat : IDisposable
    {
        private readonly string _licenseId;
        private readonly IOutageLogger _outageLogger;
        private readonly IServiceFacade _serviceFacade;
        private readonly Timer _timer;

        /// <summary>
        /// Constructor: the first beat is sent at once
        /// </summary>
        internal HeartBeat(string licenseId, IOutageLogger outageLogger, IServiceFacade serviceFacade)
        {
            Logger.MethodStart("HeartBeat::HeartBeat", licenseId);
            _licenseId = licenseId;
            _outageLogger = outageLogger;
            _serviceFacade = serviceFacade;
            _timer = new Timer(state => Beat(), null, TimeSpan.Zero, TimeSpan.FromMinutes(Settings.Default.HeartBeatIntervalMinutes));
            Logger.MethodEnd("HeartBeat::HeartBeat");
        }

        /// <summary>
        /// Sends one heartbeat
        /// </summary>
        private void Beat()
        {
            Logger.MethodStart("HeartBeat::Beat", _licenseId);
            bool answered;
            try
            {
                answered = _serviceFacade.GetLicenseInformation(_licenseId, LicenseInformationFlags.Status).IsSuccessful;
            }
            catch (Exception x)
            {
                Logger.Write("Heartbeat failed: " + x.Message);
                answered = false;
            }

            if (answered)
            {
                _outageLogger.LogRecovery();
            }
            else
            {
                _outageLogger.LogOutage(DateTime.UtcNow);
            }

            Logger.MethodEnd("HeartBeat::Beat", answered);
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
