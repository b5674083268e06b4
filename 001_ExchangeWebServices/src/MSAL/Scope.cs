namespace MSAL
{
    /// <summary>
    /// The permission that a token is asked for. Its value is an int, the key of the Scope-keyed
    /// trees.
    /// </summary>
    internal enum Scope
    {
        /// <summary>Exchange Web Services on behalf of the signed-in user.</summary>
        ExchangeUser = 1,
        /// <summary>Every permission granted to the application for Exchange.</summary>
        ExchangeDefault = 2,
    }
}
