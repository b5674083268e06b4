/*
 * Lets the user choose which list columns are shown and in what order, using two list boxes.
 * Visible columns sit in listBoxCurrent in display order, and hidden ones sit in listBoxAvailable,
 * sorted by their text. Each move, include or exclude writes straight to the IListColumn objects
 * and to currentListColumns through ColumnOrderChanged, then calls UpdateUI to set the buttons for
 * the new state. ReloadForm fills both boxes on Load and again after Reset, which swaps in a copy
 * of defaultListColumns. The caller reads the result from Columns after the dialog closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using System.Collections.Generic;
using Valnenix.Diagnostics;

namespace Valnenix.Controls
{
	/// <summary>
	/// Edits go to the live column objects as each button is pressed. The dialog result only tells
	/// the caller whether OK or Cancel closed the form.
	/// </summary>
	public class ArrangeColumnsDialog : System.Windows.Forms.Form
	{
        #region Data Members
        // The default list of columns
        private ListProviderColumns defaultListColumns;

        // The current list of columns
        private ListProviderColumns currentListColumns;

        /// <summary>
        /// True while ReloadForm or a move rewrites the list boxes, so ListBox_SelectedIndexChanged
        /// skips UpdateUI for the in-between selections. Whatever set the flag calls UpdateUI
        /// itself once it is done.
        /// </summary>
        private bool updating;

        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button upButton;
        private System.Windows.Forms.Button downButton;

        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button buttonReset;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ListBox listBoxAvailable;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ListBox listBoxCurrent;
        private System.Windows.Forms.Button buttonInclude;
        private System.Windows.Forms.Button buttonIncludeAll;
        private System.Windows.Forms.Button buttonExcludeAll;
        private System.Windows.Forms.Button buttonExclude;
        private System.ComponentModel.IContainer components;
        #endregion

        #region Constructors & Destructors
        /// <summary>
        /// Both lists are required, and a null for either throws ArgumentNullException before any
        /// control is built. The current list is kept by reference and is not copied.
        /// </summary>
        public ArrangeColumnsDialog(ListProviderColumns currentListColumns, ListProviderColumns defaultListColumns) 
			: base()
		{
            if(currentListColumns == null) 
            {
                throw new System.ArgumentNullException("currentListColumns cannot be null");
            }

            if(defaultListColumns == null)
            {
                throw new System.ArgumentNullException("defaultListColumns cannot be null");
            }

            this.currentListColumns = currentListColumns;
            this.defaultListColumns = defaultListColumns;
           	InitializeComponent();
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Rebuilds both boxes from the given columns. Visible ones go to listBoxCurrent in the
        /// order given, hidden ones go to listBoxAvailable, and then one item is pre-selected and
        /// given focus.
        /// </summary>
        private void ReloadForm(List<IListColumn> columns)
        {
            string methodName = "ArrangeColumnsDialog::ReloadForm";
            Logger.MethodStart(methodName);
            updating = true;

            // Clear the lists
            listBoxCurrent.Items.Clear();
            listBoxAvailable.Items.Clear();
            // Turned off so that listBoxCurrent keeps the column order instead of sorting by text;
            // listBoxAvailable stays sorted as the designer set it.
            listBoxCurrent.Sorted = false;

            // Re-populate the lists
            foreach(IListColumn column in columns)
            {
                if(column.Visible)
                {                    
                    listBoxCurrent.Items.Add(column);
                }
                else 
                {
                    // A hidden column with an empty DisplayName goes into neither box, so the user
                    // can never show it from this dialog.
                    if(column.DisplayName.Length > 0)
                    {
                        listBoxAvailable.Items.Add(column);
                    }
                }
            }

            // Select the first item so the user doesn't have to
            if(listBoxAvailable.Items.Count > 0)
            {
                // The available box gets first choice of selection and focus; the first visible
                // column is selected only when that box is empty.
                listBoxAvailable.SetSelected(0, true);
                listBoxAvailable.Focus();
            }
            else
            {
                listBoxCurrent.SetSelected(0, true);
                listBoxCurrent.Focus();
            }
            updating = false;
            // Called once, after updating is cleared, because the selection events raised during
            // the refill were ignored.
            UpdateUI();
            Logger.MethodEnd(methodName);
        }

        /// <summary>
        /// Works out each button's Enabled state from the current item counts and selections, and
        /// runs after every change to the boxes.
        /// </summary>
        private void UpdateUI()
        {
            string methodName = "ArrangeColumnsDialog::UpdateUI";
            Logger.MethodStart(methodName);
            // Up and Down need exactly one selected item in a list of at least two. With three
            // items and index 2 selected, Up is enabled and Down is disabled; with two items both
            // selected, both are disabled.
            if(listBoxCurrent.SelectedIndices.Count == 1 && listBoxCurrent.Items.Count > 1)
            {
                if(listBoxCurrent.SelectedIndices[0] == 0)
                {
                    upButton.Enabled = false;
                }
                else
                {
                    upButton.Enabled = true;
                }

                if(listBoxCurrent.SelectedIndices[0] == listBoxCurrent.Items.Count-1)
                {
                    downButton.Enabled = false;
                }
                else
                {
                    downButton.Enabled = true;
                }
            }
            else
            {
                upButton.Enabled = false;
                downButton.Enabled = false;
            }

            buttonExcludeAll.Enabled = (listBoxCurrent.Items.Count > 0);
            buttonExclude.Enabled = (listBoxCurrent.SelectedItems.Count > 0);
            buttonIncludeAll.Enabled = (listBoxAvailable.Items.Count > 0);
            buttonInclude.Enabled = (listBoxAvailable.SelectedItems.Count > 0);
            buttonReset.Enabled = (defaultListColumns != null);

            // OK stays disabled until at least one column is visible, so the dialog cannot be
            // accepted with no columns shown.
            okButton.Enabled = (listBoxCurrent.Items.Count > 0);
            Logger.MethodEnd(methodName);
        }
        #endregion

        #region eventhandlers
        /// <summary>
        /// The working column list. After Reset it is the copy made from the defaults rather than
        /// the object passed to the constructor.
        /// </summary>
        public ListProviderColumns Columns
        {
            get { return currentListColumns; }
        }

        private void ArrangeColumnsDialog_Load(object sender, System.EventArgs e)
        {
            ReloadForm(currentListColumns);
        }

        /// <summary>
        /// Moves the first selected visible column up one place, both in currentListColumns and in
        /// listBoxCurrent.
        /// </summary>
        private void upButton_Click(object sender, System.EventArgs e)
        {			
            string methodName = "ArrangeColumnsDialog::upButton_Click";
            Logger.MethodStart(methodName);

            // Check to make sure that the UI is prepared for the button press and that an item is
            // selected
            if(listBoxCurrent.SelectedIndices.Count > 0 && listBoxCurrent.Items.Count > 1)
            {
                int selectedIndex = listBoxCurrent.SelectedIndices[0];

                // Check if the 'current' item is the first item in the lis
                if(selectedIndex > 0)
                {
                    updating = true;
                    IListColumn column = listBoxCurrent.Items[selectedIndex] as IListColumn;
                                        
                    IListColumn otherCol = (IListColumn) listBoxCurrent.Items[selectedIndex - 1];
                    // The column takes the DisplayIndex of the item above it; a selection at index
                    // 3 gets the display index of the column at index 2.
                    this.currentListColumns.ColumnOrderChanged(column.Name, otherCol.DisplayIndex);

                    // Remove and reinsert the item in its new position
                    listBoxCurrent.Items.RemoveAt(selectedIndex);
                    // Removing and then inserting at one lower index moves the entry, so an item
                    // at index 3 ends up at index 2.
                    listBoxCurrent.Items.Insert(selectedIndex-1, column);

                    // Re-set the selected item
                    listBoxCurrent.SetSelected(selectedIndex, false);
                    // The selection follows the moved item, so repeated clicks keep moving the
                    // same column.
                    listBoxCurrent.SetSelected(selectedIndex-1, true);
                    updating = false;
                    UpdateUI();
                }
            }
            Logger.MethodEnd(methodName);
        }

        private void downButton_Click(object sender, System.EventArgs e)
        {
            string methodName = "ArrangeColumnsDialog::downButton_Click";
            Logger.MethodStart(methodName);

            // Check to make sure that the UI is prepared for the button press and that an item is
            // selected
            if(listBoxCurrent.SelectedIndices.Count > 0 && listBoxCurrent.Items.Count > 1)
            {
                int selectedIndex = listBoxCurrent.SelectedIndices[0];

                // Check if the 'current' item is the last item in the lis
                if(selectedIndex < listBoxCurrent.Items.Count - 1)
                {
                    updating = true;
                    // Cast the 'current' item to its type
                    IListColumn column = listBoxCurrent.Items[selectedIndex] as IListColumn;
                    IListColumn otherCol = (IListColumn) listBoxCurrent.Items[selectedIndex + 1];
                    // The mirror of the up case: the column takes the DisplayIndex of the item
                    // below it, and the entry is reinserted one index higher.
                    this.currentListColumns.ColumnOrderChanged(column.Name, otherCol.DisplayIndex);

                    // Remove and reinsert the item in its new position
                    listBoxCurrent.Items.RemoveAt(selectedIndex);
                    listBoxCurrent.Items.Insert(selectedIndex+1, column);

                    // Re-set the selected item
                    listBoxCurrent.SetSelected(selectedIndex, false);
                    listBoxCurrent.SetSelected(selectedIndex+1, true);
                    updating = false;
                    UpdateUI();
                }
            }
            Logger.MethodEnd(methodName);
        }

        /// <summary>
        /// Hides every selected visible column and moves it to the available box.
        /// </summary>
        private void buttonExclude_Click(object sender, System.EventArgs e)
        {
            string methodName = "ArrangeColumnsDialog::buttonExclude_Click";
            Logger.MethodStart(methodName);

            // Loop while there are items selected
            while(listBoxCurrent.SelectedIndices.Count > 0)
            {
                // Grab item
                int selectedIndex = listBoxCurrent.SelectedIndices[0];
                // Taking SelectedIndices[0] each time works because removing the item also drops
                // it from the selection, so the loop ends once every selected column has moved.
                // Selection events raised here still run UpdateUI, because updating is not set.
                IListColumn column = listBoxCurrent.Items[selectedIndex] as IListColumn;

                // Add item to the available list
                column.Visible = false;
                listBoxAvailable.Items.Add(column);
                // Passing the list's Count as the new position sends the hidden column to the end
                // of the order.
                this.currentListColumns.ColumnOrderChanged(column.Name, this.currentListColumns.Count);

                // Move the item from one display list to the other
                listBoxCurrent.Items.Remove(column);
            }
            UpdateUI();
            Logger.MethodEnd(methodName);
        }

        /// <summary>
        /// Does the same as Exclude, but for every visible column, selected or not.
        /// </summary>
        private void buttonExcludeAll_Click(object sender, System.EventArgs e)
        {
            string methodName = "ArrangeColumnsDialog::buttonExcludeAll_Click";
            Logger.MethodStart(methodName);
            // Loop through all current items
            foreach(IListColumn column in listBoxCurrent.Items)
            {
                // Add item to the available list
                column.Visible = false;
                listBoxAvailable.Items.Add(column);
                this.currentListColumns.ColumnOrderChanged(column.Name, this.currentListColumns.Count);
            }
            // Cleared after the loop rather than inside it, so the collection being enumerated
            // does not change under the foreach.
            listBoxCurrent.Items.Clear();
            UpdateUI();
            Logger.MethodEnd(methodName);
		}

        /// <summary>
        /// Shows each selected available column and appends it after the last visible one.
        /// </summary>
        private void buttonInclude_Click(object sender, System.EventArgs e)
        {
            string methodName = "ArrangeColumnsDialog::buttonInclude_Click";
            Logger.MethodStart(methodName);

            // Loop while items are selected
            while(listBoxAvailable.SelectedIndices.Count > 0)
            {
                // Grab item
                int selectedIndex = listBoxAvailable.SelectedIndices[0];
                IListColumn column = listBoxAvailable.Items[selectedIndex] as IListColumn;

                // Add item to the current list
                column.Visible = true;
                int newIndex = 0;
                if (this.listBoxCurrent.Items.Count > 0)
                {
                    // The new position is one past the DisplayIndex of the last entry in
                    // listBoxCurrent, or 0 when none are visible. If the last visible column has
                    // DisplayIndex 4, the added column gets 5.
                    newIndex = ((IListColumn) listBoxCurrent.Items[listBoxCurrent.Items.Count - 1]).DisplayIndex + 1; ;
                }
                this.currentListColumns.ColumnOrderChanged(column.Name, newIndex);


                // Move the item from one display list to the other
                listBoxCurrent.Items.Add(column);
                listBoxAvailable.Items.Remove(column);
            }
            UpdateUI();
            Logger.MethodEnd(methodName);

        }

        /// <summary>
        /// Includes every available column in that box's sorted order. Each one takes the index
        /// after the current last entry, which from the second pass on is the column added just
        /// before it.
        /// </summary>
        private void buttonIncludeAll_Click(object sender, System.EventArgs e)
        {
            string methodName = "ArrangeColumnsDialog::buttonIncludeAll_Click";
            Logger.MethodStart(methodName);

            // Loop through items to move
            foreach(IListColumn column in listBoxAvailable.Items)
            {
                column.Visible = true;
                int newIndex = 0;
                if (this.listBoxCurrent.Items.Count > 0)
                {
                    newIndex = ((IListColumn) listBoxCurrent.Items[listBoxCurrent.Items.Count - 1]).DisplayIndex + 1;
                }
                this.currentListColumns.ColumnOrderChanged(column.Name, newIndex);

                // Move the item from one display list to the other
                listBoxCurrent.Items.Add(column);
            }
            // Cleared only after the foreach over the same collection has finished.
            listBoxAvailable.Items.Clear();
            UpdateUI();
            Logger.MethodEnd(methodName);

        }

        /// <summary>
        /// Shared by both boxes, and ignored while updating is set.
        /// </summary>
        private void ListBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if(!updating)
            {
                UpdateUI();
            }
        }

        /// <summary>
        /// Replaces the working list with a copy of the defaults and rebuilds both boxes from it.
        /// </summary>
        private void buttonReset_Click(object sender, System.EventArgs e)
        {
            string methodName = "ArrangeColumnsDialog::buttonReset_Click";
            Logger.MethodStart(methodName);

            currentListColumns = defaultListColumns.Copy();
            ReloadForm(currentListColumns);
            Logger.MethodEnd(methodName);
        }
        #endregion

        #region Component Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArrangeColumnsDialog));
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.upButton = new System.Windows.Forms.Button();
            this.downButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonReset = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.listBoxAvailable = new System.Windows.Forms.ListBox();
            this.label4 = new System.Windows.Forms.Label();
            this.buttonInclude = new System.Windows.Forms.Button();
            this.buttonIncludeAll = new System.Windows.Forms.Button();
            this.buttonExcludeAll = new System.Windows.Forms.Button();
            this.buttonExclude = new System.Windows.Forms.Button();
            this.listBoxCurrent = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // upButton
            // 
            resources.ApplyResources(this.upButton, "upButton");
            this.upButton.Name = "upButton";
            this.upButton.UseVisualStyleBackColor = true;
            this.upButton.Click += new System.EventHandler(this.upButton_Click);
            // 
            // downButton
            // 
            resources.ApplyResources(this.downButton, "downButton");
            this.downButton.Name = "downButton";
            this.downButton.UseVisualStyleBackColor = true;
            this.downButton.Click += new System.EventHandler(this.downButton_Click);
            // 
            // label2
            // 
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // buttonReset
            // 
            resources.ApplyResources(this.buttonReset, "buttonReset");
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.UseVisualStyleBackColor = true;
            this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // listBoxAvailable
            // 
            this.listBoxAvailable.FormattingEnabled = true;
            resources.ApplyResources(this.listBoxAvailable, "listBoxAvailable");
            this.listBoxAvailable.Name = "listBoxAvailable";
            this.listBoxAvailable.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBoxAvailable.Sorted = true;
            this.listBoxAvailable.SelectedIndexChanged += new System.EventHandler(this.ListBox_SelectedIndexChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // buttonInclude
            // 
            resources.ApplyResources(this.buttonInclude, "buttonInclude");
            this.buttonInclude.Name = "buttonInclude";
            this.buttonInclude.UseVisualStyleBackColor = true;
            this.buttonInclude.Click += new System.EventHandler(this.buttonInclude_Click);
            // 
            // buttonIncludeAll
            // 
            resources.ApplyResources(this.buttonIncludeAll, "buttonIncludeAll");
            this.buttonIncludeAll.Name = "buttonIncludeAll";
            this.buttonIncludeAll.UseVisualStyleBackColor = true;
            this.buttonIncludeAll.Click += new System.EventHandler(this.buttonIncludeAll_Click);
            // 
            // buttonExcludeAll
            // 
            resources.ApplyResources(this.buttonExcludeAll, "buttonExcludeAll");
            this.buttonExcludeAll.Name = "buttonExcludeAll";
            this.buttonExcludeAll.UseVisualStyleBackColor = true;
            this.buttonExcludeAll.Click += new System.EventHandler(this.buttonExcludeAll_Click);
            // 
            // buttonExclude
            // 
            resources.ApplyResources(this.buttonExclude, "buttonExclude");
            this.buttonExclude.Name = "buttonExclude";
            this.buttonExclude.UseVisualStyleBackColor = true;
            this.buttonExclude.Click += new System.EventHandler(this.buttonExclude_Click);
            // 
            // listBoxCurrent
            // 
            this.listBoxCurrent.FormattingEnabled = true;
            resources.ApplyResources(this.listBoxCurrent, "listBoxCurrent");
            this.listBoxCurrent.Name = "listBoxCurrent";
            this.listBoxCurrent.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBoxCurrent.SelectedIndexChanged += new System.EventHandler(this.ListBox_SelectedIndexChanged);
            // 
            // ArrangeColumnsDialog
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.buttonExclude);
            this.Controls.Add(this.buttonExcludeAll);
            this.Controls.Add(this.buttonIncludeAll);
            this.Controls.Add(this.buttonInclude);
            this.Controls.Add(this.listBoxCurrent);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.listBoxAvailable);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.buttonReset);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.upButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ArrangeColumnsDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.ArrangeColumnsDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
	}
}
