namespace Valnenix.CLM.LicensorService
{
    /// <summary>
    /// The details a customer gives when requesting a license code.
    /// </summary>
    internal class CustomerData
    {
        internal string Name { get; set; }

        internal string Company { get; set; }

        internal string Email { get; set; }

        internal string Country { get; set; }
    }
}
