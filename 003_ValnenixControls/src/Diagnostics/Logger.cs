using System;
using System.Diagnostics;

namespace Valnenix.Diagnostics
{
    /// <summary>
    /// Writes the suite's trace messages through <see cref="Trace"/>, so that the listeners set up
    /// by the application decide where they go.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Traces the entry into a method with the arguments it was given.
        /// </summary>
        public static void MethodStart(string methodName, params object[] args)
        {
            Write("Enter " + methodName + "(" + string.Join(", ", args) + ")", TraceLevel.Verbose);
        }

        /// <summary>
        /// Traces the exit from a method.
        /// </summary>
        public static void MethodEnd(string methodName)
        {
            Write("Leave " + methodName, TraceLevel.Verbose);
        }

        /// <summary>
        /// Traces the exit from a method with the value it returns.
        /// </summary>
        public static void MethodEnd(string methodName, object result)
        {
            Write("Leave " + methodName + " = " + result, TraceLevel.Verbose);
        }

        /// <summary>
        /// Writes an informational message.
        /// </summary>
        public static void Write(string message)
        {
            Write(message, TraceLevel.Info);
        }

        /// <summary>
        /// Writes a message at the given level.
        /// </summary>
        public static void Write(string message, TraceLevel level)
        {
            Trace.WriteLine(DateTime.Now.ToString("s") + " " + level + ": " + message);
        }

        /// <summary>
        /// Reports a failure: it is written as an error, and with <paramref name="assert"/> also
        /// raised through <see cref="Trace.Fail(string)"/>.
        /// </summary>
        public static void Fail(string message, bool assert)
        {
            Write(message, TraceLevel.Error);
            if (assert)
            {
                Trace.Fail(message);
            }
        }
    }
}
