namespace Valnenix.General
{
    /// <summary>
    /// Name and version of the application that connects to a server.
    /// </summary>
    internal class ApplicationInfo
    {
        /// <summary>
        /// Constructor
        /// </summary>
        internal ApplicationInfo(string name, string version)
        {
            Name = name;
            Version = version;
        }

        /// <summary>
        /// Name of the application
        /// </summary>
        internal string Name { get; private set; }

        /// <summary>
        /// Version of the application
        /// </summary>
        internal string Version { get; private set; }
    }
}
