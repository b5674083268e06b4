using System.Runtime.InteropServices;

// The Windows and C runtime structures that the native declarations in Module1.cs name, in their
// 32-bit layouts. The adapter's managed code only passes pointers to them.

/// <summary>A Win32 critical section: six 32-bit words.</summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct _RTL_CRITICAL_SECTION
{
}

/// <summary>A module handle (HINSTANCE).</summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct HINSTANCE__
{
}

/// <summary>A resource handle (HRSRC).</summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct HRSRC__
{
}

/// <summary>The C runtime's locale pair: two pointers.</summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct __crt_locale_pointers
{
}

/// <summary>The message pointer and the flag that says whether it is freed with the exception.</summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct __std_exception_data
{
}

/// <summary>The compiler's description of a thrown C++ type: four 32-bit words.</summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct _s__ThrowInfo
{
}

/// <summary>The exception record and context pointers.</summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct _EXCEPTION_POINTERS
{
}

/// <summary>The empty tag that selects a compressed pair's one-argument constructor.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct _One_then_variadic_args_t
{
}

/// <summary>
/// One owned block: its first 32-bit word points to a 4-byte allocation, or is zero.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct NativeBuffer
{
}

/// <summary>
/// The MAPI type half of a property tag. The adapter names no value itself.
/// </summary>
internal enum PropertyTypes
{
}
