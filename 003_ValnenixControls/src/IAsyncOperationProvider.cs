namespace Valnenix.Controls
{
    /// <summary>
    /// Interface definition for a class which provides for async operations.
    /// </summary>
    public interface IAsyncOperationProvider : IAsyncOperation, ICancelable
    {
        /// <summary>
        /// Adds a progress item.
        /// </summary>
        /// <param name="defaultStatus">The default status text.</param>
        /// <param name="maxStatusLines">The maximum status lines.</param>
        /// <param name="initialPercentageComplete">The initial percentage complete.</param>
        /// <param name="final"> An indication that this is the last progress item to be displayed. </param>
        /// <param name="progressStageType">The stage.</param>
        /// <returns>The progress item id.</returns>
        int AddProgress(string defaultStatus, int maxStatusLines, int initialPercentageComplete,
            bool final, ProgressStageType progressStageType);

        /// <summary>
        /// Report the progress.
        /// </summary>
        /// <param name="id">The progress item id.</param>
        /// <param name="status">The progress status.</param>
        /// <param name="percentageComplete">The progress percentage complete.</param>
        /// <param name="detail">The progress detail.</param>
        /// <param name="progressMethod">The method of reporting the progress.</param>
        void ReportProgress(int id, string status, int percentageComplete, ProgressInfoDetail detail,
            ReportProgressMethod progressMethod);


        ///<summary>
        /// Final method called when progress is completed.
        ///</summary>
        void ProgressComplete();
    }
}
