/*
 * Shows a single label built from a prefix followed by a text, with a look that can switch to
 * selected. Setting either Prefix or Text stores the value and at once rebuilds the label through
 * UpdateTitleText, so the two can be set in any order. SetSelection switches the control
 * background and label foreground between the system highlight colors and the normal control
 * colors.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Valnenix.Controls
{
	/// <summary>
	/// Title bar control displaying a prefix followed by a text.
	/// </summary>
    public class TitleBar : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Both parts start empty, so the label shows only one part until the other is set. For
        /// example, Prefix "Source: " with Text "Site A" gives "Source: Site A".
        /// </summary>
        private String prefixString = "";
        private String textString = "";

        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public TitleBar()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        private void TitleBar_Load(object sender, System.EventArgs e)
        {
        }       

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TitleBar));
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoEllipsis = true;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // TitleBar
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Controls.Add(this.label1);
            this.DoubleBuffered = true;
            this.Name = "TitleBar";
            this.Load += new System.EventHandler(this.TitleBar_Load);
            this.ResumeLayout(false);

        }
        #endregion

        public void SetSelection( bool selected )
        {

            if (selected)
            {
                this.BackColor = SystemColors.Highlight;
                label1.ForeColor = SystemColors.HighlightText;

            }
            else
            {
                this.BackColor = SystemColors.Control;
                label1.ForeColor = SystemColors.ControlText;
            }
        }

        private void UpdateTitleText()
        {
            // The two parts are joined with no separator, so any spacing must be part of the
            // prefix. A null part adds nothing to the result.
            this.label1.Text = prefixString + textString;
        }

        [Browsable(true),
            Description("Sets the prefix string to be displayed on the title bar.")]
        public string Prefix
        {
            set
            {
                this.prefixString = value;
                UpdateTitleText();
            }
            get
            {
                return this.prefixString;
            }
        }

        [Browsable (true), 
            Description("Sets the text to be displayed on the title bar.")]
        public override string Text
        {
            set
            {
                this.textString = value;
                UpdateTitleText();
            }
            get
            {
                return this.textString; 
            }
        }
    }
}
