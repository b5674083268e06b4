/*
 * A header strip made of two end images over a background fill image. InitializeBanner must be
 * called to supply the images. After that, the Resize handler keeps the control exactly as tall as
 * the left picture box.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Valnenix.Controls
{
	public class ApplicationBanner : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.PictureBox leftImage;
		private System.Windows.Forms.PictureBox rightImage;
		private System.ComponentModel.IContainer components;

		public ApplicationBanner()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Fuchsia pixels in both end bitmaps become transparent, and this changes the bitmaps in
		/// place. The minimum width is the widths of the two picture boxes added together, and the
		/// minimum height is the left box's height.
		/// </summary>
		public void InitializeBanner(Bitmap right, Bitmap left, Bitmap fill)
		{
            right.MakeTransparent(Color.Fuchsia);
            rightImage.Image = right;
            left.MakeTransparent(Color.Fuchsia);
            leftImage.Image = left;
			this.BackgroundImage = fill;
			this.MinimumSize = new Size(leftImage.Width + rightImage.Width, leftImage.Height);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ApplicationBanner));
            this.leftImage = new System.Windows.Forms.PictureBox();
            this.rightImage = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.leftImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rightImage)).BeginInit();
            this.SuspendLayout();
            // 
            // leftImage
            // 
            resources.ApplyResources(this.leftImage, "leftImage");
            this.leftImage.Name = "leftImage";
            this.leftImage.TabStop = false;
            // 
            // rightImage
            // 
            resources.ApplyResources(this.rightImage, "rightImage");
            this.rightImage.Name = "rightImage";
            this.rightImage.TabStop = false;
            // 
            // ApplicationBanner
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rightImage);
            this.Controls.Add(this.leftImage);
            this.Name = "ApplicationBanner";
            this.Resize += new System.EventHandler(this.ApplicationBanner_Resize);
            this.SizeChanged += new System.EventHandler(this.ApplicationBanner_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.leftImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rightImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

		private void ApplicationBanner_SizeChanged(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// This runs on every resize, so any height the layout asks for is replaced by the left
		/// image's height.
		/// </summary>
		private void ApplicationBanner_Resize(object sender, System.EventArgs e)
		{
			this.Height = leftImage.Height;
		}
	}
}
