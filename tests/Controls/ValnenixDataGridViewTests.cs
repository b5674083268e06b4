/*
 * Drives the grid through its protected input handlers on a shown form, with the in-memory
 * provider of three rows behind it. xUnit builds a new instance for each test, so every test gets
 * a fresh form, grid and provider, and Dispose closes the form. Tests load through LoadItems or
 * LoadItemsAsync, then check what the grid shows and what it asked of the provider. That covers
 * sorting, column widths and visibility, clearing, and the events for opening items and context
 * menus. The column dialog tests act on a modal dialog from a timer set up before the menu click.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Valnenix.Controls;
using Xunit;

namespace Valnenix.Tests.Controls
{
    public class ValnenixDataGridViewTests : IDisposable
    {
        /// <summary>
        /// Exposes the grid's input handlers, which the window system calls in a program.
        /// </summary>
        class TestGrid : ValnenixDataGridView
        {
            /// <summary>
            /// Row -1 marks the header row; the mouse arguments describe a single left click at (1,
            /// 1).
            /// </summary>
            public void HeaderClick(int column) { OnColumnHeaderMouseClick(new DataGridViewCellMouseEventArgs(column, -1, 1, 1, new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0))); }
            public void Key(Keys key) { OnKeyDown(new KeyEventArgs(key)); }
            public void DoubleClickCell(int column, int row) { OnCellDoubleClick(new DataGridViewCellEventArgs(column, row)); }
            /// <summary>
            /// The point is in grid client coordinates; the tests take it from cell display
            /// rectangles.
            /// </summary>
            public void RightClick(Point p) { OnMouseClick(new MouseEventArgs(MouseButtons.Right, 1, p.X, p.Y, 0)); }
        }

        class Formats : ICellFormatProvider
        {
            /// <summary>
            /// The angle brackets let the tests tell formatted text apart from the raw value.
            /// </summary>
            public string GetFormattedValue(object data) { return "<" + data + ">"; }
        }

        readonly Form form = new Form { ClientSize = new Size(400, 300) };
        readonly TestGrid grid = new TestGrid { Dock = DockStyle.Fill, AllowUserToAddRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect };
        /// <summary>
        /// Kind values 1, 0 and 9 serve as image indexes, the names are b, c and a, and the sizes
        /// are longs so they compare with each other when sorted.
        /// </summary>
        readonly TestListProvider provider = new TestListProvider(new object[] { 1, "b", 20L }, new object[] { 0, "c", 10L }, new object[] { 9, "a", 30L });

        public ValnenixDataGridViewTests()
        {
            // Two images make indexes 0 and 1 valid and leave 9 outside the list.
            grid.ColumnImageList = new ImageList();
            grid.ColumnImageList.Images.Add(new Bitmap(16, 16));
            grid.ColumnImageList.Images.Add(new Bitmap(16, 16));
            form.Controls.Add(grid);
            // The form is shown so the grid has a handle and a layout, which the cell rectangle
            // and right-click tests need.
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        [Fact]
        public void LoadItemsShowsTheProvidersRowsFormattedWithImagesFromTheImageList()
        {
            grid.LoadItems(provider, new Formats());

            Assert.Equal(3, grid.RowCount);
            Assert.Equal(new[] { "Kind", "Name", "Size" }, new[] { grid.Columns[0].Name, grid.Columns[1].Name, grid.Columns[2].Name });
            // Size is hidden because the provider's constructor hides it.
            Assert.False(grid.Columns["Size"].Visible);
            Assert.Equal("<b>", grid.Rows[0].Cells["Name"].Value);
            Assert.IsAssignableFrom<Image>(grid.Rows[0].Cells["Kind"].Value);
            // An index outside the image list gives no image.
            Assert.Null(grid.Rows[2].Cells["Kind"].Value);
            // An image column with no width gets the image width plus the sort glyph's room.
            Assert.Equal(16 + 30, provider.GetCurrentColumns()[0].Width);
        }

        [Fact]
        public void AnImageColumnWithNoWidthAndNoImageListGetsTheGridsDefaultWidth()
        {
            grid.ColumnImageList = null;

            grid.LoadItems(provider, new Formats());

            Assert.Equal(3, grid.Columns.Count);
            // A new DataGridViewColumn's width is the grid's default. The provider's column keeps
            // a null width, so no width is written back.
            Assert.Equal(new DataGridViewColumn().Width, grid.Columns["Kind"].Width);
            Assert.Null(provider.GetCurrentColumns()[0].Width);
        }

        [Fact]
        public void TextCellsAreBlankWithoutAFormatProvider()
        {
            grid.LoadItems(provider, null);

            // Without a format provider the text cells hold null, not the raw value.
            Assert.Null(grid.Rows[0].Cells["Name"].Value);
        }

        [Fact]
        public void LoadItemsAsyncFillsTheGridAndReportsTheItemCount()
        {
            // The forms context lets the completion be posted back to this thread, and PumpUntil
            // runs the message loop so the posted completion is delivered.
            using (Ui.UseFormsContext())
            {
                DataGridViewLoadItemsCompletedEventArgs completed = null;
                grid.LoadItemsCompleted += (s, e) => completed = e;

                grid.LoadItemsAsync(provider, new Formats());
                Ui.PumpUntil(() => completed != null);

                Assert.Equal(3, completed.NumberOfItems);
                Assert.Null(completed.Error);
                Assert.Equal(3, grid.RowCount);
                // A non-null OperationSeen shows that the grid handed the provider an operation
                // object during the load.
                Assert.NotNull(provider.OperationSeen);
                // Row 1 holds the provider's second row, unsorted.
                Assert.Equal("<c>", grid.Rows[1].Cells["Name"].Value);
            }
        }

        [Fact]
        public void LoadItemsAsyncWithNoProviderLeavesTheGridFreeToClear()
        {
            grid.LoadItems(provider, new Formats());

            grid.LoadItemsAsync(null, null);

            // ClearGrid waits on this event before it clears.
            Assert.True(Ui.Field<System.Threading.ManualResetEvent>(grid, "resetEvent").WaitOne(0));
            grid.ClearGrid();
            Assert.Equal(0, grid.Columns.Count);
        }

        [Fact]
        public void HeaderClicksSortAscendingThenDescendingAndMoveTheGlyph()
        {
            grid.LoadItems(provider, new Formats());

            // Column 1 is Name. The first click sorts ascending, so "a" comes first; a second
            // click on the same column turns it descending, putting "c" first.
            grid.HeaderClick(1);
            Assert.Equal(SortOrder.Ascending, provider.SortedOrder);
            Assert.Equal("<a>", grid.Rows[0].Cells["Name"].Value);
            Assert.Equal(SortOrder.Ascending, grid.Columns["Name"].HeaderCell.SortGlyphDirection);

            grid.HeaderClick(1);
            Assert.Equal(SortOrder.Descending, provider.SortedOrder);
            Assert.Equal("<c>", grid.Rows[0].Cells["Name"].Value);

            // Clicking another column starts it ascending and takes the sort glyph off Name.
            grid.HeaderClick(2);
            Assert.Equal("Size", provider.SortedColumnName);
            Assert.Equal(SortOrder.Ascending, provider.SortedOrder);
            Assert.Equal(SortOrder.None, grid.Columns["Name"].HeaderCell.SortGlyphDirection);
        }

        [Fact]
        public void SortingCanBeTurnedOff()
        {
            grid.AllowSorting = false;
            grid.LoadItems(provider, new Formats());

            // With sorting off, the click never reaches the provider, so its SortedColumnName
            // stays null.
            grid.HeaderClick(1);

            Assert.Null(provider.SortedColumnName);
        }

        [Fact]
        public void ClearGridEmptiesTheGridAndClearsTheProvider()
        {
            grid.LoadItems(provider, new Formats());

            grid.ClearGrid();

            Assert.Equal(0, grid.RowCount);
            Assert.Equal(0, grid.Columns.Count);
            Assert.Null(grid.ListProvider);
            // A ClearCount of 1 shows the grid called Clear on the provider exactly once, besides
            // dropping its reference to it.
            Assert.Equal(1, provider.ClearCount);
        }

        [Fact]
        public void ColumnWidthChangesAreSavedInTheProvidersColumns()
        {
            grid.LoadItems(provider, new Formats());

            // The width change is written straight into the provider's current columns.
            grid.Columns["Name"].Width = 123;

            ListProviderColumns columns = provider.GetCurrentColumns();
            Assert.Equal(123, columns[columns.IndexOf("Name")].Width);
        }

        [Fact]
        public void ArrangeColumnsMenuAppliesTheDialogsColumns()
        {
            grid.LoadItems(provider, new Formats());
            ListProviderColumns before = provider.GetCurrentColumns();
            // The handler is set up before the click because the menu item opens the dialog
            // modally, and PerformClick does not return until the dialog closes. The timer runs
            // these steps inside the dialog's own loop.
            Ui.WhenShown<ArrangeColumnsDialog>(dialog =>
            {
                // Include all makes Size visible. With only Size, at index 2, selected, up moves
                // it above Name, giving Kind, Size, Name.
                Ui.Find<Button>(dialog, "buttonIncludeAll").PerformClick();
                Ui.Find<ListBox>(dialog, "listBoxCurrent").ClearSelected();
                Ui.Find<ListBox>(dialog, "listBoxCurrent").SelectedIndex = 2;
                Ui.Find<Button>(dialog, "upButton").PerformClick();
                Ui.Find<Button>(dialog, "okButton").PerformClick();
            });

            Ui.Field<ToolStripMenuItem>(grid, "arrangeColumnsToolStripMenuItem").PerformClick();

            // The grid gives the provider a new columns object rather than changing the old one.
            Assert.NotSame(before, provider.GetCurrentColumns());
            Assert.Equal(new[] { "Kind", "Size", "Name" }, provider.GetCurrentColumns().Select(c => c.Name));
            Assert.True(grid.Columns["Size"].Visible);
            // The grid rebuilds its columns in the new order, with Size at index 1, and reloads
            // all three rows.
            Assert.Equal("Size", grid.Columns[1].Name);
            Assert.Equal(3, grid.RowCount);
        }

        [Fact]
        public void CancelingArrangeColumnsLeavesTheColumnsAsTheyWere()
        {
            grid.LoadItems(provider, new Formats());
            Ui.WhenShown<ArrangeColumnsDialog>(dialog =>
            {
                Ui.Find<Button>(dialog, "buttonIncludeAll").PerformClick();
                Ui.Find<Button>(dialog, "cancelButton").PerformClick();
            });

            Ui.Field<ToolStripMenuItem>(grid, "arrangeColumnsToolStripMenuItem").PerformClick();

            // Cancel discards the include-all, so Size stays hidden in both the provider and the
            // grid.
            Assert.False(provider.GetCurrentColumns()[2].Visible);
            Assert.False(grid.Columns["Size"].Visible);
        }

        [Fact]
        public void EnterAndDoubleClickOnARowOpenTheSelectedItems()
        {
            grid.LoadItems(provider, new Formats());
            int opened = 0;
            grid.OpenSelectedItems += (s, e) => opened++;

            // Return and a double click on a cell of row 1 each raise OpenSelectedItems once.
            grid.Key(Keys.Return);
            grid.DoubleClickCell(1, 1);

            Assert.Equal(2, opened);
        }

        [Fact]
        public void RightClickOnARowSelectsItAndAsksForAContextMenu()
        {
            grid.LoadItems(provider, new Formats());
            // Pending messages are processed before the cell rectangles are read.
            Application.DoEvents();
            int asked = 0;
            grid.ContextMenuNeeded += (s, e) => asked++;
            Rectangle cell = grid.GetCellDisplayRectangle(1, 2, false);

            // Clicks 3 pixels inside the cell of column 1, row 2.
            grid.RightClick(new Point(cell.X + 3, cell.Y + 3));

            Assert.Equal(1, asked);
            Assert.True(grid.Rows[2].Selected);
            // The right click leaves a single selected row, the one clicked, rather than adding to
            // the selection.
            Assert.Equal(1, grid.SelectedRowCount);

            // A right click on the row header of another row selects that row.
            Rectangle header = grid.GetCellDisplayRectangle(-1, 0, false);
            // Column -1 gives the rectangle of row 0's header cell.
            grid.RightClick(new Point(header.X + 3, header.Y + 3));

            Assert.Equal(2, asked);
            Assert.True(grid.Rows[0].Selected);
            Assert.Equal(1, grid.SelectedRowCount);
        }
    }
}
