namespace Valnenix.OEM.CLM.Core
{
    /// <summary>
    /// What a license data provider found.
    /// </summary>
    internal enum LicenseDataProviderState
    {
        /// <summary>No license string, or no file at the path</summary>
        Missing = 0,

        /// <summary>The license cannot be read as a license</summary>
        Malformed,

        /// <summary>The license reads well but its signature cannot be checked</summary>
        NotVerified,

        /// <summary>The license is valid</summary>
        Valid,
    }
}
