/*
 * Checks four small controls directly, without showing any window. It covers the title bar's label
 * text and selection colours, how the banner takes and changes its bitmaps, what the default
 * dialog setup writes onto a form and its buttons, and how nested wait cursors put the cursor
 * back.
 */
using System.Drawing;
using System.Windows.Forms;

using Valnenix.Controls;
using Xunit;

namespace Valnenix.Tests.Controls
{
    public class SmallControlsTests
    {
        [Fact]
        public void TitleBarShowsPrefixAndTextAndTheSelectionColours()
        {
            using (TitleBar bar = new TitleBar())
            {
                bar.Prefix = "Job: ";
                bar.Text = "Copy";
                // The test reaches the label as the bar's first child control, so this cast fails
                // if the bar's child order changes.
                Label label = (Label)bar.Controls[0];

                // The label joins Prefix and Text, while Text itself keeps only "Copy".
                Assert.Equal("Job: Copy", label.Text);
                Assert.Equal("Copy", bar.Text);

                bar.SetSelection(true);
                Assert.Equal(SystemColors.Highlight, bar.BackColor);
                Assert.Equal(SystemColors.HighlightText, label.ForeColor);

                bar.SetSelection(false);
                Assert.Equal(SystemColors.Control, bar.BackColor);
                Assert.Equal(SystemColors.ControlText, label.ForeColor);
            }
        }

        [Fact]
        public void BannerTakesItsImagesAndKeepsTheirHeight()
        {
            using (ApplicationBanner banner = new ApplicationBanner())
            using (Bitmap left = new Bitmap(200, 60))
            using (Bitmap right = new Bitmap(150, 60))
            using (Bitmap fill = new Bitmap(1, 60))
            {
                // InitializeBanner changes the left bitmap it is given: the Fuchsia pixel reads
                // back with alpha 0, and the red pixel next to it keeps alpha 255.
                left.SetPixel(0, 0, Color.Fuchsia);
                left.SetPixel(1, 0, Color.Red);

                banner.InitializeBanner(right, left, fill);
                // The requested height of 200 is not kept. The banner stays 60, the images'
                // height, and its minimum width is 200 + 150 = 350, the left and right images side
                // by side.
                banner.Size = new Size(500, 200);

                Assert.Same(fill, banner.BackgroundImage);
                Assert.Equal(0, left.GetPixel(0, 0).A);
                Assert.Equal(255, left.GetPixel(1, 0).A);
                Assert.Equal(new Size(350, 60), banner.MinimumSize);
                Assert.Equal(60, banner.Height);
            }
        }

        [Fact]
        public void DefaultDialogSetupWiresTheButtonsAndTheWindow()
        {
            using (Form form = new Form())
            {
                Button ok = new Button(), cancel = new Button();

                ValnenixDefaultDlg.Setup(form, ok, cancel, false, false, FormStartPosition.CenterParent);

                Assert.Same(ok, form.AcceptButton);
                Assert.Same(cancel, form.CancelButton);
                Assert.Equal(DialogResult.OK, ok.DialogResult);
                Assert.Equal(DialogResult.Cancel, cancel.DialogResult);
                Assert.False(form.ShowInTaskbar);
                Assert.False(form.ControlBox);
                Assert.Equal(FormStartPosition.CenterParent, form.StartPosition);

                // Null buttons clear AcceptButton and CancelButton, and the true flags turn the
                // control box back on.
                ValnenixDefaultDlg.Setup(form, null, null, true, true, FormStartPosition.Manual);

                Assert.Null(form.AcceptButton);
                Assert.Null(form.CancelButton);
                Assert.True(form.ControlBox);
            }
        }

        [Fact]
        public void NestedWaitCursorsRestoreTheCursorWhenTheOutermostEnds()
        {
            // A cursor other than the wait cursor is set first, so that its return at the end can
            // be seen.
            Cursor.Current = Cursors.IBeam;
            using (new WaitCursor())
            {
                using (new WaitCursor())
                {
                    Assert.Equal(Cursors.WaitCursor, Cursor.Current);
                }
                // Disposing the inner instance leaves the wait cursor in place because the outer
                // one is still open; only the outermost puts IBeam back.
                Assert.Equal(Cursors.WaitCursor, Cursor.Current);
            }
            Assert.Equal(Cursors.IBeam, Cursor.Current);
        }
    }
}
