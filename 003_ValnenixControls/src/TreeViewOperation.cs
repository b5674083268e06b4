namespace Valnenix.Controls
{
    /// <summary>
    /// The drag and drop operation a tree view was doing.
    /// </summary>
    public enum TreeViewOperation
    {
        /// <summary>
        /// A node started being dragged.
        /// </summary>
        BeginDrag,

        /// <summary>
        /// An item was dragged over a node.
        /// </summary>
        Dragging,

        /// <summary>
        /// An item was dropped on a node.
        /// </summary>
        Drop
    }
}
