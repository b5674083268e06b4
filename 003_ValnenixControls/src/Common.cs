/*
 * Helpers for the dialogs: one maps a MessageBoxIcon to a system icon bitmap, and one measures how
 * much a label must grow to fit its wrapped text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Valnenix.Controls
{

    internal static class Common
    {
        static int LINE_PADDING = 1;

        /// <summary>
        /// Hand, Asterisk, Question and Exclamation, together with their enum aliases such as Error
        /// and Warning, map to system icons. None or any other value throws ArgumentException.
        /// </summary>
        public static Bitmap GetIconBitmap(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Hand:
                    return SystemIcons.Error.ToBitmap();
                case MessageBoxIcon.Asterisk:
                    return SystemIcons.Information.ToBitmap();
                case MessageBoxIcon.Question:
                    return SystemIcons.Question.ToBitmap();
                case MessageBoxIcon.Exclamation:
                    return SystemIcons.Warning.ToBitmap();
                case MessageBoxIcon.None:
                default:
                    throw new ArgumentException();
            }
        }
        public static float GetFontHeight(Label label)
        {
            if (label == null)
            {
                throw new ArgumentNullException();
            }
            float height;
            using (Graphics g = Graphics.FromHwnd(label.Handle))
            {
                height = label.Font.GetHeight(g);
            }
            return height;
        }

        public static int DetermineHeightDelta(Label label)
        {
            if (label == null)
            {
                throw new ArgumentNullException();
            }

            float height;
            using (Graphics g = Graphics.FromHwnd(label.Handle))
            {
                g.PageUnit = GraphicsUnit.Pixel;
                // The text is measured wrapped at the label's width, in pixels.
                SizeF text_size = g.MeasureString(label.Text, label.Font, label.Width, StringFormat.GenericTypographic);
                float pixel_height = label.Font.GetHeight(g);
                // The line count is the measured height divided by one line's height, truncated,
                // and each line adds LINE_PADDING. A measured 45.5 px at 15 px a line gives 3
                // lines and 48.5, ceiling 49, so a 40 px label gives a delta of 9. A negative
                // result means the label is taller than needed.
                int lines = (int)(text_size.Height / pixel_height);
                height = text_size.Height + (lines * LINE_PADDING);
            }
            return (int)(Math.Ceiling(height)
                    - label.Height);
        }

    }
}
