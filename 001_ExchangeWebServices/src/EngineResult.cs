/// <summary>
/// The result that the adapter's functions hand back to the engine. Only the values that the
/// adapter returns are declared.
/// </summary>
internal enum EngineResult : uint
{
	/// <summary>The call did what was asked.</summary>
	EngineSuccess = 0,
	/// <summary>Nothing to give, or the request was refused.</summary>
	EngineFailure = 1,
	/// <summary>A null or empty argument or value.</summary>
	EngineInvalidArgument = 2,
	/// <summary>The caller's buffer is too small; the size needed was written back.</summary>
	EngineBufferTooSmall = 3,
	/// <summary>The engine leaves this object out and goes on with the next.</summary>
	EngineSkipObject = 4,
	/// <summary>The content cannot be read.</summary>
	EngineReadFailed = 6,
	/// <summary>The operation is not implemented for this kind of object.</summary>
	EngineNotImplemented = 7,
	/// <summary>The object cannot be exported to a file.</summary>
	EngineExportFailed = 9,
}
