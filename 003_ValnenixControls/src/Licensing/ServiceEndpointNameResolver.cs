using System.Text;

namespace Valnenix.Controls.Licensing
{
    /// <summary>
    /// This class derives the name of the wsHttp binding endpoint for a specified operational
    /// site location and for a particular location.
    /// </summary>
    public class ServiceEndpointNameResolver
    {
        /// <summary>
        /// Gets the endpoint configuration name for a specified site location and service.
        /// </summary>
        /// <param name="location">The server location</param>
        /// <param name="isForServerService">If <b>true</b>, the endpoint is for the server
        /// administration service; otherwise <b>false</b> indicates that the endpoint is for
        /// the licensing service.</param>
        /// <returns>The configuration endpoint name consistent with the options that are
        /// provided in the application configuration file.</returns>
        public static string GetEndpointNameForService(ServerLocation location, bool isForServerService)
        {
            StringBuilder endpoint = new StringBuilder(isForServerService
                ? "WSHttpBinding_ILicensorServerService"
                : "WSHttpBinding_ILicensorService");

            // None yields the bare name. Any other location appends "_" and the member name, so
            // renaming a ServerLocation member changes the endpoint name that must exist in the
            // configuration file.
            if (location != ServerLocation.None)
            {
                endpoint.Append("_" + System.Enum.GetName(typeof(ServerLocation), location));
            }

            return endpoint.ToString();
        }
    }
}
