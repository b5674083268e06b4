using System;
using System.Windows.Forms;

namespace Valnenix.Controls
{
    /// <summary>
    /// Class providing information about a needed context menu
    /// </summary>
    public class DataGridContextMenuNeededEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of the DataGridContextMenuNeededEventArgs class
        /// </summary>
        public DataGridContextMenuNeededEventArgs() :
            base()
        {
        }

        /// <summary>
        /// Getter/setter for the strip
        /// </summary>
        public ContextMenuStrip MenuStrip
        {
            get
            {
                // This starts as null. If it is still null after the event, no handler supplied a
                // menu.
                return menuStrip;
            }
            set
            {
                menuStrip = value;
            }
        }
        /// <summary>
        /// This is protected so derived argument classes can assign the strip directly.
        /// </summary>
        protected ContextMenuStrip menuStrip;
    }
}
