namespace Valnenix.Controls
{
    /// <summary>
    /// The kind of a list column.
    /// </summary>
    public enum ListColumnType
    {
        /// <summary>
        /// A column showing the formatted value as text.
        /// </summary>
        Text,

        /// <summary>
        /// A column showing an image picked from the grid's image list by the value.
        /// </summary>
        Image
    }
}
