namespace Valnenix.Controls
{
    /// <summary>
    /// Interface for classes that support getting formatted values for listview cells.
    /// </summary>
    public interface ICellFormatProvider
    {
        /// <summary>
        /// Gets a formatted string value from the inpurt data.
        /// </summary>
        /// <param name="data">The data to format.</param>
        /// <returns>The formatted string value</returns>
        string GetFormattedValue(object data);
    }
}
