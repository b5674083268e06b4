namespace Valnenix.Controls
{
    /// <summary>
    /// Interface for objects that do their work inside an asynchronous operation, and report
    /// progress and see cancelation through it.
    /// </summary>
    public interface ISupportAsyncOperationInfo
    {
        /// <summary>
        /// Sets the operation that the work runs under; null when there is none.
        /// </summary>
        AsyncOperationInfo AsyncOperationInfo { set; }
    }
}
