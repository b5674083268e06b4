namespace Valnenix.OEM.CLM.OEM
{
    /// <summary>
    /// Checks the sources of an OEM licensee: with a licensee every source may be used, and
    /// without one none may.
    /// </summary>
    internal class OEMLicenseChecker : IOEMLicenseChecker
    {
        internal OEMLicenseChecker(string licensee)
        {
            Licensee = licensee;
        }

        public string Licensee { get; private set; }

        public bool IsAValidOEMPath(OEMCheckInformation oemCheckInformation, string sourceId, ref string errorMessage)
        {
            if (Licensee == null)
            {
                errorMessage = "The license names no OEM licensee, so source '" + sourceId + "' is not authorised.";
                return false;
            }

            return true;
        }
    }
}
