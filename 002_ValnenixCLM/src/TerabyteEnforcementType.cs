namespace Valnenix.CLM
{
    /// <summary>
    /// How the terabyte limit of a license is enforced.
    /// </summary>
    internal enum TerabyteEnforcementType
    {
        None = 0,
        Local,
        Online,
    }
}
