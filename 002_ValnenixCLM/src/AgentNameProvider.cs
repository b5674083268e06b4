using System.Collections.Generic;
using Valnenix.CLM.Interfaces;
using Valnenix.CLM.SharedTypes.PowerControlsAgents;

namespace Valnenix.CLM
{
    /// <summary>
    /// Resolves the names of the agents that an encryption map lists.
    /// </summary>
    internal class AgentNameProvider : IAgentNameProvider
    {
        private readonly EncryptionDictionary _encryptionMap;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="encryptionMap">The agents of the application and their license codes</param>
        internal AgentNameProvider(EncryptionDictionary encryptionMap)
        {
            _encryptionMap = encryptionMap ?? new EncryptionDictionary();
            OemDict = new Dictionary<string, string>();
        }

        public Dictionary<string, string> OemDict { get; private set; }

        public bool TryGetAgentName(PowerControlsAgent agent, out string agentName)
        {
            // Only agents of this application's map are known, shown by their enum name.
            agentName = _encryptionMap.ContainsKey(agent) ? agent.ToString() : "";
            return agentName.Length > 0;
        }
    }
}
