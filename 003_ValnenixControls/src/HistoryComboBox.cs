using System;

using System.Windows.Forms;
using System.Collections.Specialized;

namespace Valnenix.Controls
{
    /// <summary>
    /// Interface for history combobox
    /// </summary>
    public interface IHistoryComboBoxProvider
    {
        /// <summary>
        /// Load history strings for history combobox
        /// </summary>
        void Load();

        /// <summary>
        /// Save history strings in combobox
        /// </summary>
        void Save();

        /// <summary>
        /// Gets the history strings
        /// </summary>
        StringCollection Strings { get; }
    }

    /// <summary>
    /// This is a class on which we can support
    /// history for comboboxes. In order to use this class
    /// we need a HistoryComboBoxProvider that can save
    /// and load the strings for this combobox. It is
    /// either a need to use an AutoCompleteMode - or to
    /// hook up OnFillDropDown and fill it manually.
    /// </summary>
    public class HistoryComboBox : ComboBox
    {
        /// <summary>
        /// Constructor that we need for HistoryComboBox
        /// </summary>
        public HistoryComboBox() :
            base()
        {
        }

        /// <summary>
        /// Updates history strings. In order to
        /// pick strings that should be part of the list (sorted)
        /// we need to set DropDownStyle and AutoCompleteStrings
        /// for the ComboBox
        /// </summary>
        /// <remarks>Call this method whenever something
        /// new is added to this ComboBox. Read from DB
        /// or whatever</remarks>
        /// <param name="allowBlank">Allow state blank</param>
        public void UpdateHistoryStrings(bool allowBlank = false)
        {
            // Do only process if we have a provider
            if (this.provider != null)
            {
                // Only handle strings that are non-blank
                // that is, don't save the state for blankance
                if (allowBlank || !String.IsNullOrEmpty(this.Text))
                {
                    // Get the strings we now have in the combobox
                    StringCollection sc = this.provider.Strings;

                    // If the provider returns no collection, nothing is reordered, but Save and
                    // LoadStrings still run.
                    if (sc != null)
                    {
                        // Check if our string is already
                        // in history - if so - move it up front
                        // to make it sorted
                        bool foundString = false;
                        // The loop stops at the first match, so any later duplicates stay in the
                        // list.
                        for (int i = 0; !foundString && (i < sc.Count); i++)
                        {
                            // With ignoreCase, "abc" matches "ABC". The old entry is replaced by
                            // the current Text, so the newest casing wins. Moving an entry to the
                            // front leaves the count unchanged, so no trimming is needed.
                            if (String.Compare(sc[i], this.Text, this.ignoreCase) == 0)
                            {
                                // Found the current string in list. Remove
                                // it, readd at front (make sort) and set flag
                                // so we don't inser it at the bottom too...

                                // First remove...
                                sc.RemoveAt(i);

                                // ...readd...
                                sc.Insert(0, this.Text);

                                // ...and set flag
                                foundString = true;
                            }
                        }

                        // Only a new string can push the list past its limit.
                        if (!foundString)
                        {
                            // No - completely new string - need to insert
                            // (not last since sorted order) but we also need to keep max length
                            if (sc.Count >= this.maxCount)
                            {
                                // Yes - we need to keep max history
                                sc.Insert(0, this.Text);
                                // This inserts first and then drops the entries from index maxCount on.
                                // For example, with 5 entries and a max of 5 the list goes to 6,
                                // then the oldest is removed; with 7 entries and a max of 5, the
                                // three oldest. With maxCount 0, the list ends empty.
                                while (sc.Count > this.maxCount)
                                {
                                    sc.RemoveAt(this.maxCount);
                                }
                            }
                            else
                            {
                                // Only in first position
                                sc.Insert(0, this.Text);
                            }
                        }
                    }

                    // Let the provider save the history
                    this.provider.Save();

                    // Reload the strings
                    this.LoadStrings();
                }
            }
        }

        /// <summary>
        /// Loads strings from this object
        /// </summary>
        public void LoadStrings()
        {
            // Only act if provider is real
            if (this.provider != null)
            {
                // Get the history strings from the provider
                StringCollection sc = this.provider.Strings;

                // Only update if we have strings            
                if (sc != null)
                {
                    // The items are rebuilt from scratch each time, in collection order, with the
                    // most recent first.
                    this.Items.Clear();
                    foreach (string value in sc)
                    {
                        this.Items.Add(value);
                    }
                }
            }
        }

        /// <summary>
        /// A method for the ComboBox indicating that we're
        /// dropping the list down. This means that we will
        /// expand the list (if any strings available).
        /// </summary>
        /// <param name="e">An empty EventArgs instance that
        /// we need to have to avoid compile error</param>
        protected override void OnDropDown(EventArgs e)
        {
            // Make sure we do super method stuff
            base.OnDropDown(e);

            // Only intervene is we have AutoComplete mode on
            if (this.AutoCompleteMode == AutoCompleteMode.SuggestAppend)
            {
                // Save current mode before changing it
                this.initialAutoCompleteMode = this.AutoCompleteMode;

                // Turn off in order to avoid setting selected value
                // to the currently autocompleted value...
                this.AutoCompleteMode = AutoCompleteMode.None;
            }
        }

        /// <summary>
        /// A method for the ComboBox indicating that the
        /// DropDown list will be closed
        /// </summary>
        /// <param name="e">An empty EventArgs instance that
        /// we need to have to avoid compile error</param>
        protected override void OnDropDownClosed(EventArgs e)
        {
            // Make sure we do super method stuff
            base.OnDropDownClosed(e);

            // DropDown was closed - if using AutoComplete mode, set it back
            if (this.initialAutoCompleteMode == AutoCompleteMode.SuggestAppend)
            {
                // Yes - reset AutoCompleteMode, once: a later drop-down that found it off leaves it off
                this.AutoCompleteMode = this.initialAutoCompleteMode;
                this.initialAutoCompleteMode = AutoCompleteMode.None;
            }
        }

        /// <summary>
        /// Getter/setter for max count of
        /// history strings to be saved
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public int MaxHistoryCount
        {
            get
            {
                // This defaults to 5.
                return this.maxCount;
            }
            set
            {
                // The value is not validated and is not applied to the stored list until the next
                // UpdateHistoryStrings.
                this.maxCount = value;
            }
        }

        /// <summary>
        /// Getter/setter for HistoryComboBox provider. Whenever
        /// we load or save strings to this ComboBox we're going
        /// to use this object
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public IHistoryComboBoxProvider HistoryProvider
        {
            get
            {
                return this.provider;
            }
            set
            {
                // Assigning a provider does not fill the list; LoadStrings must be called for
                // that.
                this.provider = value;
            }
        }

        /// <summary>
        /// Getter/setter for property IgnoreCase
        /// </summary>
        /// <remarks>We must be able to set this so
        /// UpdateHistoryStrings will worj properly</remarks>        
        [System.ComponentModel.Browsable(true)]
        public bool IgnoreCase
        {
            get
            {
                return this.ignoreCase;
            }
            set
            {
                // This affects only the duplicate search in UpdateHistoryStrings, not the item
                // list or autocomplete.
                this.ignoreCase = value;
            }
        }

        private IHistoryComboBoxProvider provider;
        private bool ignoreCase;
        private int maxCount = 5;
        /// <summary>
        /// This starts as None and becomes SuggestAppend the first time the list drops down in that
        /// mode. It is never reset, so every later close restores SuggestAppend.
        /// </summary>
        private AutoCompleteMode initialAutoCompleteMode;
    }
}
