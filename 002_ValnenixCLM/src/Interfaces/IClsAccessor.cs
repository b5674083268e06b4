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

        /// <summary>
        /// Days left on the server's license, or unlimited
        /// </summary>
        void GetDaysRemaining(out double daysRemaining, out bool unlimited);

        /// <summary>
        /// Whether this client holds a seat, with the seats left and in total
        /// </summary>
        bool DoesClientHaveSeat(out int seatsRemaining, out int totalSeats);

        /// <summary>
        /// Whether the SharePoint database is in the quota, with the vacant slots
        /// </summary>
        QuotaErrorCode IsDatabaseQuotaLicensed(string databaseName, Guid identifier, out int vacantSlots);

        /// <summary>
        /// Adds the SharePoint database to the quota
        /// </summary>
        QuotaErrorCode AddDatabaseToQuotaLicense(string databaseName, Guid identifier);

        /// <summary>
        /// Whether the Exchange server is in the quota, with the vacant slots
        /// </summary>
        QuotaErrorCode IsServerQuotaLicensed(string serverName, out int vacantSlots);

        /// <summary>
        /// Adds the Exchange server to the quota
        /// </summary>
        QuotaErrorCode AddServerToQuotaLicense(string serverName);
    }
}
