using System.Windows.Forms;

namespace Valnenix.Controls
{
    /// <summary>
    /// Provides information about a dropped ValnenixTreeNode
    /// </summary>
    public class ItemDroppedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Creates a new instance of the ItemDroppedEventArgs class
        /// </summary>
        /// <param name="sourceData">Data for the source node that can be dragged</param>
        /// <param name="tnTarget">The node receiving the data</param>
        /// <param name="op">What operation is going to happen</param>
        public ItemDroppedEventArgs(object sourceData, ValnenixTreeNode tnTarget, DragDropEffects op)
            : base()
        {
            // Unlike ItemDraggingEventArgs, nothing is checked here, so handlers must allow null
            // SourceData or TargetNode. Operation is a DragDropEffects flags value and may be
            // None.
            this.sourceData = sourceData;
            this.targetNode = tnTarget;
            this.operation = op;
        }

        /// <summary>
        /// Gets the data for the source node that we are dragging
        /// </summary>
        public object SourceData
        {
            get
            {
                return this.sourceData;
            }
        }

        /// <summary>
        /// Gets the target ValnenixTreeNode that can have nodes dropped onto it
        /// </summary>
        public ValnenixTreeNode TargetNode
        {
            get
            {
                return this.targetNode;
            }
        }

        /// <summary>
        /// Gets the dragdropeffect for the actual dragging
        /// </summary>
        public DragDropEffects Operation
        {
            get
            {
                return this.operation;
            }
        }

        /// <summary>
        /// The data for the dragged source node
        /// </summary>
        private object sourceData;

        /// <summary>
        /// The node receiving the data
        /// </summary>
        private ValnenixTreeNode targetNode;

        /// <summary>
        /// The operation that is going to happen
        /// </summary>
        private DragDropEffects operation;
    }
}
