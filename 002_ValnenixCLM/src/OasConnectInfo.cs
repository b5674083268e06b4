using System;

namespace Valnenix.CLM
{
    /// <summary>
    /// How the application connects to the administration server that hosts the Central License
    /// Service.
    /// </summary>
    internal class OasConnectInfo
    {
        /// <summary>
        /// Name of the assembly that shows the connection progress
        /// </summary>
        internal string ConnectionProgressAssemblyName { get; set; }

        /// <summary>
        /// Whether the server was named on the command line; ServerLocation is then used
        /// </summary>
        internal bool ServerSwitchUsed { get; set; }

        /// <summary>
        /// The server given on the command line, as "address:port"
        /// </summary>
        internal string ServerLocation { get; set; }

        /// <summary>
        /// Handle of the window that owns the connection dialogs
        /// </summary>
        internal IntPtr ParentWindowHandle { get; set; }

        /// <summary>
        /// Whether the manage connections dialog is offered while connecting
        /// </summary>
        internal bool ShowManageConnections { get; set; }

        /// <summary>
        /// Whether the application runs without windows
        /// </summary>
        internal bool ConsoleMode { get; set; }

        /// <summary>
        /// Whether the directory service is used to find the server
        /// </summary>
        internal bool UseAdsToFindServer { get; set; }
    }
}
