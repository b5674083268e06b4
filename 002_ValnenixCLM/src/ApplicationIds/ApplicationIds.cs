namespace Valnenix.CLM.SharedTypes.ApplicationIds
{
    /// <summary>
    /// The identifiers of the suite's applications. Each application passes its own
    /// <see cref="ApplicationId"/> in its <see cref="ClientIdentifier"/>.
    /// </summary>
    internal static class ApplicationIds
    {
    }
}
