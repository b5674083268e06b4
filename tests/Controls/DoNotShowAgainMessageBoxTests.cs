/*
 * Tests DoNotShowAgainMessageBox by showing it and answering it from a callback given to
 * Ui.WhenShown, which also records the icon, accept button and text while the box is open. The
 * result of Show and the box's CheckedState are asserted once Show returns.
 */
using System;
using System.Windows.Forms;

using Valnenix.Controls;
using Xunit;

namespace Valnenix.Tests.Controls
{
    public class DoNotShowAgainMessageBoxTests : IDisposable
    {
        readonly DoNotShowAgainMessageBox box = new DoNotShowAgainMessageBox();

        public void Dispose()
        {
            box.Dispose();
        }

        [Fact]
        public void ShowReturnsTheButtonPressedAndTheCheckboxState()
        {
            bool iconShown = false;
            IButtonControl accept = null;
            string text = null;
            // The callback is set up before Show because Show does not return until the box is
            // answered.
            Ui.WhenShown<DoNotShowAgainMessageBox>(b =>
            {
                PictureBox icon = Ui.Find<PictureBox>(b, "iconPictureBox");
                iconShown = icon.Visible && icon.Image != null;
                accept = b.AcceptButton;
                text = Ui.Find<Label>(b, "textLabel").Text;
                Ui.Find<CheckBox>(b, "doNotShowCheckBox").Checked = true;
                Ui.Find<Button>(b, "okButton").PerformClick();
            });

            // Warning should give a visible icon with an image, and Button1 should make OK the
            // accept button.
            DialogResult result = box.Show(null, "Some text", "Caption", MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

            Assert.Equal(DialogResult.OK, result);
            Assert.True(box.CheckedState);
            Assert.True(iconShown);
            Assert.Same(Ui.Find<Button>(box, "okButton"), accept);
            Assert.Equal("Some text", text);
            Assert.Equal("Caption", box.Text);
        }

        [Fact]
        public void SecondButtonIsTheDefaultAndNoIconHidesThePicture()
        {
            bool iconShown = true;
            Ui.WhenShown<DoNotShowAgainMessageBox>(b =>
            {
                // With Button2 as the default, the accept button is the second one; clicking it
                // returns Cancel and leaves the checkbox unchecked.
                iconShown = Ui.Find<PictureBox>(b, "iconPictureBox").Visible;
                ((Button)b.AcceptButton).PerformClick();
            });

            DialogResult result = box.Show(null, "Text", "Caption", MessageBoxIcon.None, MessageBoxDefaultButton.Button2);

            Assert.Equal(DialogResult.Cancel, result);
            Assert.False(box.CheckedState);
            Assert.False(iconShown);
        }

        [Fact]
        public void ThirdButtonIsRejected()
        {
            // Button3 is refused with ArgumentException before the box appears, so the box is
            // never visible.
            Assert.Throws<ArgumentException>(() => box.Show(null, "Text", "Caption", MessageBoxIcon.Error, MessageBoxDefaultButton.Button3));
            Assert.False(box.Visible);
        }
    }
}
