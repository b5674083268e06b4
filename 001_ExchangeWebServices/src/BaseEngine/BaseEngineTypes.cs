using System.Runtime.InteropServices;

// The engine's base property types. The adapter hands them to native routines only; their size is
// not shown by the adapter's code, except where noted.
namespace BaseEngine
{
	[StructLayout(LayoutKind.Sequential, Size = 1)]
	internal struct PropertyMap
	{
	}

	/// <summary>A 32-bit MAPI property tag: type in the low half, id in the high half.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct PropertyTag
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 1)]
	internal struct PropertyName
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 1)]
	internal struct PropertyValue
	{
	}

	/// <summary>A GUID in its 16-byte flat form.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct FlatGUID
	{
	}
}
