using System;

namespace Valnenix.Controls
{
    /// <summary>
    /// Event arguments for a progress item added to an operation.
    /// </summary>
    public class ProgressAddedEventArgs : EventArgs
    {
        private ProgressInfo progressInfo;

        public ProgressAddedEventArgs(ProgressInfo progressInfo, bool final)
        {
            this.progressInfo = progressInfo;
        }

        /// <summary>
        /// Gets the progress item added.
        /// </summary>
        public ProgressInfo ProgressInfo
        {
            get { return progressInfo; }
        }
    }
}
