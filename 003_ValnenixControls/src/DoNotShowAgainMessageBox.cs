using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Valnenix.Controls
{
    /// <summary>
    /// Class for Valnenix creating message window with 'Do not show
    /// this message again' checkbox in lower left corner
    /// 
    /// This is covering regular MessageBox functionality
    /// </summary>
    public class DoNotShowAgainMessageBox : Form
    {        
        /// <summary>
        /// Constructor
        /// </summary>
        public DoNotShowAgainMessageBox()
        {            
            // InitializeComponent must run first: it creates every control that Show touches and
            // attaches the TextChanged, CheckedChanged and Shown handlers.
            InitializeComponent();
        }
		
        /// <summary>
        /// Method showing this class that is overriding
        /// regular Show method
        /// </summary>
        /// <param name="parent">Class derived from
        /// IWin32Window interface</param>
        /// <param name="text">Text to show in box</param>
        /// <param name="caption">Heading text in box</param>
        /// <param name="icon">Icon displayed</param>
        /// <param name="defaultButton">Which button should be the default button
        /// (by pressing enter)</param>
        /// <returns>Returns which button was
        /// pressed in this dialog</returns>
        public DialogResult Show(IWin32Window parent, string text, string caption, 
            MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            // Hide icon or set it to desired icon type
            if (icon == MessageBoxIcon.None)
            {
                // With no icon, the picture box is only hidden. The space it takes in the layout
                // stays as it is.
                iconPictureBox.Visible = false;
            }
            else
            {
                // Any icon other than None goes through Common.GetIconBitmap.
                iconPictureBox.Image =Valnenix.Controls.Common.GetIconBitmap(icon);
                // Shown again in case an earlier Show with no icon hid it.
                iconPictureBox.Visible = true;
            }

            // Set the default button as requested
            switch (defaultButton)
            {
                // Button1 maps to OK. AcceptButton lets Enter click it, and the defaultButton
                // field tells the Shown handler which button to focus.
                case MessageBoxDefaultButton.Button1:
                    this.defaultButton = this.okButton;
                    this.AcceptButton = this.defaultButton;
                    break;
                case MessageBoxDefaultButton.Button2:
                    // Button2 maps to Cancel. Escape still clicks Cancel through the CancelButton
                    // set in InitializeComponent.
                    this.defaultButton = this.cancelButton;
                    this.AcceptButton = this.defaultButton;
                    break;
                default:
                    // The dialog has only two buttons, so Button3 or any other value throws before
                    // anything is shown.
                    throw new ArgumentException();
            }

            // Set the title and text of the window
            this.Text = caption;
            // Setting the label text raises TextChanged, which resizes the label and form. Because
            // this happens before ShowDialog, the window opens at its final height.
            this.textLabel.Text = text;

            // Show this window connected to its parent
            return this.ShowDialog(parent);
        }

        /// <summary>
        /// Ensure that if label text is too much
        /// for original label that window is expanded
        /// in height
        /// </summary>
        private void ResizeLabelAndEntireWindow()
        {
            // With null or empty text, nothing is measured and the form keeps its designer height.
            if (!String.IsNullOrEmpty(this.textLabel.Text))
            {
                // The Graphics comes from the helper box so the measurement uses its font; the
                // using block disposes it.
                using (Graphics g = this.helperTextBox.CreateGraphics())
                {
                    // First, use helper textbox to figure out size of label
                    this.helperTextBox.Size = this.textLabel.Size;
                    // The helper box gets the label's size and text so the edit control wraps the
                    // text at the label's width.
                    this.helperTextBox.Text = this.textLabel.Text;						
                    // This is the label's height, because the sizes were just copied across.
                    int originalHeight = this.helperTextBox.Height;						

                    // This value is needed for EM_GETLINECOUNT that only returns
                    // strings (not pixels) using value 186 (not defined in Windows.Forms)
                    int stringHeight = (int)g.MeasureString("M", this.helperTextBox.Font).Height;						
                    // Lines times the height of "M" gives pixels. For example, 4 lines × 15 px =
                    // 60 px needed.
                    int neededHeight = 
                        SendMessage(this.helperTextBox.Handle, EM_GETLINECOUNT, 0, 0) * stringHeight;

                    // Resize label and entire window if needed
                    if (neededHeight > originalHeight)
                    {
                        // The height only ever grows. On reuse the larger label height is copied
                        // into the helper, so shorter text never shrinks the window.
                        this.textLabel.Height = neededHeight;
                        // The form grows by the same amount as the label. For example, label 45 →
                        // 60 makes the form 15 px taller.
                        this.Height += this.textLabel.Height - originalHeight;
                    }
                }
            }
        }

        /// <summary>
        /// Return state of checkbox
        /// </summary>
        public bool CheckedState
        {
            // This is read after ShowDialog returns. It reflects the checkbox whether OK or Cancel
            // closed the dialog.
            get { return this.checkedState; }
        }

        /// <summary>
        /// Handles the Shown event since OnLoad is too early
        /// </summary>
        /// <param name="sender">Object that sent event</param>
        /// <param name="e">Standard EventArgs parameter</param>
        private void DoNotShowAgainMessageBox_Shown(object sender, EventArgs e)
        {
            // If select default button, select it after form has been shown
            if (this.defaultButton != null)
            {
                // defaultButton stays null unless Show set it. A hidden or disabled button is not
                // focused.
                if (this.defaultButton.CanFocus)
                {
                    this.defaultButton.Focus();
                }
            }
        }

        /// <summary>
        /// On checked/unchecked, ensure that we remember and inform about state
        /// </summary>
        /// <param name="sender">Object that sent event</param>
        /// <param name="e">EventArgs param</param>
        private void DoNotShowCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The value is kept in a field so CheckedState does not read the checkbox control
            // itself.
            this.checkedState = this.doNotShowCheckBox.Checked;
        }

        /// <summary>
        /// If text is changed in label, ensure that we verify label size
        /// after new text is applied
        /// </summary>
        /// <param name="sender">object that sent event</param>
        /// <param name="e">EventArgs parameter</param>
        private void textLabel_TextChanged(object sender, EventArgs e)
        {            
            // This handler is attached after ApplyResources, so the resource text does not trigger
            // a resize; text set through Show does.
            this.ResizeLabelAndEntireWindow();
        }

        /// <summary>
        /// Overridden Dispose method
        /// </summary>
        /// <param name="disposing">If class is disposing</param>
        protected override void Dispose(bool disposing)
        {
            // The child controls are not in components; they are disposed by base.Dispose through
            // the Controls collection.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Method needed when dealing with multiline textbox
        /// </summary>
        /// <param name="hWnd">Handle to window</param>
        /// <param name="Msg">Message ID</param>
        /// <param name="wParam">Parameter 1</param>
        /// <param name="lParam">Parameter 2</param>
        /// <returns>Result from method call</returns>
        [DllImport("User32.dll", CharSet = CharSet.Auto, ExactSpelling = false)]
        private static extern int SendMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

        /// <summary>
        /// Initializing components and adds event handlers
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DoNotShowAgainMessageBox));
            this.iconPictureBox = new System.Windows.Forms.PictureBox();
            this.textLabel = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.doNotShowCheckBox = new System.Windows.Forms.CheckBox();
            this.helperTextBox = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // iconPictureBox
            // 
            resources.ApplyResources(this.iconPictureBox, "iconPictureBox");
            this.iconPictureBox.Name = "iconPictureBox";
            this.iconPictureBox.TabStop = false;
            // 
            // textLabel
            // 
            resources.ApplyResources(this.textLabel, "textLabel");
            this.textLabel.Name = "textLabel";
            this.textLabel.TextChanged += new System.EventHandler(this.textLabel_TextChanged);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // doNotShowCheckBox
            // 
            resources.ApplyResources(this.doNotShowCheckBox, "doNotShowCheckBox");
            this.doNotShowCheckBox.Name = "doNotShowCheckBox";
            this.doNotShowCheckBox.UseVisualStyleBackColor = true;
            this.doNotShowCheckBox.CheckedChanged += new System.EventHandler(this.DoNotShowCheckBox_CheckedChanged);
            // 
            // helperTextBox
            // 
            this.helperTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.helperTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.helperTextBox, "helperTextBox");
            this.helperTextBox.Name = "helperTextBox";
            this.helperTextBox.ReadOnly = true;
            // 
            // DoNotShowAgainMessageBox
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.doNotShowCheckBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.iconPictureBox);
            this.Controls.Add(this.helperTextBox);
            this.Controls.Add(this.textLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DoNotShowAgainMessageBox";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.DoNotShowAgainMessageBox_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Constant for Multiline textbox needed to get
        /// number of lines in a multiline textbox (hidden)
        /// </summary>
        private const int EM_GETLINECOUNT = 186;

        /// <summary>
        /// Value for state of 'Do not show this message again' checkbox
        /// </summary>
        private bool checkedState;

        /// <summary>
        /// Selected default button
        /// </summary>
        private Button defaultButton;

        /// <summary>
        /// Members of the this window
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The icon displayed in the window
        /// </summary>
        private PictureBox iconPictureBox;

        /// <summary>
        /// Text inside the window
        /// </summary>
        private Label textLabel;

        /// <summary>
        /// Cancel button
        /// </summary>
        private Button cancelButton;

        /// <summary>
        /// OK button
        /// </summary>
        private Button okButton;

        /// <summary>
        /// The 'Do not show me again' checkbox
        /// </summary>
        private CheckBox doNotShowCheckBox;

        /// <summary>
        /// Hidden textbox helping us to manually measure needed height of a text in the lable
        /// </summary>
        private TextBox helperTextBox;
    }
}
