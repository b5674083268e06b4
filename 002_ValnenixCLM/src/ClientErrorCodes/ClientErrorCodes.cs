namespace Valnenix.CLM.SharedTypes.ClientErrorCodes
{
    /// <summary>
    /// Result codes of the licensing calls.
    /// </summary>
    internal static class ClientErrorCodes
    {
        /// <summary>
        /// Result code of a licensing call
        /// </summary>
        internal enum ClientErrorCode
        {
            NoError = 0,
            Undefined,
            LicenseNotValid,
            HaspNotMatching,
            UnknownAgent,
            MappingError,
            DatabaseMappingError,
            GracePeriodStarted,
            FreeTrialLicenseUsageCanceled,
            OnlineActivationCheckFailed,
            LicenseActivationWasCanceled,
            OEMNotAuthorised,
            RegistryError,
        }
    }
}
