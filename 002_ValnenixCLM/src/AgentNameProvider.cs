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
        private readonly Dictionary<PowerControlsAgent, string> _agentNames;

        /// <summary>
        /// Constructor for an application without OEM licensees
        /// </summary>
        /// <param name="encryptionMap">The agents of the application and their license codes</param>
        internal AgentNameProvider(EncryptionDictionary encryptionMap)
            : this(encryptionMap, new Dictionary<PowerControlsAgent, string>(), new Dictionary<string, string>())
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="encryptionMap">The agents of the application and their license codes</param>
        /// <param name="agentNames">The displayable names of the agents</param>
        /// <param name="oemDict">The OEM licensees known to the application</param>
        internal AgentNameProvider(EncryptionDictionary encryptionMap, Dictionary<PowerControlsAgent, string> agentNames, Dictionary<string, string> oemDict)
        {
            _encryptionMap = encryptionMap ?? new EncryptionDictionary();
            _agentNames = agentNames;
            OemDict = oemDict;
        }

        public Dictionary<string, string> OemDict { get; private set; }

        public bool TryGetAgentName(PowerControlsAgent agent, out string agentName)
        {
            // Only agents of this application's map are known; an unnamed one is shown by its
            // enum name.
            agentName = "";
            if (!_encryptionMap.ContainsKey(agent))
            {
                return false;
            }

            if (!_agentNames.TryGetValue(agent, out agentName))
            {
                agentName = agent.ToString();
            }

            return true;
        }
    }
}
