// Stand-in for the licensing web service (ILicensorService) that ServiceFacade calls, a licence
// server. It always refuses: every call gets an unsuccessful answer, and a license is never
// known to it. The address it is called at comes from the setting LicensingServiceAddress, which
// points at this machine; nothing is sent anywhere.
using Valnenix.Diagnostics;

namespace Valnenix.CLM.LicensorService
{
    /// <summary>
    /// Stand-in client of the licensing web service: refuses every call.
    /// </summary>
    internal class LicensorServiceClient
    {
        private readonly string _endpointName;
        private readonly string _address;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="endpointName">The endpoint configuration of the server location</param>
        /// <param name="address">The address of the service</param>
        internal LicensorServiceClient(string endpointName, string address)
        {
            _endpointName = endpointName;
            _address = address;
        }

        /// <summary>
        /// Refuses the license request
        /// </summary>
        internal RequestLicenseResponse RequestLicense(CustomerData customerData)
        {
            Logger.Write("Licensing web service stand-in at " + _address + " (" + _endpointName + ") refuses the license request.");
            return new RequestLicenseResponse { IsSuccessful = false, Result = RequestLicenseResult.None };
        }

        /// <summary>
        /// Knows no license
        /// </summary>
        internal LicenseInformation GetLicenseInformation(string licenseId, LicenseInformationFlags flags)
        {
            Logger.Write("Licensing web service stand-in at " + _address + " (" + _endpointName + ") does not know license " + licenseId + ".");
            return new LicenseInformation { IsSuccessful = false, LicenseStatus = LicenseStatus.NotExists };
        }
    }
}
