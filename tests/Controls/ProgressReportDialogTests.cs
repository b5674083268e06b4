/*
 * Drives ProgressReportDialog end to end: a background thread reports progress through an
 * AsyncOperationProgressProvider into an AsyncOperationInfo, while the test shows the dialog and
 * acts on it from callbacks given to Ui.WhenShown. The worker waits for the finish event or a
 * cancel before it completes, so each test decides when the operation ends. Callbacks nest because
 * each step can only run once the dialog reaches the state the step before it waited for, and
 * their predicates describe those states. Each test gets its own temporary folder for saved
 * reports, which Dispose deletes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using Valnenix.Controls;
using Xunit;

namespace Valnenix.Tests.Controls
{
    public class ProgressReportDialogTests : IDisposable
    {
        /// <summary>
        /// A new GUID-named folder for each instance keeps each test's saved reports apart.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Setting finish lets the worker leave its wait loop and complete the operation.
        /// </summary>
        readonly ManualResetEvent finish = new ManualResetEvent(false);
        /// <summary>
        /// Field initializers run before the constructor, so this context is in place when Make
        /// calls AsyncOperationManager.CreateOperation, which captures the synchronization context
        /// that is current at that time.
        /// </summary>
        readonly IDisposable context = Ui.UseFormsContext();
        AsyncOperationInfo op;
        ProgressReportDialog dialog;

        public ProgressReportDialogTests()
        {
            Directory.CreateDirectory(folder);
            Make(true);
        }

        void Make(bool cancelable)
        {
            // Make replaces both the operation and the dialog; a caller must dispose the old
            // dialog first, as the non-cancelable test does.
            op = new AsyncOperationInfo("Copying", cancelable, AsyncOperationManager.CreateOperation(null), null);
            dialog = new ProgressReportDialog(folder, "Report.txt", "Save the report");
        }

        public void Dispose()
        {
            // Setting finish first lets any worker still waiting leave its loop and complete
            // before the dialog is disposed.
            finish.Set();
            dialog.Dispose();
            // The recursive delete also removes any report a test saved.
            Directory.Delete(folder, true);
            context.Dispose();
        }

        /// <summary>
        /// Reports the steps from a worker thread, then waits for finish or a cancel, then
        /// completes.
        /// </summary>
        void StartWorker(int steps)
        {
            new Thread(() =>
            {
                AsyncOperationProgressProvider progress = new AsyncOperationProgressProvider();
                progress.AsyncOperationInfo = op;
                progress.CheckHold();
                // The item starts as a marquee; the first test expects percentages reaching 100 to
                // switch it to a continuous bar.
                int id = progress.AddProgress("start", 2, 0, true, ProgressStageType.Marquee);
                for (int i = 1; i <= steps; i++)
                {
                    progress.CheckHold();
                    // Percentages are i * 100 / steps, for example 25, 50, 75 and 100 for four
                    // steps, so the last step always reaches 100.
                    progress.ReportProgress(id, "step " + i, i * 100 / steps, null, ReportProgressMethod.Post);
                    // A second report with a null status and a detail supplies one report line per
                    // step, sent synchronously.
                    progress.ReportProgress(id, null, 0, new ProgressInfoDetail("line " + i + "\n"), ReportProgressMethod.Send);
                }
                // WaitOne(20) polls, so a cancel from the dialog also ends the wait, with
                // CheckHold honouring any hold in between.
                while (!finish.WaitOne(20) && !progress.Canceled)
                {
                    progress.CheckHold();
                }
                // The dialog's close button reads Close and is enabled only after completion,
                // which is the state Done waits for.
                op.ProgressComplete();
                op.Dispose();
            }) { IsBackground = true }.Start();
        }

        Button Button(Form form, string name) { return Ui.Find<Button>(form, name); }
        string Report { get { return Ui.Find<TextBox>(dialog, "reportTextBox").Text; } }
        /// <summary>
        /// Done is the predicate for the finished state: the close button reads Close and is
        /// enabled.
        /// </summary>
        bool Done(ProgressReportDialog d) { return Button(d, "closeButton").Text == "Close" && Button(d, "closeButton").Enabled; }

        [Fact]
        public void ModalDialogShowsTheWorkersProgressAndTurnsCancelIntoCloseWhenDone()
        {
            string buttonWhileWorking = null, status = null;
            bool saveWhileWorking = true, saveWhenDone = false;
            ProgressBarStyle style = ProgressBarStyle.Marquee;
            StartWorker(4);
            Ui.WhenShown<ProgressReportDialog>(d =>
            {
                buttonWhileWorking = Button(d, "closeButton").Text;
                saveWhileWorking = Button(d, "saveButton").Enabled;
                status = Ui.Find<Label>(d, "statusLabel").Text;
                style = Ui.Find<ProgressControl>(d, "progressControl1").ProgressBarStyle;
                finish.Set();
                Ui.WhenShown<ProgressReportDialog>(d2 =>
                {
                    saveWhenDone = Button(d2, "saveButton").Enabled && Button(d2, "printButton").Enabled;
                    Button(d2, "closeButton").PerformClick();
                }, Done);
            }, d => Report.Contains("line 4"));

            // ShowDialog blocks here while the nested callbacks drive the dialog.
            dialog.ShowDialog(null, op);

            Assert.Equal("Copying", dialog.Text);
            Assert.Equal("Cancel", buttonWhileWorking);
            Assert.False(saveWhileWorking);
            Assert.Equal("step 4", status);
            // A marquee bar reaching 100 is switched to a percentage bar.
            Assert.Equal(ProgressBarStyle.Continuous, style);
            Assert.Equal("line 1\nline 2\nline 3\nline 4\n", Report.Replace("\r\n", "\n"));
            Assert.True(saveWhenDone);
            // ClosedEvent is already set when the modal ShowDialog returns.
            Assert.True(dialog.ClosedEvent.WaitOne(0));
            Assert.False(op.Canceled);
        }

        [Fact]
        public void CancelAsksFirstNoGoesOnAndYesCancels()
        {
            bool canceledAfterNo = true, closeEnabledAfterYes = true;
            StartWorker(1);
            Ui.WhenShown<ProgressReportDialog>(d =>
            {
                // The first cancel prompt is answered with button2 and must leave the operation
                // running; once no prompt is visible, the second prompt is answered with button1,
                // which cancels.
                Ui.WhenShown<CancelDialog>(c =>
                {
                    Button(c, "button2").PerformClick();
                    Ui.WhenShown<ProgressReportDialog>(d2 =>
                    {
                        canceledAfterNo = op.Canceled;
                        Ui.WhenShown<CancelDialog>(c2 => Button(c2, "button1").PerformClick());
                        Button(d2, "closeButton").PerformClick();
                        // Right after a confirmed cancel the close button is disabled until the
                        // worker completes and Done holds.
                        closeEnabledAfterYes = Button(d2, "closeButton").Enabled;
                        Ui.WhenShown<ProgressReportDialog>(d3 => Button(d3, "closeButton").PerformClick(), Done);
                    }, d2 => !Application.OpenForms.OfType<CancelDialog>().Any(f => f.Visible));
                });
                // Clicking the close button while the work runs opens the prompt that the callback
                // above answers.
                Button(d, "closeButton").PerformClick();
            }, d => Report.Length > 0);

            dialog.ShowDialog(null, op);

            Assert.False(canceledAfterNo);
            Assert.True(op.Canceled);
            Assert.False(closeEnabledAfterYes);
            Assert.True(dialog.ClosedEvent.WaitOne(0));
        }

        [Fact]
        public void TheSameDialogShownAgainAsksBeforeClosingOnTheNewOperation()
        {
            StartWorker(1);
            // The first run ends normally; the same dialog then shows a second operation, Moving,
            // whose cancel must still ask first and must leave the first operation uncanceled.
            Ui.WhenShown<ProgressReportDialog>(d => { finish.Set(); Ui.WhenShown<ProgressReportDialog>(d2 => d2.Close(), Done); });
            dialog.ShowDialog(null, op);
            AsyncOperationInfo first = op;
            op = new AsyncOperationInfo("Moving", true, AsyncOperationManager.CreateOperation(null), null);
            // Resetting finish makes the second worker wait again instead of completing at once.
            finish.Reset();
            StartWorker(1);
            Ui.WhenShown<ProgressReportDialog>(d =>
            {
                Ui.WhenShown<CancelDialog>(c => Button(c, "button1").PerformClick());
                Button(d, "closeButton").PerformClick();
                Ui.WhenShown<ProgressReportDialog>(d2 => Button(d2, "closeButton").PerformClick(), Done);
            }, d => d.Text == "Moving");

            dialog.ShowDialog(null, op);

            Assert.False(first.Canceled);
            Assert.True(op.Canceled);
        }

        [Fact]
        public void ANonCancelableOperationKeepsTheDialogOpenUntilDone()
        {
            // The dialog from the constructor is disposed before Make replaces it with one for a
            // non-cancelable operation.
            dialog.Dispose();
            Make(false);
            bool closeEnabled = true, stillShown = false;
            StartWorker(1);
            Ui.WhenShown<ProgressReportDialog>(d =>
            {
                closeEnabled = Button(d, "closeButton").Enabled;
                // Closing the form while the operation runs is refused, so it stays visible.
                d.Close();
                stillShown = d.Visible;
                finish.Set();
                Ui.WhenShown<ProgressReportDialog>(d2 => Button(d2, "closeButton").PerformClick(), Done);
            }, d => Report.Length > 0);

            dialog.ShowDialog(null, op);

            Assert.False(closeEnabled);
            Assert.True(stillShown);
        }

        [Fact]
        public void ModelessDialogReturnsAtOnceAndSignalsWhenClosed()
        {
            // When not modal, ShowDialog returns at once, so the test pumps messages itself until
            // Done and then until ClosedEvent is set.
            dialog.Modal = false;
            StartWorker(2);

            dialog.ShowDialog(null, op);

            Assert.True(dialog.Visible);
            Assert.False(dialog.ClosedEvent.WaitOne(0));
            finish.Set();
            Ui.PumpUntil(() => Done(dialog));
            Assert.Contains("line 2", Report);
            Button(dialog, "closeButton").PerformClick();
            Ui.PumpUntil(() => dialog.ClosedEvent.WaitOne(0));
        }

        /// <summary>
        /// Answers the save dialog with the path, and the overwrite question (if any) with the answer.
        /// </summary>
        void AnswerSave(string path, DialogResult overwrite)
        {
            // The answers are queued before the save button is clicked, because that click does
            // not return until the save dialog closes.
            Ui.WhenShown<Form>(save =>
            {
                // The file name box is the combo box whose text ends in .txt.
                save.Controls.OfType<ComboBox>().First(c => c.Text.EndsWith(".txt")).Text = path;
                // None expects no overwrite question, No must leave the file as it was, and Yes
                // overwrites it.
                if (overwrite == DialogResult.No)
                {
                    Ui.WhenShown<Form>(box =>
                    {
                        box.DialogResult = DialogResult.No;
                        // The save dialog stays open: leave it.
                        Ui.WhenShown<Form>(again => again.Controls.OfType<Button>().First(b => b.Text == "Cancel").PerformClick(), f => f.Text == "Save the report" && !Application.OpenForms.Cast<Form>().Any(g => g.Text == "File Exists"));
                    }, f => f.Text == "File Exists");
                }
                else if (overwrite == DialogResult.Yes)
                {
                    Ui.WhenShown<Form>(box => box.DialogResult = DialogResult.Yes, f => f.Text == "File Exists");
                }
                ((Button)save.AcceptButton).PerformClick();
            }, f => f.Text == "Save the report");
        }

        [Fact]
        public void SaveWritesTheReportAsUtf16AndAsksBeforeOverwriting()
        {
            string path = Path.Combine(folder, "Report.txt");
            string savedPath = null;
            byte[] first = null;
            string afterNo = null;
            // savedPath records the folder that the dialog reports after a save.
            dialog.SaveReportPathChanged += (s, e) => savedPath = e.SaveReportPath;
            StartWorker(2);
            // Setting finish before showing lets the worker complete, so saving starts in the Done
            // state.
            finish.Set();
            Ui.WhenShown<ProgressReportDialog>(d =>
            {
                AnswerSave(path, DialogResult.None);
                Button(d, "saveButton").PerformClick();
                // Each save click returns only after its dialogs are answered, so the file can be
                // read right after it.
                first = File.ReadAllBytes(path);

                // Writing old makes the file exist, so the next save asks before overwriting.
                File.WriteAllText(path, "old");
                AnswerSave(path, DialogResult.No);
                Button(d, "saveButton").PerformClick();
                afterNo = File.ReadAllText(path);

                AnswerSave(path, DialogResult.Yes);
                Button(d, "saveButton").PerformClick();
                Button(d, "closeButton").PerformClick();
            }, Done);

            // A failed save shows an error box: answer it, so that the test fails instead of waiting.
            System.Windows.Forms.Timer failure = Ui.WhenShown<Form>(box => box.DialogResult = DialogResult.OK, f => f.Text == "Unable to Save Report");

            dialog.ShowDialog(null, op);

            failure.Dispose();
            Assert.Equal(folder, savedPath);
            // 0xFF 0xFE is the UTF-16 little-endian byte order mark, and the remaining bytes
            // decode with Encoding.Unicode to the report text.
            Assert.Equal(new byte[] { 0xFF, 0xFE }, first.Take(2).ToArray());
            Assert.Equal(Report, Encoding.Unicode.GetString(first, 2, first.Length - 2));
            Assert.Equal("old", afterNo);
            // The overwrite confirmed with Yes writes the same bytes as the first save.
            Assert.Equal(first, File.ReadAllBytes(path));
        }

        [Fact]
        public void PrintingPagesTheReportAndStartsAgainAtPageOne()
        {
            TextBox report = Ui.Find<TextBox>(dialog, "reportTextBox");
            report.Text = string.Join(Environment.NewLine, Enumerable.Range(1, 150).Select(i => "line " + i));
            // The print handler and its reader are private, so the test reaches them through
            // reflection and feeds pages with a 650 by 900 margin area, drawn on a bitmap.
            PrintDocument document = Ui.Field<PrintDocument>(dialog, "printDocument1");
            FieldInfo reader = typeof(ProgressReportDialog).GetField("reportReader", BindingFlags.Instance | BindingFlags.NonPublic);
            MethodInfo printPage = typeof(ProgressReportDialog).GetMethod("printDocument1_PrintPage", BindingFlags.Instance | BindingFlags.NonPublic);

            for (int run = 0; run < 2; run++)
            {
                // A fresh reader for each run acts as a new print job over the same text.
                reader.SetValue(dialog, new StringReader(report.Text));
                int pages = 0;
                float lineHeight = 0;
                bool more = true;
                while (more)
                {
                    using (Bitmap page = new Bitmap(850, 1100))
                    using (Graphics g = Graphics.FromImage(page))
                    {
                        // The line height is measured with the report's font to work out how many
                        // lines a 900-pixel-high page area takes.
                        lineHeight = g.MeasureString("line", report.Font, 650).Height;
                        PrintPageEventArgs e = new PrintPageEventArgs(g, new Rectangle(100, 100, 650, 900), new Rectangle(0, 0, 850, 1100), null);
                        printPage.Invoke(dialog, new object[] { document, e });
                        more = e.HasMorePages;
                        pages++;
                    }
                }
                // Peek returning -1 shows that the reader was read to its end.
                Assert.Equal(-1, ((StringReader)reader.GetValue(dialog)).Peek());
                // For example, a line height of 20 gives 45 lines per page, and (150 + 44) / 45 =
                // 4 pages, which is the ceiling of 150 / 45.
                int linesPerPage = (int)Math.Ceiling(900f / lineHeight);
                Assert.Equal((150 + linesPerPage - 1) / linesPerPage, pages);
                // pageNumber is back at 1 after the last page, so the second run must start again
                // at page one.
                Assert.Equal(1, Ui.Field<int>(dialog, "pageNumber"));
            }
        }
    }
}
