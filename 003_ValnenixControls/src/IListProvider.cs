using System.Windows.Forms;

namespace Valnenix.Controls
{
    /// <summary>
    /// Interface for providing access to a set of lists. 
    /// </summary>
    public interface IListProvider : ISupportAsyncOperationInfo
    {
        ///<summary>
        /// Initializes the list.  This is called after the provider has been set to start
        /// listing the contents.
        ///</summary>
        void Init();

        /// <summary>
        /// Clears the data when the provider is to stop listing.
        /// </summary>
        void Clear();

        /// <summary>
        /// Gets the count of items in the list.
        /// </summary>
        int GetCount();

        /// <summary>
        /// Sorts the data based on the column and sort order.
        /// </summary>
        /// <param name="columnName">The column to sort by.</param>
        /// <param name="sortOrder">The sort order</param>
        void Sort(string columnName, SortOrder sortOrder);

        /// <summary>
        /// Gets the sorted column name;
        /// </summary>
        string SortedColumnName {get;}

        /// <summary>
        /// Gets the sort order.
        /// </summary>
        SortOrder SortedOrder {get;}


        /// <summary>
        /// Sets the current set of columns.
        /// </summary>
        /// <param name="columns">The columns to set.</param>
        void SetCurrentColumns(ListProviderColumns columns);

        /// <summary>
        /// Gets the current set of columns.
        /// </summary>
        /// <returns>The current set of columns.</returns>
        ListProviderColumns GetCurrentColumns();

        /// <summary>
        /// Gets the default set of columns.
        /// </summary>
        /// <returns>The default set of columns.</returns>
        ListProviderColumns GetDefaultColumns();

        /// <summary>
        /// Gets the value for a given row and column.
        /// </summary>
        /// <param name="rowIndex">The zero based index.</param>
        /// <param name="columnName">The column name.</param>
        /// <returns>The value in the cell.</returns>
        object GetValue(int rowIndex, string columnName);

        /// <summary>
        /// Gets the item for a given row.  Items should be objects which can be added to
        /// listview item collections.
        /// </summary>
        /// <param name="rowIndex">The index of the row.</param>
        /// <returns>The item represented by id.</returns>
        object GetItem(int rowIndex);

        /// <summary>
        /// Indicates whether the data in the provider is limited.  This is included for UI
        /// purposes so that a notification can be displayed to the user to indicate that the data
        /// contains only a portion of the possible data.  The portion is generally represented as
        /// the first N of the set.
        /// </summary>
        bool IsDataLimited { get; }
    }
}
