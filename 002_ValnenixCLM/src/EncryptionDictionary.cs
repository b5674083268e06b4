using System.Collections.Generic;
using Valnenix.CLM.SharedTypes.PowerControlsAgents;

namespace Valnenix.CLM
{
    /// <summary>
    /// A map of encryption values: the code under which each agent is listed in a license.
    /// </summary>
    internal class EncryptionDictionary : Dictionary<PowerControlsAgent, string>
    {
    }
}
