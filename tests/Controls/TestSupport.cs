/*
 * Gives the grid tests an in-memory list provider whose columns and rows they can inspect, plus
 * helpers that drive Windows Forms from the test thread. TestListProvider keeps the rows given to
 * its constructor and copies them into a working list on Init; Sort reorders that list and Clear
 * empties it. It records the last sort, the number of Clear calls and any operation object the
 * grid hands it. Ui acts on modal dialogs from a timer, pumps messages until a condition holds,
 * reaches private fields and controls by name, and installs the forms synchronization context for
 * asynchronous loads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using Valnenix.Controls;

namespace Valnenix.Tests.Controls
{
    /// <summary>
    /// A column of the test list providers.
    /// </summary>
    class TestColumn : IListColumn
    {
        /// <summary>
        /// A column starts visible; a null width leaves the choice of width to the grid.
        /// </summary>
        public TestColumn(string name, ListColumnType columnType = ListColumnType.Text, int? width = null)
        {
            Name = name;
            ColumnType = columnType;
            Visible = true;
            Width = width;
        }

        public string DisplayName { get { return Name; } }
        public string Name { get; private set; }
        public Type ValueType { get { return typeof(object); } }
        public ListColumnType ColumnType { get; private set; }
        public int ImageIndex { get { return 0; } }
        public bool Visible { get; set; }
        public int? Width { get; set; }
        public int DisplayIndex { get; set; }

        /// <summary>
        /// MemberwiseClone gives an independent copy here, since every property is a value or a
        /// string.
        /// </summary>
        public object Clone() { return MemberwiseClone(); }
        /// <summary>
        /// Equality goes by name only, so a copy with another width or visibility still equals the
        /// original.
        /// </summary>
        public bool Equals(IListColumn other) { return other != null && other.Name == Name; }
        public override string ToString() { return DisplayName; }
    }

    /// <summary>
    /// Lists rows of (Kind, Name, Size); the Kind column is an image column.
    /// </summary>
    class TestListProvider : IListProvider
    {
        /// <summary>
        /// data keeps the constructor's rows and is never changed. Init copies it into rows, so
        /// each Init brings back the original order.
        /// </summary>
        readonly object[][] data;
        List<object[]> rows = new List<object[]>();
        ListProviderColumns current;

        public TestListProvider(params object[][] data)
        {
            this.data = data;
            current = GetDefaultColumns();
            // The Size column starts hidden, so every test begins with one hidden column.
            current[2].Visible = false;
        }

        /// <summary>
        /// The order of Names gives the position of each value inside a row; Sort and GetValue look
        /// column names up here.
        /// </summary>
        public static string[] Names = { "Kind", "Name", "Size" };
        public int ClearCount;
        public AsyncOperationInfo OperationSeen;

        public AsyncOperationInfo AsyncOperationInfo
        {
            set
            {
                // A null value is ignored, so OperationSeen keeps the last non-null operation.
                if (value != null)
                {
                    OperationSeen = value;
                }
            }
        }

        public string SortedColumnName { get; private set; }
        public SortOrder SortedOrder { get; private set; }
        public bool IsDataLimited { get { return false; } }

        public void Init() { rows = new List<object[]>(data); }
        public void Clear() { ClearCount++; rows.Clear(); }
        public int GetCount() { return rows.Count; }

        public void Sort(string columnName, SortOrder sortOrder)
        {
            int index = Array.IndexOf(Names, columnName);
            // Values are compared through IComparable, and the result is negated for Descending.
            // For Name ascending, the rows b, c, a become a, b, c.
            rows.Sort((a, b) => ((IComparable)a[index]).CompareTo(b[index]) * (sortOrder == SortOrder.Descending ? -1 : 1));
            SortedColumnName = columnName;
            SortedOrder = sortOrder;
        }

        /// <summary>
        /// The object passed in is kept as it is, not copied.
        /// </summary>
        public void SetCurrentColumns(ListProviderColumns columns) { current = columns; }
        public ListProviderColumns GetCurrentColumns() { return current; }

        public ListProviderColumns GetDefaultColumns()
        {
            ListProviderColumns columns = new ListProviderColumns();
            columns.Add(new TestColumn("Kind", ListColumnType.Image));
            columns.Add(new TestColumn("Name", width: 80));
            columns.Add(new TestColumn("Size", width: 60));
            // DisplayIndex follows list position: Kind 0, Name 1, Size 2.
            for (int i = 0; i < columns.Count; i++)
            {
                columns[i].DisplayIndex = i;
            }
            return columns;
        }

        public object GetValue(int rowIndex, string columnName) { return rows[rowIndex][Array.IndexOf(Names, columnName)]; }
        public object GetItem(int rowIndex) { return rows[rowIndex]; }
    }

    static class Ui
    {
        /// <summary>
        /// Runs the action on the first open form that matches, once it is shown, from a timer of
        /// the calling thread, so that it runs inside a modal loop started after this call. If the
        /// action throws, every open form is closed so that the test ends and fails.
        /// </summary>
        public static System.Windows.Forms.Timer WhenShown<T>(Action<T> action, Func<T, bool> match = null) where T : Form
        {
            // A Windows Forms timer ticks on the thread's message loop. Its 50 millisecond ticks
            // therefore keep coming while a modal dialog runs its own loop on that thread.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                // A copy of OpenForms is walked, since the action or the closing of forms can
                // change the collection during the loop.
                foreach (Form form in new List<Form>(Application.OpenForms.Cast<Form>()))
                {
                    T found = form as T;
                    if (found != null && found.Visible && (match == null || match(found)))
                    {
                        // The timer is stopped and disposed before the action runs. The action
                        // therefore runs only once, even if it processes messages itself.
                        timer.Stop();
                        timer.Dispose();
                        try
                        {
                            action(found);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex);
                            foreach (Form open in new List<Form>(Application.OpenForms.Cast<Form>()))
                            {
                                // Setting DialogResult on a form shown modally closes it, which
                                // ends the ShowDialog call waiting in the test.
                                open.DialogResult = DialogResult.Cancel;
                            }
                        }
                        return;
                    }
                }
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// Processes window messages until the condition holds; fails after ten seconds.
        /// </summary>
        public static void PumpUntil(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // The condition is checked before any waiting, so one that already holds returns at
            // once. Otherwise messages are processed every 10 milliseconds.
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > 10000)
                {
                    throw new TimeoutException("condition not reached");
                }
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            // The search covers all nested controls and returns the first match; if there is no
            // match, the index throws.
            return (T)parent.Controls.Find(name, true)[0];
        }

        public static T Field<T>(object owner, string name)
        {
            Type type = owner.GetType();
            // GetField with NonPublic does not return private fields declared by a base class. The
            // loop therefore climbs the base types until one declares the name.
            while (type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic) == null)
            {
                type = type.BaseType;
            }
            return (T)type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// Installs the message-loop synchronization context, as Application.Run does in a program,
        /// until the result is disposed.
        /// </summary>
        public static IDisposable UseFormsContext()
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            // The previous context, which may be null, is put back on Dispose.
            return new Restore(previous);
        }

        class Restore : IDisposable
        {
            readonly SynchronizationContext previous;
            public Restore(SynchronizationContext previous) { this.previous = previous; }
            public void Dispose() { SynchronizationContext.SetSynchronizationContext(previous); }
        }
    }
}
