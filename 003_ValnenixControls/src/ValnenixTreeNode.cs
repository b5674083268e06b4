using System.Windows.Forms;

namespace Valnenix.Controls
{
    /// <summary>
    /// A node of the suite's tree views, handed in the tree events' arguments.
    /// </summary>
    public class ValnenixTreeNode : TreeNode
    {
    }
}
