using System.Runtime.InteropServices;

// The application's shared tables that Module1 keeps in fixed-address statics. Each is a reference
// (one 32-bit pointer word) to the engine's object.
namespace App
{
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct PropertyMapRef
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct NameTableRef
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct KeyStoreRef
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct KeyHandleRef
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct DataCollectionRef
	{
	}
}
