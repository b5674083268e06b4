using System.Collections.Specialized;

namespace Valnenix.Controls
{
    /// <summary>
    /// Interface for objects that support persisting strings for drop down lists.
    /// </summary>
    public interface IHistoryComboBoxProvider
    {
        /// <summary>
        /// Gets the internal <see cref="StringCollection"/> implementation.
        /// </summary>
        StringCollection Strings {get;}

        /// <summary>
        /// Saves the strings.
        /// </summary>
        void Save();
    }
}
