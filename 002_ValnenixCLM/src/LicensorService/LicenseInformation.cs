namespace Valnenix.CLM.LicensorService
{
    /// <summary>
    /// The information about a license that the licensing web service gives.
    /// </summary>
    internal class LicenseInformation
    {
        /// <summary>
        /// Whether the service answered the question
        /// </summary>
        internal bool IsSuccessful { get; set; }

        /// <summary>
        /// The state of the license
        /// </summary>
        internal LicenseStatus LicenseStatus { get; set; }
    }
}
