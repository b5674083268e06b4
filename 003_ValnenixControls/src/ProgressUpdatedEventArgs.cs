/*
 * Carries the data for one progress update. The constructor stores the item id, status text,
 * percentage and optional detail, and read-only properties return them unchanged, so a listener
 * sees the values exactly as they were reported.
 */
using System;

namespace Valnenix.Controls
{
	/// <summary>
	/// Event arguments for a progress update.
	/// </summary>
	public class ProgressUpdatedEventArgs : System.EventArgs
	{
        private int id;
        private int percentageComplete;
        private string status;
        private ProgressInfoDetail detail;

        /// <summary>
        /// Values are stored as given, with no range or null check, so status and detail may be
        /// null.
        /// </summary>
        public ProgressUpdatedEventArgs (int id, string status, int percentageComplete, 
            ProgressInfoDetail detail)
        {
            this.id = id;
            this.status = status;
            this.percentageComplete = percentageComplete;
            this.detail = detail;
        }

        public int Id
        {
            get 
            {
                return this.id;
            }
        }

        public string Status
        {
            get
            {
                return this.status;
            }
        }

        public int PercentageComplete
        {
            get
            {
                return this.percentageComplete;
            }
        }

        public ProgressInfoDetail Detail
        {
            get
            {
                return detail;
            }
        }
    }
}
