using System.Runtime.InteropServices;

// The engine's interfaces as the adapter sees them: native objects that begin with their virtual
// function table pointer (one 32-bit word). The adapter only passes pointers to them.
namespace EngineInterfaces
{
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct IBaseObject
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct IMessage
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct IFolder
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct IAttachment
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct IPropertyValue
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct IPropertyMap
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct IPropertyName
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct IEntryId
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct IEngineFactory
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct IDataStore
	{
	}

	/// <summary>The engine's message kind, read from a property value.</summary>
	internal enum MessageType
	{
	}

	/// <summary>The engine's folder kind, read from a property value.</summary>
	internal enum FolderType
	{
	}

	/// <summary>Flags for copying or exporting a message or attachment to a file.</summary>
	[System.Flags]
	internal enum CopyOptions
	{
	}
}
