namespace Valnenix.CLM
{
    /// <summary>
    /// The displayable name, version and unique identifier of the application that uses licensing.
    /// </summary>
    internal class ClientIdentifier
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="applicationName">Displayable name of the application</param>
        /// <param name="applicationVersion">Version of the application</param>
        /// <param name="applicationId">Unique identifier of the application</param>
        internal ClientIdentifier(string applicationName, string applicationVersion, ApplicationId applicationId)
        {
            ApplicationName = applicationName;
            ApplicationVersion = applicationVersion;
            ApplicationId = applicationId;
        }

        /// <summary>
        /// Displayable name of the application
        /// </summary>
        internal string ApplicationName { get; private set; }

        /// <summary>
        /// Version of the application
        /// </summary>
        internal string ApplicationVersion { get; private set; }

        /// <summary>
        /// Unique identifier of the application
        /// </summary>
        internal ApplicationId ApplicationId { get; private set; }
    }
}
