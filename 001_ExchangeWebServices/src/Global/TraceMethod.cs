using System.Runtime.InteropServices;

namespace Valnenix.Logging.Native.Global
{
	/// <summary>
	/// The native trace scope of one method, set and extended by SetTraceMethod and
	/// ConcatTraceMethod. Its size is not shown by the adapter's code.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 1)]
	internal struct TraceMethod
	{
	}
}
