using System.Runtime.InteropServices;

// Standard-library values that the engine's native routines in Module1.cs take and give, beside
// the wide string (WideString) in ContainerTypes.cs. The adapter's managed code only passes
// pointers to them.
namespace std
{
    /// <summary>A property's data value. Its size is not shown by the adapter's code.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct PropertyData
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
