using System.Runtime.InteropServices;

namespace Native
{
	/// <summary>
	/// The engine's progress reporter, kept in Module1's fixed-address statics. Its size is not
	/// shown by the adapter's code.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 1)]
	internal struct Progress
	{
	}
}
