using System;
using System.Windows.Forms;

namespace Valnenix.Controls
{
    /// <summary>
    /// Passes parameters about an item that is being dragged
    /// over a proposed destination node
    /// </summary>
    public class ItemDraggingEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of the ItemDraggingEventArgs class
        /// </summary>
        /// <param name="sourceData">Data for the source node that can be dragged</param>
        /// <param name="targetTreeNode">ValnenixTreeNode representing the target</param>
        public ItemDraggingEventArgs(object sourceData, ValnenixTreeNode targetTreeNode)
        {
            // Both arguments are required. sourceData is checked first, so it is the one reported
            // when both are null.
            if (sourceData == null)
            {
                throw new ArgumentNullException("sourceData");
            }

            if (targetTreeNode == null)
            {
                throw new ArgumentNullException("targetTreeNode");
            }

            // There are no setters, so SourceData and DestinationNode are never null for the life
            // of the object.
            this.sourceData = sourceData;
            this.destinationNode = targetTreeNode;
        }

        /// <summary>
        /// The data for the source node that is dragged
        /// </summary>
        public object SourceData
        {
            get
            {
                return this.sourceData;
            }
        }

        /// <summary>
        /// Gets the node the dragging is proposed to
        /// </summary>
        public ValnenixTreeNode DestinationNode
        {
            get
            {
                return this.destinationNode;
            }
        }

        /// <summary>
        /// The data for the dragged source node
        /// </summary>
        private object sourceData;

        /// <summary>
        /// The node the dragging is proposed to
        /// </summary>
        private ValnenixTreeNode destinationNode;
    }
}
