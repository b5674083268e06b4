using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using Valnenix.Diagnostics;
using Valnenix.IO;

using Valnenix.Controls.Properties;

namespace Valnenix.Controls
{
    /// <summary>
    /// Valnenix ProgressReport Dialog
    /// </summary>
    public class ProgressReportDialog : System.Windows.Forms.Form
    {
        #region Windows definitions for closing form

        /// <summary>
        /// Menu constants.
        /// </summary>
        [DllImport("User32", CharSet = CharSet.Auto, ExactSpelling = false)]
        static extern int RemoveMenu(IntPtr hMenu, int nPosition, int wFlags);

        [DllImport("User32", CharSet = CharSet.Auto, ExactSpelling = false)]
        static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("User32", CharSet = CharSet.Auto, ExactSpelling = false)]
        static extern int GetMenuItemCount(IntPtr hWnd);

        private const int MF_BYPOSITION = 0x00000400;

        #endregion

        #region Class Members
        /// <summary>
        /// Object representing the async operation we are monitoring.
        /// </summary>
        IAsyncOperation opInfo;

        /// <summary>
        /// The ProgressInfo object that is bound to this control.
        /// -- Currently supports only one
        /// </summary>
        ProgressInfo progInfo = null;

        /// <summary>
        /// Set to Working by each ShowDialog call.
        /// </summary>
        private ProcessState state;
        /// <summary>
        /// Starts unsignaled. It is reset on each ShowDialog call and set in FormClosed, so a
        /// waiting thread resumes only when this showing of the dialog has closed.
        /// </summary>
        ManualResetEvent closed = new ManualResetEvent(false);
        private bool modal = true;

        // Dialog that pops up when asking whether to cancel the operation.
        CancelDialog cancelDialog;

        // Reader over the report text being printed.
        private StringReader reportReader;

        // Current page number of the printed report.
        private int pageNumber = 1;

        #endregion

        #region Event Definitions

        ///<summary>
        /// Event handler for handling changes to the directory into which report being saved.
        ///</summary>
        public event EventHandler<SaveReportPathChangedEventArgs> SaveReportPathChanged = null;

        #endregion

        /// <summary>
        /// Construct a new <see cref="ProgressReportDialog"/>
        /// </summary>
        /// <param name="defaultSavePath">The default path for a file save.</param>
        /// <param name="reportFilename">The default report filename for save.</param>
        /// <param name="saveReportTitle">The the save report dialog title displayed bt windows.</param>
        public ProgressReportDialog(string defaultSavePath, string reportFilename, string saveReportTitle)
        {
            // Must run first because it creates saveTextReportDialog, which the following lines
            // configure.
            InitializeComponent();

            // Set the original directory in which to save the text report.
            SetDefaultSavePath(defaultSavePath);
            // Replaces the designer default "CopyReport.txt" even when reportFilename is empty,
            // unlike DefaultReportName, which ignores empty values.
            saveTextReportDialog.FileName = reportFilename;
            saveTextReportDialog.Title = saveReportTitle;
        }

