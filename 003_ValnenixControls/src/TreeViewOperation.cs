namespace Valnenix.Controls
{
    /// <summary>
    /// The tree view operation during which an exception occurred.
    /// </summary>
    public enum TreeViewOperation
    {
    }
}
