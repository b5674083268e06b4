using Microsoft.Win32;
using Valnenix.CLM.Interfaces;
using Valnenix.CLM.Tokeniser;

namespace Valnenix.CLM
{
    /// <summary>
    /// Creates registry services for licensing data.
    /// </summary>
    internal class RegistryServiceFactory : IRegistryServiceFactory
    {
        public IRegistryService CreateRegistryLicenseHistoryService(ApplicationId applicationId, RegistryKey hive)
        {
            // One history key per application: ...\LicenseHistory\{application id}
            return new RegistryService(Expander.ExpandTokenisedString(TokenisedStrings.STR_REGISTRY_LICENSE_HISTORY_PATH) + "\\" + applicationId, hive);
        }
    }
}
