using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using Valnenix.Diagnostics;


namespace Valnenix.Controls
{
	public partial class ValnenixDataGridView : DataGridView
	{
		private const int SORT_GLYPH_WIDTH = 30;

		private const ushort WM_KEYDOWN = 0x0100;
		private const uint VK_UP = 0x0026; // Up Arrow

		private IListProvider listProvider;
		private ICellFormatProvider formatProvider;
		private ImageList columnImageList;
		private bool dragSource;
		private Rectangle dragBoxFromMouseDown;
		private Point screenOffset;
		private IAsyncResult asyncResult;
		private AsyncOperationInfo opInfo;
		private SendOrPostCallback onAsyncCompletedDelegate;
		private int? selectedRowCount = null;

		private int headerHeight = -1;
		ManualResetEvent resetEvent = new ManualResetEvent(true);
		object asyncLock = new object();
		Int64 eventId = -1;

		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		static extern uint SendMessage(IntPtr handle, // handle to destination window
			ushort msg, // message
			uint wParam, // first message parameter
			uint lParam // second message parameter
			);

		private event AsyncCompletedEventHandler AsyncCompleted;

		[Browsable(true)]
		[Description("This is fired when a context menu is needed")]
		public event EventHandler<DataGridContextMenuNeededEventArgs> ContextMenuNeeded;

		[Description("Tells the control if it allows items to dragged for a copy operation")]
		public bool DragSource
		{
			get
			{
				return dragSource;
			}
			set
			{
				dragSource = value;
			}
		}

		[Browsable(true)]
		[Description("This is fired when a drag action has begun")]
		public event EventHandler<EventArgs> BeginDrag;

		[Description("The imageList that the grid will use to draw image columns")]
		public ImageList ColumnImageList
		{
			get
			{
				return columnImageList;
			}
			set
			{
				columnImageList = value;
			}
		}

		[Browsable(true)]
		[Description("This is fired when the user presses the Enter key and items are selected in the grid.")]
		public event EventHandler<DataGridViewLoadItemsCompletedEventArgs> LoadItemsCompleted;

		public IListProvider ListProvider
		{
			get
			{
				return this.listProvider;
			}
		}

		public int SelectedRowCount
		{
			// Cached until OnSelectionChanged clears it, so repeated reads don't rescan every row.
			get
			{
				// If we didn't set this count, then calculate it and store it locally
				if (!this.selectedRowCount.HasValue)
				{
					this.selectedRowCount = this.Rows.GetRowCount(DataGridViewElementStates.Selected);
				}

				// Return the count of selected rows
				return this.selectedRowCount.Value;
			}
		}

        [Description("Allows the datagrid to be sortable when clicking on the row headers")]
        [DefaultValue(true)]
        public bool AllowSorting { get; set; }

		[Description("Enables the 'Arrange Columns...' menu and the column chooser dialog")]
		[DefaultValue(true)]
		public bool ArrangeColumnsEnabled { get; set; }

		[Browsable(true)]
		[Description("This is fired when the user presses the Enter key and items are selected in the grid.")]
		public event EventHandler<EventArgs> OpenSelectedItems;

		[Browsable(true)]
		[Description("This is fired from the arrange columns dialog if the user hits F1 or clicks the help button.")]
		public event EventHandler<EventArgs> ArrangeColumnsHelpRequested;

        public ValnenixDataGridView()
        {
            this.InitializeComponent();

			this.DefaultCellStyle.SelectionBackColor = SystemColors.Control;
			this.DefaultCellStyle.SelectionForeColor = SystemColors.ControlText;

            this.AllowSorting = true;
            this.ArrangeColumnsEnabled = true;
			this.onAsyncCompletedDelegate = new SendOrPostCallback(AsyncOperationCompleted);
			this.AsyncCompleted += new AsyncCompletedEventHandler(ValnenixDataGridView_AsyncCompleted);
        }

		public void LoadItems(IListProvider listProvider, ICellFormatProvider formatProvider)
		{
			string METHOD_NAME = "ValnenixDataGridView::LoadItems";
			Logger.MethodStart(METHOD_NAME);
			Cursor currentCursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// Passing true signals the event at the end of the clear, since no background
				// worker is started here.
				this.ClearGrid(true); // this sets up the resetEvent
				lock (this.asyncLock)
				{
					this.listProvider = listProvider;
					this.formatProvider = formatProvider;
					if (this.listProvider != null)
					{
						this.listProvider.Init();
						this.SetupGridData(this.listProvider);
					}
				}
			}
			finally
			{
				Cursor.Current = currentCursor;
			}

