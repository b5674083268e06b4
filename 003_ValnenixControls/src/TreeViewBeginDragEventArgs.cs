using System;

namespace Valnenix.Controls
{
    /// <summary>
    /// This class is used for events that relate to
    /// the BeginDragged event of the TreeView. It is used
    /// to pass back the arguments for the event.
    /// </summary>
    public class TreeViewBeginDragEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of the TreeViewBeginDragEventArgs class
        /// </summary>
        /// <param name="node">The node where the drag operation begins</param>
        public TreeViewBeginDragEventArgs(ValnenixTreeNode node)
        {
            // This throws without a parameter name. Since there is no setter, SourceNode is never
            // null once constructed.
            if (node == null)
            {
                throw new ArgumentNullException();
            }

            this.sourceNode = node;
        }

        /// <summary>
        /// The node where the drag operation came from
        /// </summary>
        public ValnenixTreeNode SourceNode
        {
            get
            {
                return this.sourceNode;
            }
        }

        /// <summary>
        /// The node where the drag operation begins
        /// </summary>
        private ValnenixTreeNode sourceNode;
    }
}
