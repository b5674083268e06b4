using System.Collections.Generic;
using Valnenix.CLM.SharedTypes.PowerControlsAgents;

namespace Valnenix.CLM.Interfaces
{
    /// <summary>
    /// Resolves agent names from identifiers.
    /// </summary>
    internal interface IAgentNameProvider
    {
        /// <summary>
        /// The OEM licensees known to the application: OEM code in a license → licensee name
        /// </summary>
        Dictionary<string, string> OemDict { get; }

        /// <summary>
        /// Gets the displayable name of an agent
        /// </summary>
        /// <returns>Whether the agent is known</returns>
        bool TryGetAgentName(PowerControlsAgent agent, out string agentName);
    }
}