        /// <summary>
        /// Displays dialog to represent <see cref="IAsyncOperation"/> progress.
        /// </summary>
        public void ShowDialog(IWin32Window owner, IAsyncOperation opInfo)
        {
            // The operation is required because the handlers, the title and the close logic all
            // dereference it.
            if ( opInfo == null )
            {
                throw new ArgumentNullException("opInfo");
            }

            this.opInfo = opInfo;
            // A dialog shown again starts working on the new operation, with no progress item bound.
            this.state = ProcessState.Working;
            this.progInfo = null;
            // The handlers are attached before Set starts the operation so that no early progress
            // or completion event is missed. They are detached again in ProgressDialog_FormClosed.
            this.opInfo.ProgressAdded +=opInfo_ProgressAdded;
            this.opInfo.ProgressUpdated += opInfo_ProgressUpdated;
            this.opInfo.Completed += opInfo_Completed;

            this.Text = this.opInfo.Title;

            // Only the first progress item is bound. A later item that arrives through
            // ProgressAdded is ignored by LoadProgressInfo once one is bound.
            if ( (this.opInfo.ProgressInfo != null) &&
                 ( this.opInfo.ProgressInfo.Count > 0 ) )
            {
                LoadProgressInfo(this.opInfo.ProgressInfo[0]);
            }

            // Clears a signal left by an earlier close, so that the same dialog instance can be
            // shown again and waiters block until it closes again.
            this.closed.Reset();

            if ( this.modal )
            {
                this.SetControlsState(true);

                // The operation must be started before ShowDialog, because ShowDialog does not
                // return until the form is closed.
                this.opInfo.Set();
                this.ShowDialog(owner);
            }
            else
            {
                // The designer hides the icon and taskbar entry. A modeless dialog turns them on
                // so that the user can find it again.
                this.ShowIcon = true;
                this.ShowInTaskbar = true;

                this.DisableCloseBox();
                this.SetControlsState(true);

                // The form is shown before the operation starts, so the window exists when the
                // first progress events arrive.
                Show(owner);
                this.opInfo.Set();
            }
        }

        /// <summary>
        /// Event raiser for the <see cref="SaveReportPathChanged"/>
        ///</summary>
        /// <param name="args">The event arguments.</param>
        protected virtual void OnSaveReportPathChanged(SaveReportPathChangedEventArgs args)
        {
            if (SaveReportPathChanged != null)
            {
                SaveReportPathChanged(this, args);
            }
        }

        /// <summary>
        /// Sets the default save path for the dialog.
        /// </summary>
        /// <param name="defaultSavePath"></param>
        private void SetDefaultSavePath(string defaultSavePath)
        {
            // Falls back to the user's documents folder when no path is given or the directory no
            // longer exists.
            if (!String.IsNullOrEmpty(defaultSavePath) && Directory.Exists(defaultSavePath))
            {
                this.saveTextReportDialog.InitialDirectory = defaultSavePath;
            }
            else
            {
                this.saveTextReportDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            }
        }

        /// <summary>
        /// Hook for suppressing the dialog close "x" for the modeless progress dialog.
        /// </summary>
        private void DisableCloseBox()
        {
        }

        /// <summary>
        /// Initializes the dialog with the first set of ProgressInfo.
        /// </summary>
        /// <param name="info"></param>
        private void LoadProgressInfo(ProgressInfo info)
        {
            const string METHOD_NAME = "ProgressReportDialog.LoadProgressInfo";
            Logger.MethodStart(METHOD_NAME);

            // Only the first call binds a progress item. Later calls leave the display unchanged.
            if ( null == progInfo )
            {
                progInfo = info;
                
                progressControl1.SetStatusLineCount(progInfo.StatusLineCount);
                progressControl1.SetStatus(progInfo.Status);
                progressControl1.SetPercentageComplete(progInfo.PercentageComplete);
                progressControl1.SetProgressStyle(progInfo.ProgressStageType);
                this.Invalidate();
            }
            Logger.MethodEnd(METHOD_NAME);
        }

        /// <summary>
        /// Facilitates the canceling of a process with user confirmation.
        /// </summary>
        private void CancelOperation()
        {
            const string METHOD_NAME = "ProgressReportDialog.CancelOperation";
            Logger.MethodStart(METHOD_NAME);

            // Hold blocks the operation at its CheckHold points while the user decides. The
            // finally block always releases it, even if the prompt throws.
            try
            {
                // Allow the user to reconsider the decision to cancel while the
                // cancel operation is in transition.
                opInfo.Hold();

                // Instantiate cancel confirmation dialog box in response to user canceling.
                cancelDialog = new CancelDialog();

                // Ask user for confirmation of cancel. The prompt is disposed as soon as it answers.
                DialogResult answer = cancelDialog.ShowDialog(this);
                cancelDialog.Dispose();
                if (answer == DialogResult.Yes)
                {
                    // The wait cursor stays until the finally block restores the default cursor.
                    this.Cursor = Cursors.WaitCursor;

                    // Re-draw this form to ensure the the "Please Wait" is displayed.
                    Application.DoEvents();

                    // Cleared only on the Yes path. After a No answer the field keeps the disposed
                    // dialog.
                    cancelDialog = null;

                    // Cancel operation is confirmed, cancel and change state.
                    if (ProcessState.Working == state)
                    {
                        opInfo.Cancel();
                        // The button stays disabled until CompleteOperation re-enables it as
                        // Close.
                        closeButton.Enabled = false;
                        // Canceled lets ProgressReportDialog_FormClosing allow the form to close.
                        state = ProcessState.Canceled;
                    }
                }
            }
            finally
            {
                this.Cursor = Cursors.Default;

                // Operation on allowing canceling operation is complete.
                opInfo.Release();

                Logger.MethodEnd(METHOD_NAME);
            }
        }

