using Valnenix.AdminServer.Common.Cam;
using Valnenix.PCAS.ServerInterface;

namespace Valnenix.CLM.CLS
{
    /// <summary>
    /// Asks the Exchange quota module of the Central License Service about servers.
    /// </summary>
    internal class RemoteExchangeQuotaChecker : RemoteModuleChecker
    {
        internal RemoteExchangeQuotaChecker(ClientAccessModule clientAccessModule, uint sessionNumber, int moduleIndex, out bool succeeded)
            : base(clientAccessModule, sessionNumber, moduleIndex, out succeeded)
        {
        }

        /// <summary>
        /// Whether the server is licensed, and how many slots are free
        /// </summary>
        internal QuotaErrorCode IsServerLicensed(string serverName, out int vacantSlots)
        {
            object[] results = Query("Server", serverName);
            vacantSlots = Result<int>(results, 1);
            return Result<QuotaErrorCode>(results, 0);
        }

        /// <summary>
        /// Takes a slot of the license for the server
        /// </summary>
        internal QuotaErrorCode AddServerToLicense(string serverName)
        {
            return Result<QuotaErrorCode>(Add("Server", serverName), 0);
        }
    }
}
