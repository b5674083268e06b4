using Valnenix.AdminServer.Common.Cam;

namespace Valnenix.CLM.CLS
{
    /// <summary>
    /// Asks the seat module of the Central License Service for this client's seat.
    /// </summary>
    internal class RemoteSeatChecker : RemoteModuleChecker
    {
        internal RemoteSeatChecker(ClientAccessModule clientAccessModule, uint sessionNumber, int moduleIndex, out bool succeeded)
            : base(clientAccessModule, sessionNumber, moduleIndex, out succeeded)
        {
        }

        /// <summary>
        /// Whether the client holds a seat
        /// </summary>
        internal bool DoesClientHaveSeat(out int seatsRemaining, out int totalSeats)
        {
            object[] results = Query("Seat");
            seatsRemaining = Result<int>(results, 1);
            totalSeats = Result<int>(results, 2);
            return Result<bool>(results, 0);
        }
    }
}
