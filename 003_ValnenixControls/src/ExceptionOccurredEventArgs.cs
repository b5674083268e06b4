using System;
using System.Windows.Forms;

namespace Valnenix.Controls
{
    /// <summary>
    /// Arguments for when dragging/dropping exception occurred
    /// </summary>
    public class ExceptionOccurredEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of the ExceptionOccurredEventArgs class
        /// </summary>
        /// <param name="ex">Exception that was thrown</param>
        /// <param name="node">The node that initiated this operation</param>
        /// <param name="op">What was the last operation</param>
        public ExceptionOccurredEventArgs(Exception ex, ValnenixTreeNode node, TreeViewOperation op)
        {
            // Only the exception is required. The node may be null, so handlers must check Node
            // before use.
            if (ex == null)
            {
                throw new ArgumentNullException("Exception ex");
            }

            this.ex = ex;
            this.node = node;
            // All three values are read-only after construction; the operation is passed through
            // unchanged.
            this.operation = op;
        }

        /// <summary>
        /// Gets the exception
        /// </summary>
        public Exception Ex
        {
            get
            {
                return this.ex;
            }
        }

        /// <summary>
        /// Gets the node that initiated this operation
        /// </summary>
        public ValnenixTreeNode Node
        {
            get
            {
                return this.node;
            }
        }

        /// <summary>
        /// Gets the type of operation
        /// </summary>
        public TreeViewOperation Operation
        {
            get
            {
                return this.operation;
            }
        }

        /// <summary>
        /// The exception that was thrown
        /// </summary>
        private Exception ex;

        /// <summary>
        /// The node that initiated the operation
        /// </summary>
        private ValnenixTreeNode node;

        /// <summary>
        /// The last operation
        /// </summary>
        private TreeViewOperation operation;
    }
}