			Logger.MethodEnd(METHOD_NAME);
		}

		private delegate void LoadItemsEventHandler(AsyncOperationInfo opInfo, IListProvider asyncListProvider);

		public void LoadItemsAsync(IListProvider listProvider, ICellFormatProvider formatProvider)
		{
			string METHOD_NAME = "ValnenixDataGridView::LoadItemsAsync";
			Logger.MethodStart(METHOD_NAME);

			// With a provider, passing false leaves the event unsignalled; LoadItemsCompleteCallBack
			// sets it once the background worker has ended, so a later clear waits for this load.
			// With no provider no worker starts, so the clear sets it.
			this.ClearGrid(listProvider == null); // we don't set the event until after asnycCompleteCall back is done
			lock (this.asyncLock)
			{
				this.listProvider = listProvider;
				this.formatProvider = formatProvider;
				if (listProvider != null)
				{
					Interlocked.Increment(ref eventId);
					// The id just incremented is the operation's user state.
					// ValnenixDataGridView_AsyncCompleted compares it with eventId to tell whether
					// this load is still current.
					AsyncOperation op = AsyncOperationManager.CreateOperation(Interlocked.Read(ref eventId));

					this.opInfo = new AsyncOperationInfo("LoadItemsAsync", true, op, Interlocked.Read(ref eventId));

					LoadItemsEventHandler worker = new LoadItemsEventHandler(LoadItemsAsyncWorker);
					AsyncCallback completedCallback = new AsyncCallback(LoadItemsCompleteCallBack);
					// The worker runs on a thread-pool thread through delegate BeginInvoke.
					// LoadItemsCompleteCallBack must call EndInvoke to finish it.
					this.asyncResult = worker.BeginInvoke(this.opInfo, this.listProvider, completedCallback, null);

				}
			}

			Logger.MethodEnd(METHOD_NAME);
		}

		public void ClearGrid()
        {
			this.ClearGrid(true);
		}

		private void ClearGrid(bool setEvent)
		{
			// tell any loading thread to cancel at its next check point
			this.CancelAndWaitForAsync();
			
			lock (asyncLock)
			{
				// The row count is cleared before the columns, so the virtual grid asks for no
				// cell values from columns that are gone.
				this.RowCount = 0;
				this.Columns.Clear();
				this.Refresh();

				if (listProvider != null)
				{
					listProvider.Clear();
					listProvider = null;
				}
				this.opInfo = null;
				// Bumping the id makes a completion still queued from an earlier load fail the id
				// check and leave the emptied grid alone.
				Interlocked.Increment(ref eventId);
			}

			if (setEvent)
			{
				this.resetEvent.Set();
			}

		}

		private void SetupGridData(IListProvider listProvider)
		{
			string METHOD_NAME = "ValnenixDataGridView::SetupGridData";
			Logger.MethodStart(METHOD_NAME);

			List<IListColumn> columns = listProvider.GetCurrentColumns();
			this.SetupColumns(columns);
			if (listProvider != null)
			{
				this.RowCount = listProvider.GetCount();
			}
			Logger.MethodEnd(METHOD_NAME);
		}

