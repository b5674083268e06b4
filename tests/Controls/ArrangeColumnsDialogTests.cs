/*
 * Tests ArrangeColumnsDialog by clicking its buttons and then reading back the order and
 * visibility of its columns. Each test gets a fresh dialog from the constructor, built on a copy
 * of the test provider's current columns together with the provider's defaults, and Dispose
 * releases it. Shown flattens dialog.Columns into one string, so a single assertion checks both
 * order and visibility.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Valnenix.Controls;
using Xunit;

namespace Valnenix.Tests.Controls
{
    public class ArrangeColumnsDialogTests : IDisposable
    {
        readonly TestListProvider provider = new TestListProvider();
        readonly ListProviderColumns defaults;
        readonly ArrangeColumnsDialog dialog;

        public ArrangeColumnsDialogTests()
        {
            // Current columns: Kind and Name shown, Size hidden.
            defaults = provider.GetDefaultColumns();
            dialog = new ArrangeColumnsDialog(provider.GetCurrentColumns().Copy(), defaults);
            // Show raises the form's Load, so the dialog's load handling has run before any test
            // clicks a button.
            dialog.Show();
        }

        public void Dispose()
        {
            dialog.Dispose();
        }

        /// <summary>
        /// Click fails the test on a disabled button instead of calling PerformClick on it, so each
        /// click a test makes is also checked to be allowed.
        /// </summary>
        void Click(string button)
        {
            Button b = Ui.Find<Button>(dialog, button);
            Assert.True(b.Enabled, button + " is disabled");
            b.PerformClick();
        }

        bool Enabled(string button)
        {
            return Ui.Find<Button>(dialog, button).Enabled;
        }

        ListBox Current { get { return Ui.Find<ListBox>(dialog, "listBoxCurrent"); } }
        ListBox Available { get { return Ui.Find<ListBox>(dialog, "listBoxAvailable"); } }

        string Shown()
        {
            List<string> names = new List<string>();
            foreach (IListColumn column in dialog.Columns)
            {
                // A trailing dash marks a hidden column: Name shown and Size hidden give "Name
                // Size-".
                names.Add(column.Name + (column.Visible ? "" : "-"));
            }
            return string.Join(" ", names);
        }

        [Fact]
        public void IncludeExcludeAndMoveChangeTheColumnsInPlace()
        {
            Assert.Equal("Kind Name Size-", Shown());
            // One column is hidden at the start, so the available list holds just that one.
            Assert.Equal(1, Available.Items.Count);

            // The hidden column is selected on load.
            Click("buttonInclude");
            Assert.Equal("Kind Name Size", Shown());
            Assert.Equal(0, Available.Items.Count);

            // ClearSelected comes first so that only the chosen row is selected when the move and
            // exclude buttons act.
            Current.ClearSelected();
            Current.SelectedIndex = 0;
            // Up is disabled for the top row; down then swaps Kind and Name, and the selection
            // follows Kind to its new row.
            Assert.False(Enabled("upButton"));
            Click("downButton");
            Assert.Equal("Name Kind Size", Shown());
            Assert.Equal("Kind", Current.SelectedItem.ToString());

            Click("upButton");
            Assert.Equal("Kind Name Size", Shown());

            Current.ClearSelected();
            Current.SelectedIndex = 1;
            // Excluding Name hides it and moves it after the columns still shown, giving Kind Size
            // Name-, and it becomes the only available item.
            Click("buttonExclude");
            Assert.Equal("Kind Size Name-", Shown());
            Assert.Equal("Name", Available.Items[0].ToString());
        }

        [Fact]
        public void ExcludeAllLeavesOkDisabledUntilAColumnIsShownAgain()
        {
            // Excluding all empties the current list and disables OK, as no column would remain
            // shown.
            Click("buttonExcludeAll");
            Assert.Equal(0, Current.Items.Count);
            Assert.False(Enabled("okButton"));
            // Each excluded column goes to the end.
            Assert.Equal("Size- Kind- Name-", Shown());

            // Including all shows the columns in the order Kind Name Size again, not in the Size
            // Kind Name order left by the exclusion.
            Click("buttonIncludeAll");
            Assert.True(Enabled("okButton"));
            Assert.Equal(3, Current.Items.Count);
            Assert.Equal("Kind Name Size", Shown());
        }

        [Fact]
        public void ResetGoesBackToACopyOfTheDefaults()
        {
            Click("buttonExcludeAll");

            // Reset restores all three columns as shown after exclude-all hid them.
            Click("buttonReset");

            Assert.Equal("Kind Name Size", Shown());
            Assert.Equal(3, Current.Items.Count);
            Assert.True(Enabled("okButton"));
            // Hiding a column after the reset must leave defaults unchanged, which shows that
            // reset gave the dialog a copy rather than the defaults list itself.
            dialog.Columns[0].Visible = false;
            Assert.True(defaults[0].Visible);
        }
    }
}
