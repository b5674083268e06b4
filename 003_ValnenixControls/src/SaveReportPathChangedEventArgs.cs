using System;

namespace Valnenix.Controls
{
    /// <summary>
    /// Class containing information about the save
    /// report area of a DataGrid
    /// </summary>
    public class SaveReportPathChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of the SaveReportPathChangedEventArgs class
        /// </summary>
        /// <param name="path">The new save report path</param>
        public SaveReportPathChangedEventArgs(String path) :
            base()
        {
            // Null is rejected, but an empty string is accepted as a path.
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            this.saveReportPath = path;
        }

        /// <summary>
        /// Gets the actual save report path
        /// that has been changed
        /// </summary>
        public String SaveReportPath
        {
            get
            {
                return this.saveReportPath;
            }
        }

        /// <summary>
        /// The changed save report path
        /// </summary>
        private String saveReportPath;
    }

}
