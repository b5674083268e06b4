namespace Valnenix.OEM.CLM.OEM
{
    /// <summary>
    /// Checks the sources of an OEM licensee: with a licensee every source may be used, and
    /// without one none may.
    /// </summary>
    internal class OEMLicenseChecker : IOEMLicenseChecker
    {
        private readonly string _licensee;

        internal OEMLicenseChecker(string licensee)
        {
            _licensee = licensee;
        }

        public bool IsAValidOEMPath(OEMCheckInformation oemCheckInformation, string sourceId, ref string errorMessage)
        {
            if (_licensee == null)
            {
                errorMessage = "The license names no OEM licensee, so source '" + sourceId + "' is not authorised.";
                return false;
            }

            return true;
        }
    }
}
