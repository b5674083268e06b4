using System;

namespace Valnenix.Controls
{
    /// <summary>
    /// Event arguments for a progress item added to an operation.
    /// </summary>
    public class ProgressAddedEventArgs : EventArgs
    {
        private ProgressInfo progressInfo;
        private bool final;

        public ProgressAddedEventArgs(ProgressInfo progressInfo, bool final)
        {
            this.progressInfo = progressInfo;
            this.final = final;
        }

        /// <summary>
        /// Gets the progress item added.
        /// </summary>
        public ProgressInfo ProgressInfo
        {
            get { return progressInfo; }
        }

        /// <summary>
        /// Gets a value telling whether this is the last progress item of the operation.
        /// </summary>
        public bool Final
        {
            get { return final; }
        }
    }
}
