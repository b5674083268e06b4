// Stand-in for the client access module of the administration server and the Central License
// Service behind it (a licence server). It always refuses: Connect makes no connection and
// answers false, so the caller takes its "no server" path. The server it is asked for comes
// from the caller, or else from the setting CentralLicenseServer, which points at this machine.
using System;
using System.Collections.Generic;
using Valnenix.CLM.Properties;
using Valnenix.Diagnostics;
using Valnenix.General;

namespace Valnenix.AdminServer.Common.Cam
{
    /// <summary>
    /// Stand-in client access module: refuses every connection.
    /// </summary>
    internal class ClientAccessModule : IDisposable
    {
        /// <summary>
        /// Address of the server last asked for
        /// </summary>
        internal string Address { get; private set; }

        /// <summary>
        /// Port of the server last asked for
        /// </summary>
        internal int Port { get; private set; }

        /// <summary>
        /// Always false: no connection is ever made
        /// </summary>
        internal bool Connected
        {
            get { return false; }
        }

        /// <summary>
        /// Refuses the connection to the given server, or to the configured one
        /// </summary>
        /// <returns>Always false</returns>
        internal bool Connect(ApplicationInfo applicationInfo, string connectionProgressAssemblyName, IntPtr parentWindowHandle,
            bool goThroughAds, bool showManageConnections, bool consoleMode, ServerInfo serverInfo, ref bool useAdsToFindServer)
        {
            ServerInfo server = serverInfo ?? new ServerInfo(Settings.Default.CentralLicenseServer);
            Address = server.Address;
            Port = server.Port;
            Logger.Write(string.Format("Central License Service stand-in at {0}:{1} refuses the connection of {2} {3}.",
                Address, Port, applicationInfo.Name, applicationInfo.Version));
            return false;
        }

        /// <summary>
        /// No services: there is no connection
        /// </summary>
        internal bool GetServiceList(out List<ServiceInformation> serviceList)
        {
            serviceList = new List<ServiceInformation>();
            return false;
        }

        /// <summary>
        /// Refuses to open a service: there is no connection
        /// </summary>
        internal bool OpenServiceByServiceName(string serviceName, CommandObjectType objectType, ref uint sessionNumber)
        {
            return false;
        }

        /// <summary>
        /// Refuses every command: there is no connection
        /// </summary>
        internal bool DoServiceCommand(uint sessionNumber, uint commandCode, object parameters, out object result)
        {
            result = null;
            return false;
        }

        /// <summary>
        /// Gives up a connection attempt
        /// </summary>
        internal void BailOut()
        {
        }

        public void Dispose()
        {
        }
    }
}
