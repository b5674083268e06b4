using System;
using System.Windows.Forms;

namespace Valnenix.Controls
{
    /// <summary>
    /// Class providing information about a needed context menu
    /// </summary>
    public class TreeViewContextMenuNeededEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of the TreeViewContextMenuNeededEventArgs class
        /// </summary>
        /// <param name="tn">The node the context menu is wanted for</param>
        public TreeViewContextMenuNeededEventArgs(TreeNode tn)
            : base()
        {
            // A context menu always needs a node, so null is rejected here.
            if (tn == null)
            {
                throw new ArgumentNullException("TreeNode tn");
            }

            this.treeNode = tn;
        }

        /// <summary>
        /// Gets/sets the treenode
        /// </summary>
        public TreeNode Node
        {
            get
            {
                return this.treeNode;
            }
            set
            {
                // Unlike the constructor, the setter accepts null, so handlers may see a null Node
                // after it is set.
                this.treeNode = value;
            }
        }

        /// <summary>
        /// The node the menu is wanted for
        /// </summary>
        private TreeNode treeNode;
    }
}
