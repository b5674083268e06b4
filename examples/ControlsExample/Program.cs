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
    /// Each thing that happens is also written to the console.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }

        public static void Log(string text)
        {
            Console.WriteLine(text);
        }
    }

    class Column : IListColumn
    {
        public Column(string name, string displayName, Type valueType, ListColumnType columnType, int imageIndex, bool visible)
        {
            Name = name;
            DisplayName = displayName;
            ValueType = valueType;
            ColumnType = columnType;
            ImageIndex = imageIndex;
            Visible = visible;
        }

        public string DisplayName { get; private set; }
        public string Name { get; private set; }
        public Type ValueType { get; private set; }
        public ListColumnType ColumnType { get; private set; }
        public int ImageIndex { get; private set; }
        public bool Visible { get; set; }
        public int? Width { get; set; }
        public int DisplayIndex { get; set; }

        public object Clone() { return MemberwiseClone(); }
        public bool Equals(IListColumn other) { return other != null && other.Name == Name; }
        public override string ToString() { return DisplayName; }
    }

    /// <summary>
    /// Lists made-up files whose name contains the filter text.
    /// </summary>
    class FileListProvider : IListProvider
    {
        static readonly string[] Names = { "report.txt", "budget.xlsx", "photo.png", "notes.txt", "archive.zip", "slides.pptx", "readme.md", "logo.png" };
        readonly string filter;
        readonly List<object[]> rows = new List<object[]>();
        ListProviderColumns current = GetDefaults();
        AsyncOperationInfo opInfo;

        public FileListProvider(string filter) { this.filter = filter ?? ""; }

        public AsyncOperationInfo AsyncOperationInfo { set { opInfo = value; } }
        public string SortedColumnName { get; private set; }
        public SortOrder SortedOrder { get; private set; }
        public bool IsDataLimited { get { return false; } }

        static ListProviderColumns GetDefaults()
        {
            ListProviderColumns columns = new ListProviderColumns();
            columns.Add(new Column("Kind", "Kind", typeof(int), ListColumnType.Image, 0, true));
            columns.Add(new Column("Name", "Name", typeof(string), ListColumnType.Text, 0, true));
            columns.Add(new Column("Size", "Size", typeof(long), ListColumnType.Text, 0, true));
            columns.Add(new Column("Modified", "Modified", typeof(DateTime), ListColumnType.Text, 0, true));
            columns.Add(new Column("Extension", "Extension", typeof(string), ListColumnType.Text, 0, false));
            for (int i = 0; i < columns.Count; i++)
            {
                columns[i].DisplayIndex = i;
            }
            return columns;
        }

        public void Init()
        {
            rows.Clear();
            for (int i = 0; i < Names.Length; i++)
            {
                if (opInfo != null)
                {
                    // Loading in the background: slow enough to see, and stops when canceled.
                    Thread.Sleep(100);
                    if (opInfo.Canceled)
                    {
                        return;
                    }
                }
                if (Names[i].IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    string ext = Path.GetExtension(Names[i]);
                    rows.Add(new object[] { ext == ".txt" || ext == ".md" ? 0 : ext == ".png" ? 1 : 2, Names[i], 1000L * (i * 37 % 11 + 1) * (i + 1), new DateTime(2024, 1, 1).AddDays(i * 13 % 40), ext });
                }
            }
        }

        public void Clear() { rows.Clear(); }
        public int GetCount() { return rows.Count; }

        public void Sort(string columnName, SortOrder sortOrder)
        {
            int index = GetDefaults().IndexOf(columnName);
            rows.Sort((a, b) => ((IComparable)a[index]).CompareTo(b[index]) * (sortOrder == SortOrder.Descending ? -1 : 1));
            SortedColumnName = columnName;
            SortedOrder = sortOrder;
            Program.Log("Sorted by " + columnName + " " + sortOrder);
        }

        public void SetCurrentColumns(ListProviderColumns columns)
        {
            current = columns;
            Program.Log("Columns: " + Describe(current));
        }

        public static string Describe(ListProviderColumns columns)
        {
            List<string> parts = new List<string>();
            foreach (IListColumn c in columns)
            {
                parts.Add(c.Name + (c.Visible ? "" : "(hidden)") + ":" + c.DisplayIndex + ":" + c.Width);
            }
            return string.Join(", ", parts);
        }

        public ListProviderColumns GetCurrentColumns() { return current; }
        public ListProviderColumns GetDefaultColumns() { return GetDefaults(); }
        public object GetValue(int rowIndex, string columnName) { return rows[rowIndex][GetDefaults().IndexOf(columnName)]; }
        public object GetItem(int rowIndex) { return rows[rowIndex][1]; }
    }

    class FormatProvider : ICellFormatProvider
    {
        public string GetFormattedValue(object data)
        {
            if (data is DateTime)
            {
                return ((DateTime)data).ToString("yyyy-MM-dd");
            }
            if (data is long)
            {
                return ((long)data / 1024.0).ToString("0.0") + " KB";
            }
            return Convert.ToString(data);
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
            strings.Clear();
            if (File.Exists(file))
            {
                strings.AddRange(File.ReadAllLines(file));
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            string[] lines = new string[strings.Count];
            strings.CopyTo(lines, 0);
            File.WriteAllLines(file, lines);
            Program.Log("History saved: " + string.Join(" | ", lines));
        }
    }

    class MainForm : Form
    {
        readonly ApplicationBanner banner = new ApplicationBanner();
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

            banner.Dock = DockStyle.Top;
            banner.InitializeBanner(MakeImage(150, "v1.0", Color.SteelBlue), MakeImage(200, "Valnenix Controls", Color.Navy), MakeFill());

            titleBar.Dock = DockStyle.Top;
            titleBar.Prefix = "Files: ";
            titleBar.Text = "all";

            FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 62 };
            filterBox.Width = 120;
            filterBox.MaxHistoryCount = 3;
            filterBox.IgnoreCase = true;
            filterBox.HistoryProvider = new HistoryProvider();
            filterBox.HistoryProvider.Load();
            filterBox.LoadStrings();
            filterBox.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) { Filter(); } };
            bar.Controls.Add(filterBox);
            AddButton(bar, "Filter", Filter);
            AddButton(bar, "Load async", () => grid.LoadItemsAsync(new FileListProvider(filterBox.Text), formatProvider));
            AddButton(bar, "Clear", () => { grid.ClearGrid(); Program.Log("Cleared, rows " + grid.RowCount); });
            AddButton(bar, "Progress", () => RunOperation(true));
            AddButton(bar, "Modeless", () => RunOperation(false));
            AddButton(bar, "Message", ShowMessage);
            AddButton(bar, "Locations", ShowLocations);
            AddButton(bar, "Feedback", ShowFeedbackUrl);

            grid.Dock = DockStyle.Fill;
            grid.AllowUserToAddRows = false;
            grid.RowHeadersVisible = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.ColumnImageList = new ImageList { TransparentColor = Color.Fuchsia };
            grid.ColumnImageList.Images.Add(MakeImage(16, "", Color.Gray));
            grid.ColumnImageList.Images.Add(MakeImage(16, "", Color.Green));
            grid.ColumnImageList.Images.Add(MakeImage(16, "", Color.Orange));
            grid.LoadItemsCompleted += (s, e) => Log("Loaded " + e.NumberOfItems + " items, rows " + grid.RowCount);
            grid.OpenSelectedItems += (s, e) => Log("Open " + SelectedNames());
            grid.ContextMenuNeeded += (s, e) =>
            {
                e.MenuStrip = new ContextMenuStrip();
                e.MenuStrip.Items.Add("Open " + SelectedNames());
                Program.Log("Context menu for " + SelectedNames());
            };
            grid.Enter += (s, e) => titleBar.SetSelection(true);
            grid.Leave += (s, e) => titleBar.SetSelection(false);

            status.Dock = DockStyle.Bottom;
            status.Height = 36;

            Controls.Add(grid);
            Controls.Add(status);
            Controls.Add(bar);
            Controls.Add(titleBar);
            Controls.Add(banner);
            Load += (s, e) => Filter();
        }

        static void AddButton(Control parent, string text, Action action)
        {
            Button button = new Button { Text = text, AutoSize = true };
            button.Click += (s, e) => action();
            parent.Controls.Add(button);
        }

        static Bitmap MakeFill()
        {
            Bitmap fill = new Bitmap(1, 60);
            for (int y = 0; y < 60; y++)
            {
                fill.SetPixel(0, y, Color.FromArgb(180 - y, 200 - y, 255));
            }
            return fill;
        }

        static Bitmap MakeImage(int width, string text, Color color)
        {
            Bitmap bitmap = new Bitmap(width, width == 16 ? 16 : 60);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.Fuchsia);
                g.FillEllipse(new SolidBrush(color), 0, 0, bitmap.Width - 1, bitmap.Height - 1);
                g.DrawString(text, SystemFonts.DefaultFont, Brushes.White, 20, 22);
            }
            return bitmap;
        }

        void Log(string text)
        {
            status.Text = text;
            Program.Log(text);
        }

        string SelectedNames()
        {
            List<string> names = new List<string>();
            foreach (DataGridViewRow row in grid.SelectedRows)
            {
                names.Add((string)grid.ListProvider.GetItem(row.Index));
            }
            return string.Join(", ", names);
        }

        void Filter()
        {
            using (new WaitCursor())
            {
                filterBox.UpdateHistoryStrings();
                titleBar.Text = filterBox.Text.Length > 0 ? filterBox.Text : "all";
                using (new WaitCursor())
                {
                    grid.LoadItems(new FileListProvider(filterBox.Text), formatProvider);
                }
            }
            Log("Filter '" + filterBox.Text + "': rows " + grid.RowCount + "; history " + string.Join(" | ", ItemsOf(filterBox)));
        }

        static IEnumerable<string> ItemsOf(ComboBox box)
        {
            foreach (object item in box.Items)
            {
                yield return (string)item;
            }
        }

        /// <summary>
        /// Copies the listed files in the background, showing the progress dialog.
        /// </summary>
        void RunOperation(bool modal)
        {
            AsyncOperationInfo op = new AsyncOperationInfo("Copying files", true, AsyncOperationManager.CreateOperation(null), null);
            ProgressReportDialog dialog = new ProgressReportDialog(Path.GetTempPath(), "CopyReport.txt", "Save the report");
            dialog.Modal = modal;
            dialog.SaveReportPathChanged += (s, e) => Program.Log("Report folder " + e.SaveReportPath);
            op.Completed += () => Program.Log(op.Canceled ? "Operation canceled" : "Operation completed");
            new Thread(() => CopyFiles(op)) { IsBackground = true }.Start();
            dialog.ShowDialog(this, op);
            Program.Log(modal ? "Modal dialog closed" : "Modeless dialog shown");
        }

        static void CopyFiles(AsyncOperationInfo op)
        {
            AsyncOperationProgressProvider progress = new AsyncOperationProgressProvider();
            progress.AsyncOperationInfo = op;
            // Waits until the dialog starts the operation.
            progress.CheckHold();
            int id = progress.AddProgress("Preparing", 2, 0, true, ProgressStageType.Marquee);
            Thread.Sleep(1000);
            for (int i = 1; i <= 10 && !progress.Canceled; i++)
            {
                progress.CheckHold();
                Thread.Sleep(700);
                progress.ReportProgress(id, "Copying file " + i + " of 10", i * 10, null, ReportProgressMethod.Post);
                progress.ReportProgress(id, null, i * 10, new ProgressInfoDetail("Copied file " + i + Environment.NewLine), ReportProgressMethod.Send);
            }
            if (progress.Canceled)
            {
                progress.ReportProgress(id, "Canceled", 0, new ProgressInfoDetail("Canceled by the user" + Environment.NewLine), ReportProgressMethod.Send);
            }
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
            using (Form form = new Form { Text = "Server location", ClientSize = new Size(420, 110), FormBorderStyle = FormBorderStyle.FixedDialog })
            {
                ComboBox locations = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(12, 12), Width = 200 };
                Label endpoints = new Label { Location = new Point(12, 42), Size = new Size(400, 30) };
                Button ok = new Button { Text = "OK", Location = new Point(252, 78) };
                Button cancel = new Button { Text = "Cancel", Location = new Point(333, 78) };
                locations.SelectedIndexChanged += (s, e) =>
                {
                    ServerLocation location = ((LocationDetail)locations.SelectedItem).Location;
                    endpoints.Text = ServiceEndpointNameResolver.GetEndpointNameForService(location, false) + "\n" + ServiceEndpointNameResolver.GetEndpointNameForService(location, true);
                };
                locations.DataSource = LocationDetail.GetPossibleLocations();
                form.Controls.AddRange(new Control[] { locations, endpoints, ok, cancel });
                ValnenixDefaultDlg.Setup(form, ok, cancel, false, false, FormStartPosition.CenterParent);
                DialogResult result = form.ShowDialog(this);
                Log("Location " + result + ": " + locations.SelectedItem + " -> " + endpoints.Text.Replace("\n", ", "));
            }
        }

        void ShowFeedbackUrl()
        {
            Uri url = UserFeedbackUrlGenerator.GenerateUrl("http://localhost/feedback?lang=en&version=0", "Contrôls Example", "1.0 β", UserFeedbackUrlGenerator.OperationId.PCEXAboutBox);
            Log("Feedback address: " + url);
        }
    }
}
