using System.Runtime.InteropServices;

// Standard-library values that the engine's native routines in Module1.cs take and give. The
// adapter's managed code only passes pointers to them.
namespace Std
{
    /// <summary>
    /// A string in its 32-bit layout: 16 bytes of inline characters or a pointer to them at +0,
    /// the length at +16 and the capacity at +20.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct br
    {
    }

    /// <summary>A property's data value. Its size is not shown by the adapter's code.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct lk
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct ly
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct ag
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct iv
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct iu
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct bq
    {
    }
}