        /// <summary>
        /// Facilitates completing a process only when cancel is not active.
        /// </summary>
        private void CompleteOperation()
        {
            const string METHOD_NAME = "ProgressReportDialog.CompleteOperation";
            Logger.MethodStart(METHOD_NAME);

            // Indicate that the operation has completed.
            this.state = ProcessState.Finished;
            // Enables Print and Save and turns the Cancel button into Close.
            SetControlsState(false);

            Logger.MethodEnd(METHOD_NAME);
        }

        /// <summary>
        /// Set the state of the Print, Save, Cancel Buttons
        /// </summary>
        /// <param name="working">True indicates the button state that indicates that an operation is
        /// in progress and that it can be canceled; False indicates that no operation is in
        /// progress.</param>
        private void SetControlsState(bool working)
        {
            // When working, Print and Save buttons are disabled.  When there is no work in progress,
            // the buttons are available to print or save the report.
            this.printButton.Enabled = !working;
            this.saveButton.Enabled = !working;

            // Set the button label for the cancel button.  At the start of the operation, the button
            // provides that option to Cancel; when the operation is completed or stopped the button
            // label is Close.
            if (this.opInfo.Cancelable)
            {
                // Cancelable operations keep the button enabled while working, so that it can be
                // used to cancel.
                this.closeButton.Text = working ? Resources.STR_CANCEL_BUTTON_TEXT : Resources.STR_CLOSE_BUTTON_TEXT;
                if (!working)
                {
                    // Re-enables the button that CancelOperation disabled after a confirmed
                    // cancel.
                    this.closeButton.Enabled = true;
                }
            }
            else
            {
                // With nothing to cancel, the button is unusable until the work ends.
                this.closeButton.Enabled = !working;
            }
        }

        /// <summary>
        /// Save the report text to a file.
        /// </summary>
        /// <remarks>
        /// Note:  Any exceptions that occur in this method are unexpected, and handled as
        /// a general exception.
        /// </remarks>
        private void SaveTextReport()
        {
            const string METHOD_NAME = "ProgressReportDialog.SaveTextReport";
            Logger.MethodStart(METHOD_NAME);

            // The previous cursor is restored in the finally block whatever happens.
            Cursor currentCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            string selectedPath = null;

            try
            {
                if (DialogResult.OK == this.saveTextReportDialog.ShowDialog(this))
                {
                    selectedPath = this.saveTextReportDialog.FileName;

                    // Keeps the text before the last directory separator. For example,
                    // "C:\Reports\job.txt" gives "C:\Reports" on Windows.
                    string reportDirectory = selectedPath.Substring(0, selectedPath.LastIndexOf(Path.DirectorySeparatorChar));

                    // Raised before the write, so listeners learn the chosen directory even if
                    // writing then fails.
                    this.OnSaveReportPathChanged(new SaveReportPathChangedEventArgs(reportDirectory));

                    // FileMode.Create truncates an existing file. Overwriting was already
                    // confirmed in saveTextReportDialog_FileOk, because the designer turns
                    // OverwritePrompt off.
                    using (FileStream fs = new FileStream(selectedPath, FileMode.Create))
                    {
                        // Encoding.Unicode writes UTF-16 little-endian text preceded by a byte
                        // order mark.
                        using (StreamWriter w = new StreamWriter(fs, Encoding.Unicode))
                        {
                            // Copy the report text to the file.
                            w.Write(this.reportTextBox.Text);
                        }
                    }
                }
            }
            catch (Exception ex)  // This is not expected to occur.
            {
                Logger.Write(String.Format("{0}: Error saving file {1}\r\n\t{2}", METHOD_NAME, selectedPath, ex.Message),
                    System.Diagnostics.TraceLevel.Error);
                MessageBox.Show(this, Resources.STR_UNABLE_TO_SAVE_REPORT_MSG,
                    Resources.STR_UNABLE_TO_SAVE_REPORT_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);

                if (FileUtilities.FileExists(selectedPath))
                {
                    FileUtilities.DeleteFile(selectedPath);
                }
            }
            finally
            {
                Cursor.Current = currentCursor;
                Logger.MethodEnd(METHOD_NAME);
            }
        }

