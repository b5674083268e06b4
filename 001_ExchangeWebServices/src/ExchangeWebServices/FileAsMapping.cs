namespace ExchangeWebServices
{
    /// <summary>
    /// One entry of the FileAs mapping dictionary, keyed by a 32-bit value. The adapter's code reads
    /// none of its members.
    /// </summary>
    internal class FileAsMapping
    {
    }
}