		private void SetupColumns(List<IListColumn> listColumns)
		{
			string METHOD_NAME = "ValnenixDataGridView::SetupColumns";
			Logger.MethodStart(METHOD_NAME);

			lock (asyncLock)
			{
				this.RowCount = 0;
				this.Refresh();
				this.AutoGenerateColumns = false;

				this.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;

				this.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
				this.Columns.Clear();

				if (listColumns == null || listColumns.Count == 0)
				{
					Logger.Write(String.Format("{0}: {1}", METHOD_NAME, "there are no listColumns to setup"), TraceLevel.Error);
					return;
				}
				foreach (IListColumn listColumn in listColumns)
				{
					DataGridViewColumn newCol;

					if (ListColumnType.Image == listColumn.ColumnType)
					{
						newCol = new DataGridViewColumn(new DataGridViewImageCell());
						DataGridViewCellStyle imageStyle = new DataGridViewCellStyle();
						imageStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

						newCol.DefaultCellStyle = imageStyle;


						newCol.DefaultCellStyle.NullValue = null;

						// if we didn't already assign a width and we have an image list calculate the best width for the column
						if (listColumn.Width == null && columnImageList != null)
						{
							// Image columns with no width get the image width plus room for the
							// sort glyph; for example, 16 px images give 16 + 30 = 46.
							listColumn.Width = columnImageList.ImageSize.Width + SORT_GLYPH_WIDTH;
						}
					}
					else
					{
						newCol = new DataGridViewColumn(new DataGridViewTextBoxCell());
						DataGridViewCellStyle textStyle = new DataGridViewCellStyle();
						newCol.DefaultCellStyle = textStyle;
						if (listColumn.Width == null)
						{
							SizeF columnSize;
							using (Graphics graphics = CreateGraphics())
							{
								columnSize = graphics.MeasureString(listColumn.DisplayName, this.ColumnHeadersDefaultCellStyle.Font);
							}
							// Text columns with no width get the header text width in the header
							// font plus 30 px for the sort glyph. The computed width is written
							// back to the column description, so the next setup keeps it.
							listColumn.Width = (int)(columnSize.Width) + SORT_GLYPH_WIDTH;
						}
					}

					newCol.ReadOnly = true;

					// Programmatic mode stops the grid sorting by itself; sorting is done by the
					// provider in OnColumnHeaderMouseClick.
					newCol.SortMode = DataGridViewColumnSortMode.Programmatic;
					newCol.FillWeight = 1;
					newCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
					// A column still without a width keeps the grid's default width.
					newCol.Width = listColumn.Width ?? newCol.Width;
					newCol.Visible = listColumn.Visible;

					newCol.Name = listColumn.Name;
					newCol.HeaderText = listColumn.DisplayName;
					this.Columns.Add(newCol);
				}

				// Reapplies the provider's saved sort so the glyph and the row order match after
				// columns are rebuilt.
				if (listProvider != null && listProvider.SortedColumnName != null && this.AllowSorting)
				{
					DataGridViewColumn sortColumn = Columns[listProvider.SortedColumnName];

					if (sortColumn != null)
					{
						sortColumn.HeaderCell.SortGlyphDirection = listProvider.SortedOrder;
						listProvider.Sort(listProvider.SortedColumnName, listProvider.SortedOrder);
					}
				}
			}
			Logger.MethodEnd(METHOD_NAME);
		}

		private void DisplayContextMenu(Point displayPoint)
		{
			// Don't open the context menu if we're loading an item list.
			if (LoadingList())
			{
				return;
			}
			
			DataGridContextMenuNeededEventArgs e = new DataGridContextMenuNeededEventArgs();
			this.OnContextMenuNeeded(e);

			if (e.MenuStrip != null)
			{
				e.MenuStrip.Show(this.PointToScreen(displayPoint));
			}
		}


		#region Event Handlers

		private void ValnenixDataGridView_CellValueNeeded(Object sender, DataGridViewCellValueEventArgs e)
		{
			try
			{
				lock (asyncLock)
				{

					object originalValue;

					// In virtual mode every cell value comes from the provider by row index and
					// column name. The lock keeps the provider from being swapped or cleared in
					// the middle of a read.
					originalValue = listProvider.GetValue(e.RowIndex, Columns[e.ColumnIndex].Name);
					object outputValue = originalValue;

					if (Columns[e.ColumnIndex].CellTemplate is DataGridViewImageCell)
					{
						// for image columns we use the value to pick the image out of
						// the imageList provided
						if (originalValue != null && originalValue is Int32 && columnImageList != null && (int)originalValue <= columnImageList.Images.Count - 1)
						{
							outputValue = columnImageList.Images[(int)originalValue];
						}
						else
						{
							outputValue = null;
						}
					}
					else if (formatProvider != null)
					{
						outputValue = formatProvider.GetFormattedValue(originalValue);
					}
					else
					{
						// With no format provider, text cells are blank, not raw values.
						outputValue = null;
					}

					e.Value = outputValue;
				}

			}
			catch (Exception ex)
			{
				// Exceptions are logged and swallowed, because throwing from CellValueNeeded would
				// break painting of the whole grid.
				StringBuilder builder = new StringBuilder("MessageListPlugin.ValnenixDataGridView_CellValueNeeded: " + ex.Message);
                builder.AppendFormat("\n\tColumn '{0}', Row {1}", Columns[e.ColumnIndex].Name, e.RowIndex);
				Logger.Fail(builder.ToString(), false);
			}

		}


        /// <summary>
        /// if the user uses the columnchooser dialog to rearrange the columns this event
        /// is fired
        /// </summary>
        /// <param name="sender">Object invoking the event</param>
        /// <param name="e">Event args that provide info about the column changes</param>
        private void ValnenixDataGridView_ColumnDisplayIndexChanged(object sender, DataGridViewColumnEventArgs e)
        {
			string METHOD_NAME = "ValnenixDataGridView::ValnenixDataGridView_ColumnDisplayIndexChanged";
			Logger.MethodStart(METHOD_NAME);

			// Keeps the saved column order in step with a user drag of a column header.
			listProvider.GetCurrentColumns().ColumnOrderChanged(e.Column.Name, e.Column.DisplayIndex);

			Logger.MethodEnd(METHOD_NAME);
        }

