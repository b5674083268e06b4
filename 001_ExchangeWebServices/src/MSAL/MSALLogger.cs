/*
 * Routes MSAL log entries to System.Diagnostics.Trace, filtered by a level chosen at construction,
 * Error by default.
 */
using Microsoft.IdentityModel.Abstractions;

namespace MSAL
{
    public partial class MSALLogger : IIdentityLogger
    {
        private EventLogLevel m_minLogLevel;

        public MSALLogger(EventLogLevel eventLogLevel)
        {
            m_minLogLevel = eventLogLevel;
        }

        public MSALLogger()
        {
            m_minLogLevel = EventLogLevel.Error;
        }

        public virtual bool IsEnabled(EventLogLevel eventLogLevel)
        {
            // Lower EventLogLevel values are more severe, so the default Error (2) lets LogAlways,
            // Critical (1) and Error through and drops Warning (3) and beyond.
            return m_minLogLevel >= eventLogLevel;
        }

        public virtual void Log(LogEntry entry)
        {
            // Entries below the minimum level are dropped; the rest go to the trace listeners.
            if (entry != null && IsEnabled(entry.EventLogLevel))
            {
                System.Diagnostics.Trace.WriteLine("MSAL " + entry.EventLogLevel + ": " + entry.Message);
            }
        }
    }
}
