namespace Valnenix.PCAS.ServerInterface
{
    /// <summary>
    /// Answers of the quota modules of the Central License Service.
    /// </summary>
    internal enum QuotaErrorCode
    {
        unknown = 0,
        ok,
        permissionDenied,
    }
}
