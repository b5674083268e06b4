using System;
using Valnenix.AdminServer.Common.Cam;
using Valnenix.PCAS.ServerInterface;

namespace Valnenix.CLM.CLS
{
    /// <summary>
    /// Asks the SharePoint quota module of the Central License Service about databases.
    /// </summary>
    internal class RemoteSharePointQuotaChecker : RemoteModuleChecker
    {
        internal RemoteSharePointQuotaChecker(ClientAccessModule clientAccessModule, uint sessionNumber, int moduleIndex, out bool succeeded)
            : base(clientAccessModule, sessionNumber, moduleIndex, out succeeded)
        {
        }

        /// <summary>
        /// Whether the database is licensed, and how many slots are free
        /// </summary>
        internal QuotaErrorCode IsDatabaseLicensed(string databaseName, Guid identifier, out int vacantSlots)
        {
            object[] results = Query("Database", databaseName, identifier);
            vacantSlots = Result<int>(results, 1);
            return Result<QuotaErrorCode>(results, 0);
        }

        /// <summary>
        /// Takes a slot of the license for the database
        /// </summary>
        internal QuotaErrorCode AddDatabaseToLicense(string databaseName, Guid identifier)
        {
            return Result<QuotaErrorCode>(Add("Database", databaseName, identifier), 0);
        }
    }
}