		/// <summary>
		/// if the user manual alters a column width, we update our saved column state to respect that
		/// </summary>
		/// <param name="sender">Object invoking the event</param>
		/// <param name="e">Event args that provide info about the column changes</param>
		private void ValnenixDataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
		{
			string METHOD_NAME = "ValnenixDataGridView::ValnenixDataGridView_ColumnWidthChanged";
			Logger.MethodStart(METHOD_NAME);

			// Keeps the saved column width in step with a manual resize.
			listProvider.GetCurrentColumns().ColumnWidthChanged(e.Column.Name, e.Column.Width);

			Logger.MethodEnd(METHOD_NAME);
		}

		private void arrangeColumnsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string METHOD_NAME = "ValnenixDataGridView::arrangeColumnsToolStripMenuItem_Click";
			Logger.MethodStart(METHOD_NAME);

			lock (asyncLock)
			{
				ArrangeColumnsDialog dialog = null;
				// Columns can't be rearranged while a background load is running, that is while
				// opInfo is set.
				if (listProvider != null && this.opInfo == null)
				{

					try
					{
						// The dialog edits copies, so a cancelled dialog leaves the provider's
						// columns as they were.
						dialog = new ArrangeColumnsDialog(listProvider.GetCurrentColumns().Copy(),
														  listProvider.GetDefaultColumns().Copy());

						dialog.HelpButtonClicked += arrangeColumnsDialog_HelpButtonClicked;
						dialog.HelpRequested += arrangeColumnsDialog_HelpRequested;

						if (dialog.ShowDialog(this) == DialogResult.OK)
						{
							Cursor currentCursor = Cursor.Current;
							Cursor.Current = Cursors.WaitCursor;
							try
							{
								listProvider.SetCurrentColumns(dialog.Columns);

								this.SetupColumns(dialog.Columns);
								this.RowCount = listProvider.GetCount();
							}
							finally
							{
								Cursor.Current = currentCursor;
							}
						}
					}
					finally
					{
						// unhook the help handlers from the subordinate form
						if (dialog != null)
						{
							dialog.HelpButtonClicked -= arrangeColumnsDialog_HelpButtonClicked;
							dialog.HelpRequested -= arrangeColumnsDialog_HelpRequested;
						}
					}
				}
			}
			Logger.MethodEnd(METHOD_NAME);
		}

		private void arrangeColumnsDialog_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			OnArrangeColumnsHelpRequested(new EventArgs());
		}

		private void arrangeColumnsDialog_HelpButtonClicked(object sender, CancelEventArgs e)
		{
			OnArrangeColumnsHelpRequested(new EventArgs());
			// Cancelling stops the default help-button handling once the help request is raised.
			e.Cancel = true;
		}

		private void ValnenixDataGridView_Enter(object sender, EventArgs e)
		{
			// Selection colours show only while the grid has focus; on leaving they fall back to
			// the plain control colours set in the constructor.
			this.DefaultCellStyle.SelectionBackColor = SystemColors.Highlight;
			this.DefaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
		}

		private void ValnenixDataGridView_Leave(object sender, EventArgs e)
		{
			this.DefaultCellStyle.SelectionBackColor = SystemColors.Control;
			this.DefaultCellStyle.SelectionForeColor = SystemColors.ControlText;
		}

		#endregion
		#region Overridden Behaviors

		protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
		{
			string METHOD_NAME = "ValnenixDataGridView::OnColumnHeaderMouseClick";
			Logger.MethodStart(METHOD_NAME);

			if (e.Button == MouseButtons.Left && this.AllowSorting)
			{
				Cursor currentCursor = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;
				try
				{
					lock (asyncLock)
					{
						if (this.Rows.Count > 0 && listProvider != null)
						{
							DataGridViewColumn newSortColumn = Columns[e.ColumnIndex];
							DataGridViewColumn oldSortedColumn = null;
							// Selection is cleared before sorting, since row indexes point to
							// different items afterwards; the first row is selected again below.
							ClearSelection();

							if (listProvider.SortedColumnName != null)
							{
								oldSortedColumn = Columns[listProvider.SortedColumnName];
							}
							if (e.ColumnIndex > -1)
							{
								SortOrder newSortOrder = SortOrder.None;

								// A click on the column already sorted flips it between ascending
								// and descending. A click on another column clears the old glyph
								// and starts ascending.
								if (oldSortedColumn != null && oldSortedColumn.Name == newSortColumn.Name)
								{
									newSortOrder = SortOrder.Ascending;
									if (listProvider.SortedOrder == SortOrder.Ascending)
									{
										newSortOrder = SortOrder.Descending;
									}
								}
								else
								{
									if (oldSortedColumn != null)
									{
										oldSortedColumn.HeaderCell.SortGlyphDirection = SortOrder.None;
									}
									newSortOrder = SortOrder.Ascending;
								}

								listProvider.Sort(newSortColumn.Name, newSortOrder);
								newSortColumn.HeaderCell.SortGlyphDirection = newSortOrder;
								this.Refresh();
								if (this.Rows != null && this.Rows.Count > 0)
								{
									this.Rows[0].Selected = true;
								}
							}
						}
					}
				}
				finally
				{
					Cursor.Current = currentCursor;
				}
			}

			base.OnColumnHeaderMouseClick(e);
			Logger.MethodEnd(METHOD_NAME);
		}

        protected override void OnMouseDown(MouseEventArgs e)
        {
			string METHOD_NAME = "ValnenixDataGridView::OnMouseDown";
			Logger.MethodStart(METHOD_NAME);

			if (LoadingList())
			{
				return;
			}

            DataGridView.HitTestInfo hti = HitTest(e.X, e.Y);

            if (DragSource 
				&& hti.RowIndex > -1 
				&& hti.ColumnIndex > -1 
				&& SelectedRows.Contains(Rows[hti.RowIndex])
				&& (ModifierKeys & Keys.Control) != Keys.Control
				&& (ModifierKeys & Keys.Shift) != Keys.Shift)
            {
                // it's one of the things that might be dragged, do not call the base class behavior
                // remember when it started in case we need to drag
                Size dragSize = SystemInformation.DragSize;
                dragBoxFromMouseDown = new Rectangle(
                                                     new Point(e.X - (dragSize.Width / 2),
                                                               e.Y - (dragSize.Height / 2)),
                                                     dragSize);
            }
            else
            {
                // they didn't mouse down on a draggable object, accept the default behavior
                // and clear the drag point
                dragBoxFromMouseDown = Rectangle.Empty;
                base.OnMouseDown(e);
            }
			Logger.MethodEnd(METHOD_NAME);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
			string METHOD_NAME = "ValnenixDataGridView::OnMouseUp";
			Logger.MethodStart(METHOD_NAME);

			if (LoadingList())
			{
				return;
			}

            DataGridView.HitTestInfo hti = HitTest(e.X, e.Y);

			// If the mouse came up inside the drag box, no drag took place, so the selection that
			// the skipped mouse-down would have made is applied now: only the clicked row.
			if (e.Button != MouseButtons.Right 
				&& (ModifierKeys & Keys.Control) != Keys.Control 
				&& (ModifierKeys & Keys.Shift) != Keys.Shift
                && dragBoxFromMouseDown != Rectangle.Empty
				&& dragBoxFromMouseDown.Contains(e.X, e.Y))
            {
                // this handles the case where the user clicks on an item that is already selected
                // the default behavior is for the selection to be cleared if the user doesn't mouse up
                // in the exact same spot, so here we emulate the default behavior if they did not drag
                ClearSelection();
                Rows[hti.RowIndex].Selected = true;
                CurrentCell = Rows[hti.RowIndex].Cells[hti.ColumnIndex];
            }
            dragBoxFromMouseDown = Rectangle.Empty;
            base.OnMouseUp(e);
			Logger.MethodEnd(METHOD_NAME);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
			if (LoadingList())
			{
				return;
			}

            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                // A drag starts only once the pointer leaves the box set in OnMouseDown, matching
                // the system drag threshold.
                if (dragBoxFromMouseDown != Rectangle.Empty && !dragBoxFromMouseDown.Contains(e.X, e.Y))
                {
                    // we're outside of the box and it's a drag action
                    screenOffset = SystemInformation.WorkingArea.Location;

                    List<int> itemsToTransfer = new List<int>();
                    // do the drag/drop
                    foreach (DataGridViewRow selectedRow in this.SelectedRows)
                    {
                        itemsToTransfer.Add(selectedRow.Index);
                    }

                    OnBeginDrag(new EventArgs());
                }
            }
            base.OnMouseMove(e);
        }

		protected override void OnMouseClick(MouseEventArgs e)
		{
			string METHOD_NAME = "ValnenixDataGridView::OnMouseClick";
			Logger.MethodStart(METHOD_NAME);

			base.OnMouseClick(e);

			// Don't bother dealing with the mouse if we're loading the list.
			if (LoadingList())
			{
				return;
			}

			// if we're clicking on the column headers, and we are showing the arrange columns context menu
			// then display it
			if (e.Button == MouseButtons.Right)
			{
				if (e.Y < this.headerHeight)
				{
					if (this.ArrangeColumnsEnabled)
					{
						this.arrangeColumnsContextMenuStrip.Show(this, e.Location);
					}
				}
				else
				{
					// Set the focus since we're about to show a context menu that could do something
					// with regards to selected items.
					this.Focus();

					// Change this to null so that we don't show the context menu where we shouldn't
					this.ContextMenuStrip = null;
					DataGridView.HitTestInfo hti = HitTest(e.X, e.Y);

					// if we clicked on an item and didn't have it selected previously, make the new item
					// the selected item and then show the context menu
					if (hti.RowIndex >= 0)
					{
						// A right-click on an unselected row selects only that row first, so the
						// menu acts on what was clicked.
						if (!Rows[hti.RowIndex].Selected)
						{
							ClearSelection();
							Rows[hti.RowIndex].Selected = true;
							// A click on the row header hits no cell, so the current cell stays.
							if (hti.ColumnIndex >= 0)
							{
								CurrentCell = Rows[hti.RowIndex].Cells[hti.ColumnIndex];
							}
						}
						DisplayContextMenu(e.Location);
					}
				}
			}
			Logger.MethodEnd(METHOD_NAME);
		}

		protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
		{
			base.OnCellPainting(e);

			lock (this.asyncLock)
			{

				if (e.RowIndex == -1)
				{
					// The header height is recorded whenever the header row is painted.
					// OnMouseClick uses it to tell header right-clicks from row right-clicks, so
					// it stays -1 until the first paint.
					this.headerHeight = e.CellBounds.Height;
				}

				if (e.ColumnIndex >= 0 && e.RowIndex == -1)
				// we're painting the header, do special painting for image columns
				{
					String columnName = Columns[e.ColumnIndex].Name;
					ListProviderColumns columns = this.listProvider.GetCurrentColumns();
					int indexOfColumn = columns.IndexOf(columnName);
					// Only image columns with an image list are custom drawn, as a raised button
					// face with the column's image centred. Setting Handled stops the default
					// header painting.
					if (indexOfColumn >= 0 && columns[indexOfColumn].ColumnType == ListColumnType.Image && columnImageList != null)
					{
						e.Graphics.FillRectangle(SystemBrushes.ButtonFace, e.CellBounds);

						using (Pen borderPen = new Pen(SystemColors.ButtonShadow))
						{
							e.Graphics.DrawLine(borderPen, e.CellBounds.Left, e.CellBounds.Top, e.CellBounds.Right, e.CellBounds.Top);
							e.Graphics.DrawLine(borderPen, e.CellBounds.Left, e.CellBounds.Bottom - 1, e.CellBounds.Right, e.CellBounds.Bottom - 1);
							e.Graphics.DrawLine(borderPen, e.CellBounds.Right - 1, e.CellBounds.Top + 3, e.CellBounds.Right - 1, e.CellBounds.Bottom - 3);
						}
						using (Pen borderPen = new Pen(SystemColors.ButtonHighlight))
						{
							e.Graphics.DrawLine(borderPen, e.CellBounds.Left, e.CellBounds.Top + 1, e.CellBounds.Right, e.CellBounds.Top + 1);
							e.Graphics.DrawLine(borderPen, e.CellBounds.Left, e.CellBounds.Top + 3, e.CellBounds.Left, e.CellBounds.Bottom - 3);
						}

						// Centres the image. For example, a 46 px wide cell at Left 100 with a 16
						// px image gives x = 100 + 23 - 8 = 115.
						int x = e.CellBounds.Left + e.CellBounds.Width / 2 - columnImageList.ImageSize.Width / 2;
						int y = e.CellBounds.Top + e.CellBounds.Height / 2 - columnImageList.ImageSize.Height / 2;

						e.Graphics.DrawImage(columnImageList.Images[columns[indexOfColumn].ImageIndex], x, y);
						e.Handled = true;
					}
				}
			}
		}

        #region OnKeyDown
        protected override void OnKeyDown(KeyEventArgs e)
        {
			string METHOD_NAME = "ValnenixDataGridView::OnKeyDown";
			Logger.MethodStart(METHOD_NAME);

			if (e.KeyCode == Keys.Home && e.Shift && e.Control)
            {
                // fill the bug where the DataGridView deselects everything in the current area and starts over
                // when you hit ctrl + shift + home
                e.Handled = true;
                // Ctrl+Shift+Home is handled here and replaced with a plain Up-arrow key-down
                // message sent to the grid's window.
                SendMessage(this.Handle, WM_KEYDOWN, VK_UP, 0);
            }
			else if (e.KeyCode == Keys.Apps)
			{
				if (this.SelectedRows != null && this.SelectedRows.Count > 0)
				{
					// The menu key scrolls the first selected row into view, so the menu opens by
					// a visible cell.
					if (!this.SelectedRows[0].Displayed)
					{
						this.FirstDisplayedScrollingRowIndex = this.SelectedRows[0].Index;
					}
					Rectangle cellRect = GetCellDisplayRectangle(0, this.SelectedRows[0].Index, true);
					DisplayContextMenu(new Point(cellRect.X, cellRect.Y));
				}
				e.Handled = true;
			}
            else if (e.KeyCode == Keys.Return)
            {
                OnOpenSelectedItems(new EventArgs());

                e.Handled = true;
            }
            else
            {
                // stick to the default behavior for all other keys
                base.OnKeyDown(e);
            }
			Logger.MethodEnd(METHOD_NAME);
        }

        #endregion

		protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
		{
			string METHOD_NAME = "ValnenixDataGridView.OnCellDoubleClick";
			Logger.MethodStart(METHOD_NAME, e);

			base.OnCellDoubleClick(e);

			if (e.RowIndex >= 0)
			{
				OnOpenSelectedItems(new EventArgs());
			}

			Logger.MethodEnd(METHOD_NAME);
		}

		protected override void OnSelectionChanged(EventArgs e)
		{
			// The cached selected count becomes stale on any selection change and is worked out
			// again on the next read.
			this.selectedRowCount = null;
			base.OnSelectionChanged(e);
		}

		#endregion
		#region Useful methods

		protected virtual void OnContextMenuNeeded(DataGridContextMenuNeededEventArgs e)
		{
			if (this.ContextMenuNeeded != null)
			{
				this.ContextMenuNeeded(this, e);
			}
		}

		protected virtual void OnBeginDrag(EventArgs e)
		{
			if (this.BeginDrag != null)
			{
				this.BeginDrag(this, e);
			}
		}

		protected virtual void OnOpenSelectedItems(EventArgs e)
		{
			if (this.OpenSelectedItems != null)
			{
				this.OpenSelectedItems(this, e);
			}
		}

		protected virtual void OnArrangeColumnsHelpRequested(EventArgs e)
		{
			if (this.ArrangeColumnsHelpRequested != null)
			{
				this.ArrangeColumnsHelpRequested(this, e);
			}
		}

		#endregion
		#region Async Methods and handlers

		delegate void AsyncCompletedEventHandler(object sender, DataGridViewLoadItemsCompletedEventArgs e);

		private bool CancelAndWaitForAsync()
		{
			string METHOD_NAME = "ValnenixDataGridView::CancelAndWaitForAsync";
			Logger.MethodStart(METHOD_NAME + ": " + Interlocked.Read(ref this.eventId));
			bool cancelled = false;
			lock (this.asyncLock)
			{
				Interlocked.Increment(ref eventId);
				Logger.Write(String.Format("{0} - eventID: {1}", METHOD_NAME, Interlocked.Read(ref this.eventId)));

				if (this.opInfo != null && listProvider != null)
				{
					Logger.Write(String.Format("{0}: {1}", Thread.CurrentThread.ManagedThreadId,METHOD_NAME + " Cancel Set"), TraceLevel.Verbose);
					this.opInfo.Cancel();
					cancelled = true;
				}
			}
			Logger.Write("CancelAndWaitForAsync Waiting...");
			// Blocks until the event is set. A finished async load sets it in
			// LoadItemsCompleteCallBack, and a synchronous ClearGrid or LoadItems sets it at the
			// end of ClearGrid. The event starts signalled, so the first call returns at once.
			this.resetEvent.WaitOne();
			// Resetting makes the next waiter block until the current load or clear signals again.
			// A caller that never sets it afterwards would leave later calls waiting for good.
			this.resetEvent.Reset(); // Get this ready to be set again for futrue calls
			Logger.MethodEnd(METHOD_NAME + ": " + Interlocked.Read(ref this.eventId));
			return cancelled;
		}

		/// <summary>
		/// Runs off the UI thread. It only initialises the provider and counts rows; the grid is
		/// built later on the UI thread in ValnenixDataGridView_AsyncCompleted.
		/// </summary>
		private void LoadItemsAsyncWorker(AsyncOperationInfo opInfo, IListProvider asyncListProvider)
		{
			string METHOD_NAME = "ValnenixDataGridView::LoadItemsAsyncWorker";
			Logger.MethodStart(METHOD_NAME + ": " + Interlocked.Read(ref this.eventId));
			
			int count = 0;

			try
			{
				if (asyncListProvider != null)
				{
					asyncListProvider.AsyncOperationInfo = opInfo;
					asyncListProvider.Init();
				}

				// A cancelled load posts no completion, so LoadItemsCompleted is not raised for
				// it; the callback still clears opInfo and signals the event.
				if (!opInfo.Canceled)
				{
					if (listProvider != null)
					{
						count = asyncListProvider.GetCount();
					}

					opInfo.Post(onAsyncCompletedDelegate, new DataGridViewLoadItemsCompletedEventArgs(count, null, opInfo.Canceled, opInfo.UserState));

				}
			}
			catch (Exception ex)
			{
				// Errors go back to the UI thread in the completion args instead of being thrown
				// on the worker thread.
				opInfo.Post(onAsyncCompletedDelegate, new DataGridViewLoadItemsCompletedEventArgs(count, ex, opInfo.Canceled, opInfo.UserState));
			}
			finally
			{
				if (asyncListProvider != null)
				{
					asyncListProvider.AsyncOperationInfo = null;
				}
				// Disposing here ends the operation, so opInfo must not post after this point.
				opInfo.Dispose();
			}
			Logger.MethodEnd(METHOD_NAME + ": " + Interlocked.Read(ref this.eventId));
		}

		private void LoadItemsCompleteCallBack(IAsyncResult ar)
		{
			string METHOD_NAME = "ValnenixDataGridView::LoadItemsCompleteCallBack";
			Logger.MethodStart(METHOD_NAME + ": " + Interlocked.Read(ref this.eventId));
			lock (this.asyncLock)
			{
				// opInfo is cleared before the event is signalled, so LoadingList reports false
				// again by the time a waiting ClearGrid resumes.
				this.opInfo = null;
			}
			((LoadItemsEventHandler)((AsyncResult)ar).AsyncDelegate).EndInvoke(ar);
			this.resetEvent.Set();
			Logger.MethodEnd(METHOD_NAME + ": " + Interlocked.Read(ref this.eventId));
		}

		// This method is invoked via the AsyncOperation object,
		// so it is guaranteed to be executed on the correct thread.
		private void AsyncOperationCompleted(object operationState)
		{
			string METHOD_NAME = "ValnenixDataGridView::AsyncOperationCompleted";
			Logger.MethodStart(METHOD_NAME + ": " + Interlocked.Read(ref this.eventId));
			DataGridViewLoadItemsCompletedEventArgs e =
				operationState as DataGridViewLoadItemsCompletedEventArgs;

			if (AsyncCompleted != null)
				AsyncCompleted(this, e);
			Logger.MethodEnd(METHOD_NAME + ": " + Interlocked.Read(ref this.eventId));
		}

		private void ValnenixDataGridView_AsyncCompleted(object sender, DataGridViewLoadItemsCompletedEventArgs args)
		{
			string METHOD_NAME = "ValnenixDataGridView::ValnenixDataGridView_AsyncCompleted";
			Logger.MethodStart(METHOD_NAME);

			lock (this.asyncLock)
			{
				// Only the load whose id still matches eventId fills the grid. Every ClearGrid and
				// CancelAndWaitForAsync increments eventId, so a late completion from a superseded
				// load is dropped here, while LoadItemsCompleted is still raised for it.
				if (args != null && args.UserState is Int64 && ((Int64)args.UserState) == eventId)
				{
					if (!args.Cancelled && args.Error == null)
					{
						this.SetupGridData(listProvider);
					}
					// Setting eventId to -1 makes any further completion carrying the old id fail
					// the match above.
					eventId = -1;
				}
			}

			if (this.LoadItemsCompleted != null)
			{
				this.LoadItemsCompleted(this, args);
			}

			Logger.MethodEnd(METHOD_NAME);
		}

		/// <summary>
		/// True while a background load is running. Mouse input and context menus are ignored
		/// during that time.
		/// </summary>
		private bool LoadingList()
		{
			lock (this.asyncLock)
			{
				if (this.opInfo != null)
				{
					return true;
				}
			}
			return false;
		}

		#endregion
    }

}
