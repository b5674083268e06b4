using System;
using System.Windows.Forms;

namespace Valnenix.Controls
{
    /// <summary>
    /// Interface for classes which provide access to a set of columns
    /// such as a set of available columns, the current set of columns
    /// displayed in a listview control, or the default set of columns when
    /// first opening such a control. 
    /// </summary>
    /// <remarks>
    /// See <see cref="ListProviderColumns"/> for more information.
    /// </remarks>
    public interface IListColumn: ICloneable, IEquatable<IListColumn>
    {
        /// <summary>
        /// The friendly display name.
        /// </summary>
        string DisplayName {get;}
        
        /// <summary>
        /// A more unique name.  Using current information you can't really
        /// tell the difference between RevisionFile and MergedFile.
        /// </summary>
        string Name {get;}
                        
        /// <summary>
        /// The value type of the column. This is used to provide 
        /// sorting support and also provides a little bit of type information
        /// for setting column widths and determining internally how to process
        /// the column.
        /// </summary>
        Type ValueType {get;}

        /// <summary>
        /// The column type.
        /// </summary>
        ListColumnType ColumnType {get;}

        /// <summary>
        /// The image index if the column type is image.
        /// </summary>
        int ImageIndex {get;}

        /// <summary>
        /// Indicates if the column should be visible.  
        /// </summary>
        bool Visible {get;set;}

        /// <summary>
        /// Indicates the current width.  Nullable.
        /// </summary>
        int? Width { get; set; }

        /// <summary>
        /// Indicates the display index of the column.
        /// </summary>
        int DisplayIndex { get; set; }
    }
}
