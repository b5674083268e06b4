using System;
using System.Collections.Generic;

namespace Valnenix.Controls
{
    /// <summary>
    /// The ordered set of columns of an <see cref="IListProvider"/>. The list order is the display
    /// order: each column's DisplayIndex is its position in the list.
    /// </summary>
    public class ListProviderColumns : List<IListColumn>
    {
        /// <summary>
        /// Moves the named column to the given display index and renumbers the columns. An index
        /// past the end moves the column to the end. An unknown name changes nothing.
        /// </summary>
        /// <param name="name">The column name.</param>
        /// <param name="displayIndex">The new display index.</param>
        public void ColumnOrderChanged(string name, int displayIndex)
        {
            int index = IndexOf(name);
            if (index < 0)
            {
                return;
            }
            IListColumn column = this[index];
            RemoveAt(index);
            Insert(Math.Min(displayIndex, Count), column);
            for (int i = 0; i < Count; i++)
            {
                this[i].DisplayIndex = i;
            }
        }

        /// <summary>
        /// Keeps the new width of the named column. An unknown name changes nothing.
        /// </summary>
        /// <param name="name">The column name.</param>
        /// <param name="width">The new width.</param>
        public void ColumnWidthChanged(string name, int width)
        {
            int index = IndexOf(name);
            if (index >= 0)
            {
                this[index].Width = width;
            }
        }

        /// <summary>
        /// Gets the position of the column with the given name, or -1 if there is none.
        /// </summary>
        /// <param name="name">The column name.</param>
        public int IndexOf(string name)
        {
            return FindIndex(delegate(IListColumn column) { return column.Name == name; });
        }

        /// <summary>
        /// Makes a copy holding clones of the columns, so that changes to the copy leave this
        /// set unchanged.
        /// </summary>
        public ListProviderColumns Copy()
        {
            ListProviderColumns copy = new ListProviderColumns();
            foreach (IListColumn column in this)
            {
                copy.Add((IListColumn)column.Clone());
            }
            return copy;
        }
    }
}
