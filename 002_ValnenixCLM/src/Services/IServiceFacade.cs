using Valnenix.CLM.LicensorService;

namespace Valnenix.BrandSpecificServices.Services
{
    /// <summary>
    /// The calls made to the licensing web service.
    /// </summary>
    internal interface IServiceFacade
    {
        /// <summary>
        /// Asks for a license code to be sent to the customer
        /// </summary>
        RequestLicenseResponse RequestLicense(CustomerData customerData);

        /// <summary>
        /// Asks for information about a license; also serves as the heartbeat of online licenses
        /// </summary>
        LicenseInformation GetLicenseInformation(string licenseId, LicenseInformationFlags flags);
    }
}
