namespace Valnenix.Controls
{
    partial class ValnenixDataGridView
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			this.arrangeColumnsContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.arrangeColumnsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.arrangeColumnsContextMenuStrip.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// arrangeColumnsContextMenuStrip
			// 
			this.arrangeColumnsContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.arrangeColumnsToolStripMenuItem});
			this.arrangeColumnsContextMenuStrip.Name = "arrangeColumnsContextMenuStrip";
			this.arrangeColumnsContextMenuStrip.Size = new System.Drawing.Size(180, 26);
			// 
			// arrangeColumnsToolStripMenuItem
			// 
			this.arrangeColumnsToolStripMenuItem.Name = "arrangeColumnsToolStripMenuItem";
			this.arrangeColumnsToolStripMenuItem.Size = new System.Drawing.Size(179, 22);
			this.arrangeColumnsToolStripMenuItem.Text = "Arrange Columns...";
			this.arrangeColumnsToolStripMenuItem.Click += new System.EventHandler(this.arrangeColumnsToolStripMenuItem_Click);
			// 
			// valnenixDataGridView
			// 
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.EnableHeadersVisualStyles = false;
			this.VirtualMode = true;
			this.Enter += new System.EventHandler(this.ValnenixDataGridView_Enter);
			this.CellValueNeeded += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.ValnenixDataGridView_CellValueNeeded);
			this.ColumnDisplayIndexChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.ValnenixDataGridView_ColumnDisplayIndexChanged);
			this.Leave += new System.EventHandler(this.ValnenixDataGridView_Leave);
			this.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.ValnenixDataGridView_ColumnWidthChanged);
			this.arrangeColumnsContextMenuStrip.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

        }

        #endregion
		private System.Windows.Forms.ContextMenuStrip arrangeColumnsContextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem arrangeColumnsToolStripMenuItem;
    }
}
