using System.Runtime.InteropServices;

namespace MSAL
{
    /// <summary>
    /// The engine's token helper: two 32-bit words, each zero or a pointer to a 24-byte wide string
    /// (std.WideString): the access token at +0 and its expiry at +4.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct MSALHelpers
    {
    }

    /// <summary>The GCHandle word of an MSAL account (IAccount).</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct AccountHandle
    {
    }

    /// <summary>The GCHandle word of an MSAL client application (IClientApplicationBase).</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct ClientApplicationHandle
    {
    }
}
