using System;

namespace Valnenix.CLM.Interfaces
{
    /// <summary>
    /// Records when the licensing web service became unreachable.
    /// </summary>
    internal interface IOutageLogger
    {
        /// <summary>
        /// Records an unanswered heartbeat; the first one of an outage marks its start
        /// </summary>
        void LogOutage(DateTime time);

        /// <summary>
        /// Clears the outage after an answered heartbeat
        /// </summary>
        void LogRecovery();
    }
}
