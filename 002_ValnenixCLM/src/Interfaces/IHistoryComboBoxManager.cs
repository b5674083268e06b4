using System;

namespace Valnenix.CLM.Interfaces
{
    /// <summary>
    /// Manages the stored history of a history combo box.
    /// </summary>
    internal interface IHistoryComboBoxManager
    {
        /// <summary>
        /// Deletes the stored history entries that match the filter
        /// </summary>
        /// <param name="filter">Returns true for the entries to delete</param>
        void DeleteValues(Predicate<string> filter);
    }
}
