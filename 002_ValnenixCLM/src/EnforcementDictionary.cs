using System.Collections.Generic;

namespace Valnenix.CLM
{
    /// <summary>
    /// A map of enforcement flags: the name of each license flag and whether the application
    /// enforces it.
    /// </summary>
    internal class EnforcementDictionary : Dictionary<string, bool>
    {
    }
}
