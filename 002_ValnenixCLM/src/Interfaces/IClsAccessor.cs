using System;
using System.Windows.Forms;
using Valnenix.PCAS.ServerInterface;

namespace Valnenix.CLM.Interfaces
{
    /// <summary>
    /// Access to the Central License Service and its license modules.
    /// </summary>
    internal interface IClsAccessor : IDisposable
    {
        /// <summary>
        /// Owner of the dialogs shown while connecting
        /// </summary>
        IWin32Window ParentWindow { get; set; }

        /// <summary>
        /// Whether the accessor is connected and has its license modules
        /// </summary>
        bool IsReadyForChecks { get; }

        /// <summary>
        /// The application that uses the accessor
        /// </summary>
        ClientIdentifier ClientIdentifier { get; }

        /// <summary>
        /// The server connected to, as "address:port"
        /// </summary>
        string ServerAddress { get; }

        /// <summary>
        /// Whether a connection to the server is open
        /// </summary>
        bool IsConnectedToServer { get; }

        /// <summary>
        /// Whether the server enforces an Exchange quota
        /// </summary>
        bool IsExchangeQuotaLicensingEnabled { get; }

        /// <summary>
        /// Whether the server enforces a SharePoint quota
        /// </summary>
        bool IsSharePointQuotaLicensingEnabled { get; }

        /// <summary>
        /// Connects and opens the license service; retries until it works or the user gives up
        /// </summary>
        void ConnectAndGetReady();

        /// <summary>
        /// Drops the connection
        /// </summary>
        void Disconnect();

        void GetDaysRemaining(out double daysRemaining, out bool unlimited);

        bool DoesClientHaveSeat(out int seatsRemaining, out int totalSeats);

        QuotaErrorCode IsDatabaseQuotaLicensed(string databaseName, Guid identifier, out int vacantSlots);

        QuotaErrorCode AddDatabaseToQuotaLicense(string databaseName, Guid identifier);

        QuotaErrorCode IsServerQuotaLicensed(string serverName, out int vacantSlots);

        QuotaErrorCode AddServerToQuotaLicense(string serverName);
    }
}
