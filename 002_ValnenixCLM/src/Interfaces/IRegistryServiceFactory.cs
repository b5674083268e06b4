using Microsoft.Win32;

namespace Valnenix.CLM.Interfaces
{
    /// <summary>
    /// Creates registry services for licensing data.
    /// </summary>
    internal interface IRegistryServiceFactory
    {
        /// <summary>
        /// Creates the service over the license history key of an application
        /// </summary>
        /// <param name="applicationId">The application</param>
        /// <param name="hive">The registry hive</param>
        IRegistryService CreateRegistryLicenseHistoryService(ApplicationId applicationId, RegistryKey hive);
    }
}
