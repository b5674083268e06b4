namespace Valnenix.Controls
{
    /// <summary>
    /// The state of one progress item of an asynchronous operation.
    /// </summary>
    public class ProgressInfo
    {
        private int id;
        private string status;
        private int statusLineCount;
        private int percentageComplete;
        private ProgressStageType progressStageType;
        private ProgressInfoDetail detail;

        public ProgressInfo(int id, string status, int statusLineCount, int percentageComplete, ProgressStageType progressStageType)
        {
            this.id = id;
            this.status = status;
            this.statusLineCount = statusLineCount;
            this.percentageComplete = percentageComplete;
            this.progressStageType = progressStageType;
        }

        /// <summary>
        /// Gets the id of the progress item.
        /// </summary>
        public int Id
        {
            get { return id; }
        }

        /// <summary>
        /// Gets or sets the status text.
        /// </summary>
        public string Status
        {
            get { return status; }
            set { status = value; }
        }

        /// <summary>
        /// Gets the number of lines the status text is shown on.
        /// </summary>
        public int StatusLineCount
        {
            get { return statusLineCount; }
        }

        /// <summary>
        /// Gets or sets the percentage complete.
        /// </summary>
        public int PercentageComplete
        {
            get { return percentageComplete; }
            set { percentageComplete = value; }
        }

        /// <summary>
        /// Gets how the progress is shown.
        /// </summary>
        public ProgressStageType ProgressStageType
        {
            get { return progressStageType; }
        }

        /// <summary>
        /// Gets or sets the detail of the last report.
        /// </summary>
        public ProgressInfoDetail Detail
        {
            get { return detail; }
            set { detail = value; }
        }
    }
}