        /// <summary>
        /// Print the text being displayed in the text window.
        /// </summary>
        private void PrintTextReport()
        {
            const string METHOD_NAME = "ProgressReportDialog.PrintTextReport";

            Logger.MethodStart(METHOD_NAME);

            // This will get the print area from the page setup dialog
            this.printDialog1.Document = this.printDocument1;

            // Get the text being displayed by the log.
            String logText = this.reportTextBox.Text;

            // Create a new text report with the contents of the log.
            reportReader = new StringReader(logText);

            // Invoke the print dialog.
            if (printDialog1.ShowDialog() == DialogResult.OK)
            {
                // Print raises PrintPage once per page until HasMorePages is false. Every page
                // continues from the reader created above, so each print starts at the top of the
                // report.
                printDocument1.Print();
            }

            Logger.MethodEnd(METHOD_NAME);
        }

        /// <summary>
        /// Return resources to the system if they have not already be released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Public properties
        /// <summary>
        /// Gets or sets the flag indicating if the dialog should be shown modally.  If set to true,
        /// the dialog will not return until the operation has completed.  If set to false, ShowDialog
        /// will return immediately and the user must wait for a notification that the operation
        /// has completed.  The default is modal behavior.
        /// </summary>
        public bool Modal
        {
            get
            {
                return this.modal;
            }
            set
            {
                // Read by ShowDialog(owner, opInfo), so it must be set before that call.
                this.modal = value;
            }
        }

        /// <summary>
        /// Gets the event that is signaled when dialog is closed.
        /// </summary>
        public ManualResetEvent ClosedEvent
        {
            get
            {
                // Modeless callers wait on this event. It is set in FormClosed and reset on each
                // ShowDialog.
                return this.closed;
            }
        }

        /// <summary>
        /// Set the default save dialog file name.
        /// </summary>
        public string DefaultReportName
        {
            set
            {
                // Null or empty values are ignored, so the previous file name stays.
                if (!String.IsNullOrEmpty(value))
                {
                    this.saveTextReportDialog.FileName = value;
                }
            }
        }

        /// <summary>
        /// Gets/sets the print page header.  If no value is set, the default page header
        /// from the resources is printed.
        /// </summary>
        private string printPageHeader = null;
        public string PrintPageHeader
        {
            get { return this.printPageHeader; }
            // Only null selects the resource header. An empty string prints an empty header.
            set  { this.printPageHeader = value; }
        }

        #endregion

        #region Event Listeners
        /// <summary>
        /// Event handler to initially display progress information.
        /// </summary>
        void opInfo_ProgressAdded(object sender, ProgressAddedEventArgs e)
        {
            LoadProgressInfo(e.ProgressInfo);
        }

