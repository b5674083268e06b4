using System;

namespace Valnenix.CLM.LicensorService
{
    /// <summary>
    /// The parts of a license's information asked from the licensing web service.
    /// </summary>
    [Flags]
    internal enum LicenseInformationFlags
    {
        Status = 1,
    }
}
