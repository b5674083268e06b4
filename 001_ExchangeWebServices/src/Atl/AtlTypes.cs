using System.Runtime.InteropServices;

// The ATL module objects that the native declarations in Module1.cs name; the adapter passes
// pointers only.
namespace Atl
{
	[StructLayout(LayoutKind.Sequential, Size = 1)]
	internal struct CAtlComModule
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 1)]
	internal struct CAtlBaseModule
	{
	}
}