        /// <summary>
        /// Event handler for updating progress information display.
        /// </summary>
        /// <remarks>
        /// This is an event call back.  If this routine invokes any methods on a control
        /// that belongs to a thread other than UI this will generate a cross thread operation
        /// error at runtime.
        /// </remarks>
        void opInfo_ProgressUpdated(object sender, ProgressUpdatedEventArgs e)
        {
            // Updates for progress items other than the bound one are ignored.
            if ( e.Id == progInfo.Id )
            {
                // An update with detail only appends report text. Its status and percentage are
                // not applied.
                if (e.Detail != null)
                {
                    // Append the text to the report.
                    this.reportTextBox.AppendText(e.Detail.Detail);
                }
                else
                {
                    if (e.Status != null)
                    {
                        this.progressControl1.SetStatus(e.Status);
                    }

                    // Do not display progress as 100% complete.  The next operation
                    // reports progress greater than this and will not cause event to
                    // be lost in asyn UI and the status message will remain at 100%
                    // complete until the operations is complete.
                    if ( ( e.PercentageComplete == 100 ) &&
                         (this.progressControl1.ProgressBarStyle == ProgressBarStyle.Marquee) )
                         
                    {
                        // A marquee bar does not show a value, so at 100 the style is switched to
                        // percentage before the value is set.
                        this.progressControl1.SetProgressStyle(ProgressStageType.Percentage);
                    }

                    this.progressControl1.SetPercentageComplete(e.PercentageComplete);
                }
            }
        }

