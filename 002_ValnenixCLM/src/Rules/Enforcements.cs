namespace Valnenix.CLM.SharedTypes.Rules
{
    /// <summary>
    /// How strictly a license is enforced.
    /// </summary>
    internal enum Enforcements
    {
        Unrestricted = 0,
        Restricted,
    }
}
