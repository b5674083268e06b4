using Valnenix.CLM.Tokeniser;

namespace Valnenix.CLM
{
    /// <summary>
    /// Gives the registry root path of the application's licensing data.
    /// </summary>
    internal class RegistryRootPathProvider
    {
        /// <summary>
        /// Gets the registry root path
        /// </summary>
        internal string GetPath()
        {
            return Expander.ExpandTokenisedString(TokenisedStrings.STR_REGISTRY_ROOT_PATH);
        }
    }
}
