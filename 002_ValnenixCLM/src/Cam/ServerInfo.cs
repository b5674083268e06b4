using System;
using System.Globalization;

namespace Valnenix.AdminServer.Common.Cam
{
    /// <summary>
    /// The address and port of an administration server.
    /// </summary>
    internal class ServerInfo
    {
        /// <summary>
        /// Parses a server location of the form "address:port"
        /// </summary>
        /// <param name="location">The server location</param>
        internal ServerInfo(string location)
        {
            int colon = location.LastIndexOf(':');
            if (colon <= 0)
            {
                throw new FormatException("Server location is not of the form address:port: " + location);
            }

            Address = location.Substring(0, colon);
            Port = int.Parse(location.Substring(colon + 1), NumberStyles.None, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Host name or address of the server
        /// </summary>
        internal string Address { get; private set; }

        /// <summary>
        /// Port of the server
        /// </summary>
        internal int Port { get; private set; }
    }
}
