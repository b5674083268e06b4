namespace Valnenix.OEM.CLM.OEM
{
    /// <summary>
    /// Checks what an OEM licensee may use.
    /// </summary>
    internal interface IOEMLicenseChecker
    {
        /// <summary>
        /// Whether the source may be used under the OEM license
        /// </summary>
        /// <param name="oemCheckInformation">Where the check is made</param>
        /// <param name="sourceId">The source to check</param>
        /// <param name="errorMessage">Why the source may not be used</param>
        bool IsAValidOEMPath(OEMCheckInformation oemCheckInformation, string sourceId, ref string errorMessage);
    }
}
