namespace Valnenix.PCAS.ServerInterface
{
    /// <summary>
    /// Error codes of the administration server's services.
    /// </summary>
    internal enum ServerErrorCode
    {
        ok = 0,
        RpcUnavailable = 1,
        BadInitializationService,
        BadInternalLogic,
        BadInternalState,
        BadParameter,
        ModuleNoMatchingResource,
        ModuleUnhealthyLicenseMissing,
        ModuleUnhealthyLicenseInvalid,
        ModuleUnhealthyHaspMissing,
        ModuleUnhealthyHaspInvalid,
        ModuleUnhealthyGenericFailure,
        RequestUnsupportedApplicationSuite,
        RequestUnsupportedApplication,
        RequestUnsupportedApplicationVersion,
        RequestMissingOrBadCertificate,
        RequestBadBinary,
    }
}
