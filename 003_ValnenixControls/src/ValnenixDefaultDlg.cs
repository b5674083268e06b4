using System.Windows.Forms;

namespace Valnenix.Controls
{
    /// <summary>
    /// Class helping us set default values
    /// for Valnenix forms and dialog windows
    /// </summary>
    public class ValnenixDefaultDlg
    {
        /// <summary>
        /// Helping method for Valnenix application dialogs that set up if
        /// dialog should have cancel/OK buttons enabled
        /// </summary>
        /// <param name="theForm">The form that we set up</param>
        /// <param name="acceptButton">Button that we accept for OK</param>
        /// <param name="cancelButton">Button that we use as Cancel</param>
        /// <param name="showInTaskbar">Should form be shown in taskbar</param>
        /// <param name="controlBox">Show control box?</param>
        /// <param name="startPosition">Start position for the form in desktop</param>
        public static void Setup(Form theForm, Button acceptButton, Button cancelButton, 
            bool showInTaskbar, bool controlBox, FormStartPosition startPosition)
        {
            // Set AcceptButton (may be null)
            theForm.AcceptButton = acceptButton;
            // A null accept button is allowed and clears the form's AcceptButton. With
            // DialogResult OK, clicking the button closes a modal form with OK.
            if (acceptButton != null)
            {
                // Option OK exists - make this button OK
                acceptButton.DialogResult = DialogResult.OK;
            }
            // Likewise a null cancel button is allowed. CancelButton lets Escape click it, and
            // DialogResult Cancel closes a modal form.
            theForm.CancelButton = cancelButton;
            if (cancelButton != null)
            {
                // Cancel button available - change
                // so this button closes dialog
                cancelButton.DialogResult = DialogResult.Cancel;
            }

            // Always set these values
            theForm.ShowInTaskbar = showInTaskbar;
            // Setting ControlBox to false also removes the title bar's close, minimize and
            // maximize buttons.
            theForm.ControlBox = controlBox;
            theForm.StartPosition = startPosition;
        }
    }
}
