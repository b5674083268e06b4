using Valnenix.AdminServer.Common.Cam;

namespace Valnenix.CLM.CLS
{
    /// <summary>
    /// Asks the subscription module of the Central License Service for the remaining time.
    /// </summary>
    internal class RemoteSubscriptionChecker : RemoteModuleChecker
    {
        internal RemoteSubscriptionChecker(ClientAccessModule clientAccessModule, uint sessionNumber, int moduleIndex, out bool succeeded)
            : base(clientAccessModule, sessionNumber, moduleIndex, out succeeded)
        {
        }

        /// <summary>
        /// Days remaining of the subscription
        /// </summary>
        internal void GetDaysRemaining(out double daysRemaining, out bool unlimited)
        {
            object[] results = Query("DaysRemaining");
            daysRemaining = Result<double>(results, 0);
            unlimited = Result<bool>(results, 1);
        }
    }
}
