using System;
using System.Globalization;
using Microsoft.Win32;
using Valnenix.CLM.Interfaces;
using Valnenix.Diagnostics;

namespace Valnenix.CLM
{
    /// <summary>
    /// Keeps the start of an outage of the licensing web service in a registry value, as a
    /// round-trip UTC date.
    /// </summary>
    internal class OutageLogger : IOutageLogger
    {
        private readonly RegistryService _registryService;
        private readonly string _valueName;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="registryRootPath">The registry key of the licensing data</param>
        /// <param name="valueName">The value that holds the outage start</param>
        internal OutageLogger(string registryRootPath, string valueName)
        {
            _registryService = new RegistryService(registryRootPath, Registry.CurrentUser);
            _valueName = valueName;
        }

        /// <summary>
        /// Start of the current outage, or null when there is none
        /// </summary>
        internal DateTime? OutageStart
        {
            get
            {
                DateTime start;
                if (_registryService.GetValueNames().Contains(_valueName) &&
                    DateTime.TryParse(_registryService.ReadData<string>(_valueName), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out start))
                {
                    return start;
                }

                return null;
            }
        }

        public void LogOutage(DateTime time)
        {
            if (!OutageStart.HasValue)
            {
                Logger.Write("Licensing service outage started at " + time.ToString("o", CultureInfo.InvariantCulture));
                _registryService.SaveData(_valueName, time.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture));
            }
        }

        public void LogRecovery()
        {
            _registryService.DeleteData(_valueName);
        }
    }
}