        /// <summary>
        /// Event handler for processing completion notification.
        /// </summary>
        void opInfo_Completed()
        {
            CompleteOperation();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Form closing event handler for understanding the state of the ProgressDialog and to
        /// properly cancel any operation in process.
        /// </summary>
        private void ProgressReportDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only the Working state can block closing. A finished or canceled operation closes
            // freely.
            if (ProcessState.Working == this.state)
            {
                if (this.opInfo.Cancelable)
                {
                    CancelOperation();

                    // If an operation is being canceled, do not release the closed
                    // event until it completes.
                    if (this.state != ProcessState.Canceled)
                    {
                        // The user declined to cancel, so the operation continues and the dialog
                        // stays open.
                        e.Cancel = true;
                    }
                }
                else
                {
                    // The operation cannot be canceled, so keep the dialog open.
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Event listener for the dialog close event.
        /// </summary>
        private void ProgressDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Release the form detail event handlers.
            this.opInfo.ProgressUpdated -= opInfo_ProgressUpdated;
            // Handlers are detached before the event is signaled, so waiters resume with no
            // further callbacks into this form.
            this.opInfo.ProgressAdded -= opInfo_ProgressAdded;
            this.opInfo.Completed -= opInfo_Completed;

            // Signal any listening thread that this progress dialog is closing.
            this.closed.Set();
        }

        /// <summary>
        /// Event listener for the close button click event.
        /// </summary>
        private void closeButton_Click(object sender, EventArgs e)
        {
            // On a close button click while the operation is incomplete, cancel was requested.
            if ((ProcessState.Working == this.state) && (this.opInfo.Cancelable))
            {
                // While working, a click on a non-cancelable operation does nothing.
                CancelOperation();
                // Operation was completed.
            }
            else if (ProcessState.Working != this.state)
            {
                // Close still passes through FormClosing, which allows it because the operation is
                // not working.
                this.Close();
            }
        }

        /// <summary>
        /// Event listener for the save button.
        /// </summary>
        private void saveButton_Click(object sender, EventArgs e)
        {
            SaveTextReport();
        }

        /// <summary>
        /// Event listener for the print button.
        /// </summary>
        private void printButton_Click(object sender, EventArgs e)
        {
            PrintTextReport();
        }

        /// <summary>
        /// Replaces the built-in overwrite prompt, which the designer turns off. No is the default
        /// button, so pressing Enter keeps the existing file.
        /// </summary>
        private void saveTextReportDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            const string METHOD_NAME = "ProgressReportDialog::saveTextReportDialog_FileOk";

            try
            {
                SaveFileDialog saveFileDialog = sender as SaveFileDialog;

                // Check for existence of file and prompt before file can be overwritten.
                if ((saveFileDialog != null) && File.Exists(saveFileDialog.FileName))
                {
                    if (MessageBox.Show(String.Format(Resources.STR_FILE_EXISTS_ERR_FORMAT, saveFileDialog.FileName),
                        Resources.STR_FILE_EXISTS_CAPTION, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation,
                        MessageBoxDefaultButton.Button2) == DialogResult.No)
                    {
                        // Keeps the save dialog open so that the user can choose another name.
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // The validation should prevent an InvalidArgumentException being thrown when
                // the form is submitted.  The user should never see this message.
                Logger.Write(String.Format("{0} - {1}", METHOD_NAME, ex.Message));

                MessageBox.Show(Resources.STR_INVALID_FILE_NAME_MSG, Resources.STR_INVALID_FILE_NAME_CAPTION,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Keeps the save dialog open after an unusable file name.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Event listener for the print button on the report window following user submit from report
        /// print dialog.
        /// </summary>
        private void printDocument1_PrintPage(object sender, PrintPageEventArgs e)
        {
            string line = null;

            // Sets up the print font.
            Font printFont = this.reportTextBox.Font;
            SolidBrush brush = new SolidBrush(Color.Black);

            // Calculate the font height.
            float fontHeight = printFont.GetHeight(e.Graphics);

            // Margins
            int leftMargin, rightMargin, topPrintPagePosition, bottomPagePrintPosition, horizontalClearance, verticalClearance;

            // Print area rectangles.
            RectangleF headerRect, footerRect;

            // Define two print rectangles for the paper layout - one for the header and footer.
            // The body of the report is printed beginning at the "y" value of the header rectangle ( top ).

            // Margin calculations


            // Get total page width and center the printable area
            horizontalClearance = (e.PageBounds.Width - e.MarginBounds.Width) / 2;

            // Get total page height and center the printable area
            verticalClearance = (e.PageBounds.Height - e.MarginBounds.Height) / 2;

            // The margins are recentred symmetrically. For example, with PageBounds 850 x 1100 and
            // MarginBounds 650 x 900, the clearances are 100, so the body spans x 100 to 750 and y
            // 100 to 1000.
            leftMargin = e.PageBounds.Left + horizontalClearance;
            rightMargin = e.PageBounds.Right - horizontalClearance;
            topPrintPagePosition = e.PageBounds.Top + verticalClearance;
            bottomPagePrintPosition = e.PageBounds.Bottom - verticalClearance;

            // Calculate the starting point and bounding areas for the page header and footer.

            // Start here at top.
            float yPosition = topPrintPagePosition;

            // Layout for header and footer.
            float headerHeight = verticalClearance;
            // Header and footer fill the top and bottom clearance bands. In the example above
            // these are y 0 to 100 and y 1000 to 1100.
            float footerHeight = verticalClearance;

            // Header rectangle (where header is written).
            headerRect = new RectangleF(new PointF(leftMargin, e.PageBounds.Top), new SizeF(rightMargin - leftMargin, headerHeight));

            // Footer rectangle (where footer is written).
            footerRect = new RectangleF(new PointF(leftMargin, bottomPagePrintPosition), new SizeF(rightMargin - leftMargin, footerHeight));

            // Format the paper header and footer to be centered.
            StringFormat paperStringFormat = new StringFormat();
            // Centred both horizontally and vertically inside their bands.
            paperStringFormat.Alignment = StringAlignment.Center;
            paperStringFormat.LineAlignment = StringAlignment.Center;

            // Print the page header.
            e.Graphics.DrawString((printPageHeader == null) ? Resources.STR_PROGRESS_REPORT_PAGE_HEADER : printPageHeader,
                printFont, brush, headerRect, paperStringFormat);

            // Print the page footer.
            e.Graphics.DrawString(String.Format(Resources.STR_PROGRESS_REPORT_PAGE_FOOTER_FMT, pageNumber),
                printFont, brush, footerRect, paperStringFormat);

            //Print each line of the report
            while ((yPosition < bottomPagePrintPosition) && ((line = reportReader.ReadLine()) != null))
            {
                // The width is bounded by the margins, so a long line wraps and its measured
                // height covers every wrapped row. Blank lines are measured from sample text so
                // that they still take one line of height.
                SizeF measure;

                // Specify where to print.
                if (line.Length > 0)
                {
                    // Center one line at a time. Measurement for proper centering needs to occur
                    // for each report line so that pre-formatted text will maintain it's own padding.
                    measure = e.Graphics.MeasureString(line, printFont, rightMargin - leftMargin);
                }
                else
                {
                    // Measure line to determine height of text and use it "graphically" to print a
                    // blank line.
                    measure = e.Graphics.MeasureString("test string", printFont, rightMargin - leftMargin);
                }

                // Print the line to the page.
                e.Graphics.DrawString(line, printFont, brush, new RectangleF(new PointF(leftMargin, yPosition), measure));

                // The next line is drawn at yPosition. The loop checks it before
                // ReadLine, so no line is consumed once the page is full.
                yPosition += measure.Height;
            }

            // If there are more lines, print another page; reset the detail page number.
            if (line != null)
            {
                // line is null only when the reader ran out. Stopping for lack of space leaves the
                // last printed line here.
                e.HasMorePages = true;
                this.pageNumber += 1;
            }
            else
            {
                // No lines left to print.
                e.HasMorePages = false;

                // Reset the page print number.
                this.pageNumber = 1;
            }

            // Dispose...
            brush.Dispose();
        }
        #endregion

        #region Windows Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.TextBox reportTextBox;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button printButton;
        private Valnenix.Controls.ProgressControl progressControl1;
        private System.Windows.Forms.SaveFileDialog saveTextReportDialog;
        private System.Windows.Forms.PrintDialog printDialog1;
        private System.Drawing.Printing.PrintDocument printDocument1;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressReportDialog));
            this.closeButton = new System.Windows.Forms.Button();
            this.reportTextBox = new System.Windows.Forms.TextBox();
            this.saveButton = new System.Windows.Forms.Button();
            this.printButton = new System.Windows.Forms.Button();
            this.saveTextReportDialog = new System.Windows.Forms.SaveFileDialog();
            this.printDialog1 = new System.Windows.Forms.PrintDialog();
            this.printDocument1 = new System.Drawing.Printing.PrintDocument();
            this.progressControl1 = new Valnenix.Controls.ProgressControl();
            this.SuspendLayout();
            // 
            // closeButton
            // 
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.Name = "closeButton";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // reportTextBox
            // 
            resources.ApplyResources(this.reportTextBox, "reportTextBox");
            this.reportTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.reportTextBox.Name = "reportTextBox";
            this.reportTextBox.ReadOnly = true;
            // 
            // saveButton
            // 
            resources.ApplyResources(this.saveButton, "saveButton");
            this.saveButton.Name = "saveButton";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // printButton
            // 
            resources.ApplyResources(this.printButton, "printButton");
            this.printButton.Name = "printButton";
            this.printButton.UseVisualStyleBackColor = true;
            this.printButton.Click += new System.EventHandler(this.printButton_Click);
            // 
            // saveTextReportDialog
            // 
            this.saveTextReportDialog.FileName = "CopyReport.txt";
            resources.ApplyResources(this.saveTextReportDialog, "saveTextReportDialog");
            this.saveTextReportDialog.OverwritePrompt = false;
            this.saveTextReportDialog.RestoreDirectory = true;
            this.saveTextReportDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.saveTextReportDialog_FileOk);
            // 
            // printDocument1
            // 
            this.printDocument1.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument1_PrintPage);
            // 
            // progressControl1
            // 
            resources.ApplyResources(this.progressControl1, "progressControl1");
            this.progressControl1.Name = "progressControl1";
            this.progressControl1.TabStop = false;
            // 
            // ProgressReportDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.progressControl1);
            this.Controls.Add(this.printButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.reportTextBox);
            this.Controls.Add(this.closeButton);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressReportDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ProgressDialog_FormClosed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ProgressReportDialog_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Represents the state of the operation.
        /// </summary>
        internal enum ProcessState
        {
            /// <summary>
            /// Must stay first (value 0) because the state field relies on its default value.
            /// </summary>
            Working,
            Canceled,
            Finished
        };
    }
}
