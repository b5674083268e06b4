/*
 * Builds one window that drives the control library with made-up data. Each load hands the grid a
 * new FileListProvider built from the filter box's current text, together with the single
 * FormatProvider; the provider filters a fixed list of file names into rows of Kind, Name and
 * Size, and the format provider turns sizes into kilobytes. HistoryProvider keeps the filter
 * history in a text file between runs. RunOperation shows the progress dialog while CopyFiles runs
 * on a background thread and reports through an AsyncOperationProgressProvider tied to the same
 * AsyncOperationInfo. Every result goes through Log, which writes it to both the status label and
 * the console.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using Valnenix.Controls;
using Valnenix.Controls.Licensing;

namespace ControlsExample
{
    /// <summary>
    /// A window using the control library: a grid over a small list of files, a history combo box
    /// that filters it, a title bar, a banner, and buttons for the progress dialog, the
    /// do-not-show-again box, the server locations and the feedback address.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }

    /// <summary>
    /// Its properties hold only values, strings and a Type, so the shallow MemberwiseClone in Clone
    /// yields a copy whose Width, Visible and DisplayIndex change without touching the original, as
    /// ListProviderColumns.Copy needs. Equals compares names only.
    /// </summary>
    class Column : IListColumn
    {
        public Column(string name, Type valueType, ListColumnType columnType)
        {
            Name = name;
            ValueType = valueType;
            ColumnType = columnType;
            Visible = true;
        }

        public string DisplayName { get { return Name; } }
        public string Name { get; private set; }
        public Type ValueType { get; private set; }
        public ListColumnType ColumnType { get; private set; }
        public int ImageIndex { get { return 0; } }
        public bool Visible { get; set; }
        public int? Width { get; set; }
        public int DisplayIndex { get; set; }

        public object Clone() { return MemberwiseClone(); }
        public bool Equals(IListColumn other) { return other != null && other.Name == Name; }
        public override string ToString() { return Name; }
    }

    /// <summary>
    /// Lists made-up files whose name contains the filter text, as rows of (Kind, Name, Size).
    /// </summary>
    class FileListProvider : IListProvider
    {
        static readonly string[] Files = { "report.txt", "budget.xlsx", "photo.png", "notes.txt", "archive.zip", "logo.png" };
        /// <summary>
        /// The positions in Names are the positions of the values in each row array: Sort and
        /// GetValue find a column's value through Array.IndexOf on this list, so the column name
        /// must be one of these three.
        /// </summary>
        static readonly string[] Names = { "Kind", "Name", "Size" };
        readonly string filter;
        readonly List<object[]> rows = new List<object[]>();
        ListProviderColumns current;

        public FileListProvider(string filter)
        {
            this.filter = filter;
            current = GetDefaultColumns();
        }

        public AsyncOperationInfo AsyncOperationInfo { set { } }
        public string SortedColumnName { get; private set; }
        public SortOrder SortedOrder { get; private set; }
        public bool IsDataLimited { get { return false; } }

        /// <summary>
        /// Init appends matching files to rows without clearing them, so calling it twice without
        /// Clear lists each match twice.
        /// </summary>
        public void Init()
        {
            for (int i = 0; i < Files.Length; i++)
            {
                // Case-insensitive substring match; an empty filter matches every name, since
                // IndexOf of an empty string returns 0.
                if (Files[i].IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    string ext = Path.GetExtension(Files[i]);
                    // Kind is 0 for .txt, 1 for .png and 2 otherwise, the indices of the gray,
                    // green and orange images in the grid's ColumnImageList. Size is a long; i*7%5
                    // varies the multiplier, e.g. budget.xlsx (i=1) gets 1500*(7%5+1) = 4500 and
                    // notes.txt (i=3) gets 1500*(21%5+1) = 3000.
                    rows.Add(new object[] { ext == ".txt" ? 0 : ext == ".png" ? 1 : 2, Files[i], 1500L * (i * 7 % 5 + 1) });
                }
            }
        }

        public void Clear() { rows.Clear(); }
        public int GetCount() { return rows.Count; }

        public void Sort(string columnName, SortOrder sortOrder)
        {
            int index = Array.IndexOf(Names, columnName);
            // Each column holds one boxed type (int, string or long), so IComparable compares like
            // with like, and multiplying by -1 reverses the order for Descending. List.Sort is not
            // stable, so report.txt and logo.png, both 1500, may swap places between sorts by
            // Size.
            rows.Sort((a, b) => ((IComparable)a[index]).CompareTo(b[index]) * (sortOrder == SortOrder.Descending ? -1 : 1));
            SortedColumnName = columnName;
            SortedOrder = sortOrder;
        }

        public void SetCurrentColumns(ListProviderColumns columns) { current = columns; }
        public ListProviderColumns GetCurrentColumns() { return current; }

        /// <summary>
        /// Builds a new set on each call, numbering DisplayIndex by position to keep the
        /// ListProviderColumns rule that a column's DisplayIndex is its place in the list.
        /// </summary>
        public ListProviderColumns GetDefaultColumns()
        {
            ListProviderColumns columns = new ListProviderColumns();
            columns.Add(new Column("Kind", typeof(int), ListColumnType.Image));
            columns.Add(new Column("Name", typeof(string), ListColumnType.Text));
            columns.Add(new Column("Size", typeof(long), ListColumnType.Text));
            for (int i = 0; i < columns.Count; i++)
            {
                columns[i].DisplayIndex = i;
            }
            return columns;
        }

        public object GetValue(int rowIndex, string columnName) { return rows[rowIndex][Array.IndexOf(Names, columnName)]; }
        public object GetItem(int rowIndex) { return rows[rowIndex][1]; }
    }

    class FormatProvider : ICellFormatProvider
    {
        public string GetFormattedValue(object data)
        {
            // Longs are sizes in bytes, shown as kilobytes with one decimal in the current
            // culture, e.g. 4500 / 1024 = 4.39 gives 4.4 KB; Kind ints and Name strings go through
            // Convert.ToString.
            return data is long ? ((long)data / 1024.0).ToString("0.0") + " KB" : Convert.ToString(data);
        }
    }

    /// <summary>
    /// Keeps the filter history in a file in the user's application data folder.
    /// </summary>
    class HistoryProvider : IHistoryComboBoxProvider
    {
        readonly string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ControlsExample", "history.txt");
        readonly StringCollection strings = new StringCollection();

        public StringCollection Strings { get { return strings; } }

        public void Load()
        {
            // Lines are added to whatever Strings already holds; with no file the collection stays
            // as it is.
            if (File.Exists(file))
            {
                strings.AddRange(File.ReadAllLines(file));
            }
        }

        public void Save()
        {
            // File.WriteAllLines does not create folders, so the ControlsExample folder is created
            // first; CreateDirectory does nothing when it exists.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // StringCollection is not an IEnumerable of string, so it is copied into an array for
            // WriteAllLines.
            string[] lines = new string[strings.Count];
            strings.CopyTo(lines, 0);
            File.WriteAllLines(file, lines);
        }
    }

    class MainForm : Form
    {
        readonly TitleBar titleBar = new TitleBar();
        readonly HistoryComboBox filterBox = new HistoryComboBox();
        readonly ValnenixDataGridView grid = new ValnenixDataGridView();
        readonly Label status = new Label();
        readonly FormatProvider formatProvider = new FormatProvider();
        bool doNotShowAgain;

        public MainForm()
        {
            Text = "Valnenix Controls Example";
            ClientSize = new Size(640, 480);

            ApplicationBanner banner = new ApplicationBanner { Dock = DockStyle.Top };
            banner.InitializeBanner(MakeImage(150, 60, Color.SteelBlue), MakeImage(200, 60, Color.Navy), MakeImage(1, 60, Color.LightSteelBlue));

            titleBar.Dock = DockStyle.Top;
            titleBar.Prefix = "Files: ";

            FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 62 };
            filterBox.Width = 120;
            filterBox.MaxHistoryCount = 3;
            filterBox.IgnoreCase = true;
            filterBox.HistoryProvider = new HistoryProvider();
            filterBox.HistoryProvider.Load();
            filterBox.LoadStrings();
            bar.Controls.Add(filterBox);
            AddButton(bar, "Filter", Filter);
            // Unlike Filter, this updates neither the history nor the title bar; it only loads a
            // new provider for the current text.
            AddButton(bar, "Load async", () => grid.LoadItemsAsync(new FileListProvider(filterBox.Text), formatProvider));
            AddButton(bar, "Clear", () => { grid.ClearGrid(); Log("Cleared, rows " + grid.RowCount); });
            AddButton(bar, "Progress", () => RunOperation(true));
            AddButton(bar, "Modeless", () => RunOperation(false));
            AddButton(bar, "Message", ShowMessage);
            AddButton(bar, "Locations", ShowLocations);
            AddButton(bar, "Feedback", () => Log("Feedback address: " + UserFeedbackUrlGenerator.GenerateUrl("http://localhost/feedback?lang=en&version=0", "Contrôls Example", "1.0 β", UserFeedbackUrlGenerator.OperationId.PCEXAboutBox)));

            grid.Dock = DockStyle.Fill;
            grid.AllowUserToAddRows = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.ColumnImageList = new ImageList();
            grid.ColumnImageList.Images.Add(MakeImage(16, 16, Color.Gray));
            grid.ColumnImageList.Images.Add(MakeImage(16, 16, Color.Green));
            grid.ColumnImageList.Images.Add(MakeImage(16, 16, Color.Orange));
            grid.LoadItemsCompleted += (s, e) => Log("Loaded " + e.NumberOfItems + " items");
            grid.OpenSelectedItems += (s, e) => Log("Open " + SelectedName());
            grid.ContextMenuNeeded += (s, e) =>
            {
                e.MenuStrip = new ContextMenuStrip();
                e.MenuStrip.Items.Add("Open " + SelectedName());
            };
            grid.Enter += (s, e) => titleBar.SetSelection(true);
            grid.Leave += (s, e) => titleBar.SetSelection(false);

            status.Dock = DockStyle.Bottom;
            status.Height = 36;

            // Docked controls are laid out from the last in the collection to the first, so the
            // banner takes the top edge, then the title bar, then the button bar, the status label
            // takes the bottom, and the grid, first in the list, fills what is left.
            Controls.AddRange(new Control[] { grid, status, bar, titleBar, banner });
            // Filling the grid on Load makes the first view already apply the filter box's text;
            // with empty text every file is listed.
            Load += (s, e) => Filter();
        }

        static void AddButton(Control parent, string text, Action action)
        {
            Button button = new Button { Text = text, AutoSize = true };
            button.Click += (s, e) => action();
            parent.Controls.Add(button);
        }

        static Bitmap MakeImage(int width, int height, Color color)
        {
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(color);
            }
            return bitmap;
        }

        void Log(string text)
        {
            status.Text = text;
            Console.WriteLine(text);
        }

        string SelectedName()
        {
            // Maps the first selected row back to its file name through the grid's ListProvider,
            // and returns an empty string when no row is selected.
            return grid.SelectedRows.Count > 0 ? (string)grid.ListProvider.GetItem(grid.SelectedRows[0].Index) : "";
        }

        void Filter()
        {
            using (new WaitCursor())
            {
                filterBox.UpdateHistoryStrings();
                titleBar.Text = filterBox.Text;
                grid.LoadItems(new FileListProvider(filterBox.Text), formatProvider);
            }
            // Logged after the using block, so the row count is read once the synchronous
            // LoadItems has returned.
            Log("Filter '" + filterBox.Text + "': rows " + grid.RowCount);
        }

        /// <summary>
        /// Copies made-up files in the background, showing the progress dialog.
        /// </summary>
        void RunOperation(bool modal)
        {
            // CreateOperation is called on the UI thread, so the AsyncOperation it returns carries
            // the form's synchronization context.
            AsyncOperationInfo op = new AsyncOperationInfo("Copying files", true, AsyncOperationManager.CreateOperation(null), null);
            ProgressReportDialog dialog = new ProgressReportDialog(Path.GetTempPath(), "CopyReport.txt", "Save the report");
            dialog.Modal = modal;
            // The worker starts before the dialog is shown; as a background thread it does not
            // keep the process alive if the window closes first.
            new Thread(() => CopyFiles(op)) { IsBackground = true }.Start();
            dialog.ShowDialog(this, op);
        }

        static void CopyFiles(AsyncOperationInfo op)
        {
            AsyncOperationProgressProvider progress = new AsyncOperationProgressProvider();
            progress.AsyncOperationInfo = op;
            // Waits until the dialog starts the operation.
            progress.CheckHold();
            int id = progress.AddProgress("Preparing", 2, 0, true, ProgressStageType.Marquee);
            Thread.Sleep(1000);
            // Stops after ten files or at the first check after cancelation; the percentage is the
            // file number times ten, e.g. file 3 reports 30.
            for (int i = 1; i <= 10 && !progress.Canceled; i++)
            {
                progress.CheckHold();
                Thread.Sleep(700);
                // The status and percentage are posted, so the worker goes on at once; the detail
                // report is sent, so the worker waits until it has been handled before the next
                // file.
                progress.ReportProgress(id, "Copying file " + i + " of 10", i * 10, null, ReportProgressMethod.Post);
                progress.ReportProgress(id, null, i * 10, new ProgressInfoDetail("Copied file " + i + Environment.NewLine), ReportProgressMethod.Send);
            }
            // Reached both after the last file and after cancelation, so the operation is
            // completed and disposed on the worker thread in either case.
            op.ProgressComplete();
            op.Dispose();
        }

        void ShowMessage()
        {
            if (doNotShowAgain)
            {
                Log("Message not shown again");
                return;
            }
            using (DoNotShowAgainMessageBox box = new DoNotShowAgainMessageBox())
            {
                DialogResult result = box.Show(this, "The filter history keeps the last three filters, most recent first.", "About the history", MessageBoxIcon.Information, MessageBoxDefaultButton.Button2);
                doNotShowAgain = box.CheckedState;
                Log("Message box: " + result + ", do not show again " + doNotShowAgain);
            }
        }

        void ShowLocations()
        {
            using (Form form = new Form { Text = "Server location", ClientSize = new Size(300, 140) })
            {
                // The list shows whatever GetPossibleLocations returns; each item is a
                // LocationDetail, which the OK branch relies on when it casts SelectedItem.
                ListBox locations = new ListBox { DataSource = LocationDetail.GetPossibleLocations(), Bounds = new Rectangle(12, 12, 276, 80) };
                Button ok = new Button { Text = "OK", Location = new Point(132, 105) };
                Button cancel = new Button { Text = "Cancel", Location = new Point(213, 105) };
                form.Controls.AddRange(new Control[] { locations, ok, cancel });
                ValnenixDefaultDlg.Setup(form, ok, cancel, false, false, FormStartPosition.CenterParent);
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    ServerLocation location = ((LocationDetail)locations.SelectedItem).Location;
                    Log(locations.SelectedItem + ": " + ServiceEndpointNameResolver.GetEndpointNameForService(location, false) + ", " + ServiceEndpointNameResolver.GetEndpointNameForService(location, true));
                }
            }
        }
    }
}
