using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Valnenix.CLM.SharedTypes.ClientErrorCodes;
using Valnenix.CLM.Tokeniser;
using Valnenix.Controls;

namespace Valnenix.CLM.GUI
{
    /// <summary>
    /// Tells that the application runs on a free trial license and how many days remain. From
    /// here the user can install a license, or request a license code where key codes are used.
    /// Continue goes on with the trial; Cancel stops.
    /// </summary>
    internal class FreeTrialDialog : Form
    {
        private readonly Licensing _licensing;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="daysRemaining">Days remaining of the trial</param>
        /// <param name="licensing">The licensing object whose dialogs are opened from here</param>
        /// <param name="useLicenseKeyCode">Whether license key codes are used, which can be requested</param>
        internal FreeTrialDialog(int daysRemaining, Licensing licensing, bool useLicenseKeyCode)
        {
            _licensing = licensing;

            Text = Expander.ExpandTokenisedString("%PRODUCT% Free Trial");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(420, 120);

            Label messageLabel = new Label
            {
                Name = "MessageLabel", Location = new Point(12, 12), Size = new Size(396, 40),
                Text = string.Format(CultureInfo.CurrentCulture, Expander.ExpandTokenisedString("%PRODUCT% runs on a free trial license. {0} days remain."), daysRemaining),
            };
            Button enterLicenseButton = new Button { Name = "EnterLicenseButton", Text = "&License...", Location = new Point(12, 82), Size = new Size(90, 26) };
            Button requestLicenseButton = new Button { Name = "RequestLicenseButton", Text = "&Request...", Location = new Point(108, 82), Size = new Size(90, 26), Visible = useLicenseKeyCode };
            Button continueButton = new Button { Name = "ContinueButton", Text = "&Continue", Location = new Point(252, 82), Size = new Size(75, 26) };
            Button cancelButton = new Button { Name = "CancelButton", Text = "Cancel", Location = new Point(333, 82), Size = new Size(75, 26) };
            enterLicenseButton.Click += EnterLicenseButtonClick;
            requestLicenseButton.Click += RequestLicenseButtonClick;
            Controls.AddRange(new Control[] { messageLabel, enterLicenseButton, requestLicenseButton, continueButton, cancelButton });
            ValnenixDefaultDlg.Setup(this, continueButton, cancelButton, false, true, FormStartPosition.CenterParent);
        }

        private void EnterLicenseButtonClick(object sender, EventArgs e)
        {
            ClientErrorCodes.ClientErrorCode state;
            bool licenseHasChanged;
            _licensing.ShowLicenseDialog(this, out state, out licenseHasChanged);
        }

        private void RequestLicenseButtonClick(object sender, EventArgs e)
        {
            _licensing.ShowLicensePrivacyDisclosureDialog(this);
        }
    }
}
