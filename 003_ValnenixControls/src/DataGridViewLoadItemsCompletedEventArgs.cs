using System;
using System.ComponentModel;

namespace Valnenix.Controls
{
    /// <summary>
    /// Class containing information about an event
    /// when the load items method is completed
    /// </summary>
    public class DataGridViewLoadItemsCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// The count is stored apart from Error and Cancelled. NumberOfItems can be read even when
        /// the load failed or was cancelled, because it never calls RaiseExceptionIfNecessary.
        /// </summary>
        private int numberOfItems;

        /// <summary>
        /// Creates a new instance of the DataGridViewLoadItemsCompletedEventArgs class.
        /// </summary>
        /// <param name="numberOfItems">We need to know the number of items</param>
        /// <param name="e">Exception or null if nothing happened</param>
        /// <param name="cancelled">True if task is cancelled</param>
        /// <param name="userState">The states for the event</param>
        public DataGridViewLoadItemsCompletedEventArgs(int numberOfItems, Exception e, bool cancelled, object userState)
            : base(e, cancelled, userState)
        {
            this.numberOfItems = numberOfItems;
        }

        /// <summary>
        /// Gets the number of items used
        /// </summary>
        public int NumberOfItems
        {
            get
            {
                return numberOfItems;
            }
        }
    }
}
