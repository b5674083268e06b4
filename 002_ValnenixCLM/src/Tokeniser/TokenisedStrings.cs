namespace Valnenix.CLM.Tokeniser
{
    /// <summary>
    /// Texts and registry names of the licensing module. Tokens such as %PRODUCT% are expanded
    /// by <see cref="Expander"/>.
    /// </summary>
    internal static class TokenisedStrings
    {
        // Registry
        internal const string STR_REGISTRY_ROOT_PATH = @"Software\%COMPANY%\PowerControls";
        internal const string STR_LIC_REGISTRY_PATH = @"Software\%COMPANY%\PowerControls\License";
        internal const string STR_REGISTRY_LOCATION_KEY_NAME = "LicensingServerLocation";
        internal const string STR_REGISTRY_LAS_OUTAGE_INFORMATION = "LicensingServiceOutage";
        internal const string STR_REGISTRY_OPTION_VALUE = "HaspKeyId";
        internal const string STR_REGISTRY_LICENSE_HISTORY_PATH = @"Software\%COMPANY%\PowerControls\LicenseHistory";
        internal const string STR_ERR_LOCATION_READ_FAILED = "The licensing server location could not be read from the registry.";

        // License request
        internal const string STR_LICENSE_CODE_REQ_TITLE = "%PRODUCT% License Code Request";
        internal const string STR_LICENSE_REQUEST_COMPLETION_NOTE = "Your license code request has been sent. The license code will be e-mailed to you.";
        internal const string STR_LICENSE_REQUEST_ALREADY_REQUESTED = "A license code has already been requested for this e-mail address.";
        internal const string STR_LICENSE_REQUEST_UNSUCCESSFUL = "The %LICENSE_SERVICE% did not accept the license code request. Please try again later.";
        internal const string STR_LICENSE_REQUEST_FAILED_NOTE = "The license code request could not be sent to the %LICENSE_SERVICE%.";

        // Online activation, shown as written
        internal const string STR_ERR_ONLINE_LICENSE_ACTIVATION_REQUIRED_TITLE = "License activation";
        internal const string STR_ERR_ONLINE_LICENSE_ACTIVATION_REQUIRED_MESSAGE = "This license has to be activated online. Activate it now?";

        // Central License Service errors
        internal const string STR_CLS_ERROR_CAPTION = "%PRODUCT% Licensing";
        internal const string STR_CLS_ERROR_NO_CONTACT_HEADER = "No contact with the Central License Service";
        internal const string STR_CLS_ERROR_NO_CONTACT_SERVER = "The server that hosts the Central License Service could not be reached. Click Retry to try again, or OK to give up.";
        internal const string STR_CLS_ERROR_NO_CONTACT_SERVICE = "The Central License Service could not be opened on the server. Click Retry to try again, or OK to give up.";
        internal const string STR_CLS_ERROR_UNHEALTHY_HEADER = "The Central License Service is not healthy";
        internal const string STR_CLS_ERROR_UNHEALTHY = "The Central License Service reports a problem:\\n{0}";
        internal const string STR_CLS_ERROR_UNHEALTHY_LICENSE_MISSING = "No license is installed on the server.";
        internal const string STR_CLS_ERROR_UNHEALTHY_LICENSE_INVALID = "The license installed on the server is not valid.";
        internal const string STR_CLS_ERROR_UNHEALTHY_HASP_MISSING = "The HASP key of the license is not attached to the server.";
        internal const string STR_CLS_ERROR_UNHEALTHY_HASP_INVALID = "The HASP key attached to the server does not match the license.";
        internal const string STR_CLS_ERROR_UNHEALTHY_GENERIC_FAILURE = "A license module failed.";
        internal const string STR_CLS_ERROR_REQUEST_FAILURE_HEADER = "The Central License Service refused the request";
        internal const string STR_CLS_ERROR_REQUEST_FAILURE = "The request of %PRODUCT% was refused:\\n{0}";
        internal const string STR_CLS_ERROR_REQUEST_UNSUPPORTED_APP_SUITE = "The application suite is not supported by the server.";
        internal const string STR_CLS_ERROR_REQUEST_UNSUPPORTED_APP = "The application is not supported by the server.";
        internal const string STR_CLS_ERROR_REQUEST_UNSUPPORTED_APP_VERSION = "This version of the application is not supported by the server.";
        internal const string STR_CLS_ERROR_REQUEST_GENERIC_FAILURE = "The request could not be carried out.";
    }
}
