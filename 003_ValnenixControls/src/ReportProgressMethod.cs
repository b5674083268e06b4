namespace Valnenix.Controls
{
    /// <summary>
    /// How a progress report reaches the operation's thread.
    /// </summary>
    public enum ReportProgressMethod
    {
        /// <summary>
        /// Queued; the reporting thread goes on at once.
        /// </summary>
        Post,

        /// <summary>
        /// Run at once; the reporting thread waits until it has been handled.
        /// </summary>
        Send
    }
}
