using System;
using System.Windows.Forms;

namespace Valnenix.Controls
{
    /// <summary>
    /// Shows the status text and the progress bar of one progress item.
    /// </summary>
    public class ProgressControl : UserControl
    {
        private Label statusLabel;
        private ProgressBar progressBar;

        public ProgressControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets the style the progress bar is drawn in.
        /// </summary>
        public ProgressBarStyle ProgressBarStyle
        {
            get { return progressBar.Style; }
        }

        /// <summary>
        /// Makes the status text area tall enough for the given number of lines.
        /// </summary>
        public void SetStatusLineCount(int lineCount)
        {
            statusLabel.Height = (int)Math.Ceiling(lineCount * Common.GetFontHeight(statusLabel));
        }

        /// <summary>
        /// Shows the status text.
        /// </summary>
        public void SetStatus(string status)
        {
            statusLabel.Text = status;
        }

        /// <summary>
        /// Sets the bar to the percentage complete.
        /// </summary>
        public void SetPercentageComplete(int percentageComplete)
        {
            progressBar.Value = percentageComplete;
        }

        /// <summary>
        /// Draws the bar filled to the percentage, or as a marquee.
        /// </summary>
        public void SetProgressStyle(ProgressStageType progressStageType)
        {
            progressBar.Style = (progressStageType == ProgressStageType.Marquee) ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous;
        }

        private void InitializeComponent()
        {
            this.statusLabel = new Label();
            this.progressBar = new ProgressBar();
            this.SuspendLayout();
            // 
            // statusLabel
            // 
            this.statusLabel.AutoEllipsis = true;
            this.statusLabel.Dock = DockStyle.Top;
            this.statusLabel.Name = "statusLabel";
            // 
            // progressBar
            // 
            this.progressBar.Dock = DockStyle.Top;
            this.progressBar.Height = 20;
            this.progressBar.Name = "progressBar";
            this.progressBar.Style = ProgressBarStyle.Continuous;
            // 
            // ProgressControl
            // 
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.statusLabel);
            this.Name = "ProgressControl";
            this.ResumeLayout(false);
        }
    }
}
