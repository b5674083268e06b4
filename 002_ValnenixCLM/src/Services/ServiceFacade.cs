using Valnenix.CLM.LicensorService;
using Valnenix.CLM.Properties;
using Valnenix.Controls.Licensing;
using Valnenix.Diagnostics;

namespace Valnenix.BrandSpecificServices.Services
{
    /// <summary>
    /// Calls the licensing web service of a server location: the endpoint named for the location,
    /// at the address that the settings give.
    /// </summary>
    internal class ServiceFacade : IServiceFacade
    {
        private readonly ServerLocation _location;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="location">The location whose licensing servers are called</param>
        internal ServiceFacade(ServerLocation location)
        {
            _location = location;
        }

        public RequestLicenseResponse RequestLicense(CustomerData customerData)
        {
            Logger.MethodStart("ServiceFacade::RequestLicense", _location, customerData);
            RequestLicenseResponse response = CreateClient().RequestLicense(customerData);
            Logger.MethodEnd("ServiceFacade::RequestLicense", response.IsSuccessful);
            return response;
        }

        public LicenseInformation GetLicenseInformation(string licenseId, LicenseInformationFlags flags)
        {
            Logger.MethodStart("ServiceFacade::GetLicenseInformation", _location, licenseId, flags);
            LicenseInformation information = CreateClient().GetLicenseInformation(licenseId, flags);
            Logger.MethodEnd("ServiceFacade::GetLicenseInformation", information.LicenseStatus);
            return information;
        }

        private LicensorServiceClient CreateClient()
        {
            string endpointName = ServiceEndpointNameResolver.GetEndpointNameForService(_location, false);
            return new LicensorServiceClient(endpointName, Settings.Default.LicensingServiceAddress + "/" + endpointName);
        }
    }
}
