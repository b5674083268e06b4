namespace Valnenix.CLM.LicensorService
{
    /// <summary>
    /// The answer of the licensing web service to a license request.
    /// </summary>
    internal class RequestLicenseResponse
    {
        /// <summary>
        /// Whether the service handled the request
        /// </summary>
        internal bool IsSuccessful { get; set; }

        /// <summary>
        /// What the service did with the request
        /// </summary>
        internal RequestLicenseResult Result { get; set; }
    }
}
