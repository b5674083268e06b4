using System;
using System.Windows.Forms;

namespace Valnenix.Controls
{
    /// <summary>
    /// Class containing information about a clicked item in a ContextMenuStrip
    /// related to a TreeView.
    /// </summary>
    public class TreeViewContextItemClickedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of the TreeViewContextItemClickedEventArgs class
        /// </summary>
        /// <param name="tn">The node the contextmenu was shown for</param>
        /// <param name="mi">The menu item clicked</param>
        public TreeViewContextItemClickedEventArgs(TreeNode tn, ToolStripItem mi)
        {
            // Neither argument is checked, so Node and MenuItem may be null. Both are fixed after
            // construction because there are no setters.
            this.treeNode = tn;
            this.menuItem = mi;
        }

        /// <summary>
        /// Gets the node concerned
        /// </summary>
        public TreeNode Node
        {
            get
            {
                return this.treeNode;
            }
        }

        /// <summary>
        /// Gets the menu item clicked
        /// </summary>
        public ToolStripItem MenuItem
        {
            get
            {
                return this.menuItem;
            }
        }

        /// <summary>
        /// The node the context menu was shown for
        /// </summary>
        private TreeNode treeNode;

        /// <summary>
        /// The menu item clicked
        /// </summary>
        private ToolStripItem menuItem;
    }
}
