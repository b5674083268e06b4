/*
 * Bridges native adapter blocks to managed Exchange Web Services objects, MSAL token results and
 * native string and tree storage. Managed objects are held through GCHandles stored as 32-bit
 * words inside native blocks. The Get...FromHandle readers resolve those words, and the Free...
 * functions free the handle and zero its word. The Delete...Adapter functions release the handle 4
 * bytes into an 8-byte adapter and then free the adapter. Token acquisition keeps an access token
 * and its expiry as native wide strings in two slots of an MSALHelpers block;
 * InitializeMsalHelpers must zero those slots before GetAccessToken and GetTokenExpiration copy
 * them out through CopyWideStringToBuffer. The remaining helpers read the wide-string layout and
 * walk, allocate and free nodes of native linked tree containers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using EngineInterfaces;
using ExchangeWebServices;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;
using MSAL;
using msclr;
using std;

internal partial class Module1
{
	/// <summary>
	/// Reports zero recipients and succeeds without reading the handle or includeBcc. The write
	/// goes through an int cast, so the whole 32-bit count word becomes 0.
	/// </summary>
	internal static unsafe EngineResult CountRecipientsForItem(ItemHandle* e, uint* count, [MarshalAs(UnmanagedType.U1)] bool includeBcc)
	{
		*(int*)count = 0;
		return EngineResult.EngineSuccess;
	}

	/// <summary>
	/// Yields no property set, so callers receive null for item handles.
	/// </summary>
	internal static unsafe PropertySet GetPropertySetForItem(ItemHandle* e)
	{
		return null;
	}

	/// <summary>
	/// Builds a new empty list on each call, so a caller can add to it without affecting later
	/// calls.
	/// </summary>
	internal static unsafe List<ExtendedProperty> GetExtendedPropertiesForItem(ItemHandle* e)
	{
		return new List<ExtendedProperty>();
	}

	/// <summary>
	/// Reports that the property was not set; neither the handle nor the value is read.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool TrySetPropertyValueForItem(ItemHandle* e, IPropertyValue* prop)
	{
		return false;
	}

	/// <summary>
	/// Gives EngineNotImplemented for item handles and leaves the map unread.
	/// </summary>
	internal static unsafe EngineResult ApplyPropertyMapForItem(ItemHandle* e, IPropertyMap* propMap)
	{
		return EngineResult.EngineNotImplemented;
	}

	/// <summary>
	/// Creates or updates the item. One that IsNew is saved into parentFolderId; any other is
	/// updated with AutoResolve, and parentFolderId is then ignored. Exceptions from Save or Update
	/// are not caught here, so EngineSuccess comes back only when the call completes.
	/// </summary>
	internal static unsafe EngineResult SaveOrUpdateForItem(ItemHandle* e, FolderId parentFolderId)
	{
		// The managed item's GCHandle word sits 4 bytes into the handle block, the same offset the
		// adapter release functions below use.
		ItemPointer* ptr = (ItemPointer*)((byte*)e + 4);
		if (GetItemFromHandle(ptr).IsNew)
		{
			GetItemFromHandle(ptr).Save(parentFolderId);
		}
		else
		{
			GetItemFromHandle(ptr).Update(ConflictResolutionMode.AutoResolve);
		}
		return EngineResult.EngineSuccess;
	}

	/// <summary>
	/// Task counterpart of CountRecipientsForItem, with the same zero result.
	/// </summary>
	internal static unsafe EngineResult CountRecipientsForTask(TaskHandle* e, uint* count, [MarshalAs(UnmanagedType.U1)] bool includeBcc)
	{
		*(int*)count = 0;
		return EngineResult.EngineSuccess;
	}

	internal static unsafe PropertySet GetPropertySetForTask(TaskHandle* e)
	{
		return null;
	}

	internal static unsafe List<ExtendedProperty> GetExtendedPropertiesForTask(TaskHandle* e)
	{
		return new List<ExtendedProperty>();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool TrySetPropertyValueForTask(TaskHandle* e, IPropertyValue* prop)
	{
		return false;
	}

	internal static unsafe EngineResult ApplyPropertyMapForTask(TaskHandle* e, IPropertyMap* propMap)
	{
		return EngineResult.EngineNotImplemented;
	}

	/// <summary>
	/// Task counterpart of SaveOrUpdateForItem, resolving the handle word at offset 4 through
	/// GetTaskFromHandle.
	/// </summary>
	internal static unsafe EngineResult SaveOrUpdateForTask(TaskHandle* e, FolderId parentFolderId)
	{
		TaskPointer* ptr = (TaskPointer*)((byte*)e + 4);
		if (GetTaskFromHandle(ptr).IsNew)
		{
			GetTaskFromHandle(ptr).Save(parentFolderId);
		}
		else
		{
			GetTaskFromHandle(ptr).Update(ConflictResolutionMode.AutoResolve);
		}
		return EngineResult.EngineSuccess;
	}

	/// <summary>
	/// Persona counterpart of CountRecipientsForItem.
	/// </summary>
	internal static unsafe EngineResult CountRecipientsForPersona(PersonaHandle* e, uint* count, [MarshalAs(UnmanagedType.U1)] bool includeBcc)
	{
		*(int*)count = 0;
		return EngineResult.EngineSuccess;
	}

	internal static unsafe PropertySet GetPropertySetForPersona(PersonaHandle* e)
	{
		return null;
	}

	internal static unsafe List<ExtendedProperty> GetExtendedPropertiesForPersona(PersonaHandle* e)
	{
		return new List<ExtendedProperty>();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool TrySetPropertyValueForPersona(PersonaHandle* e, IPropertyValue* prop)
	{
		return false;
	}

	internal static unsafe EngineResult ApplyPropertyMapForPersona(PersonaHandle* e, IPropertyMap* propMap)
	{
		return EngineResult.EngineNotImplemented;
	}

	/// <summary>
	/// Persona counterpart of SaveOrUpdateForItem; create-versus-update is chosen by IsNew in the
	/// same way.
	/// </summary>
	internal static unsafe EngineResult SaveOrUpdateForPersona(PersonaHandle* e, FolderId parentFolderId)
	{
		PersonaPointer* ptr = (PersonaPointer*)((byte*)e + 4);
		if (GetPersonaFromHandle(ptr).IsNew)
		{
			GetPersonaFromHandle(ptr).Save(parentFolderId);
		}
		else
		{
			GetPersonaFromHandle(ptr).Update(ConflictResolutionMode.AutoResolve);
		}
		return EngineResult.EngineSuccess;
	}

	/// <summary>
	/// Post item counterpart of CountRecipientsForItem.
	/// </summary>
	internal static unsafe EngineResult CountRecipientsForPostItem(PostItemHandle* e, uint* count, [MarshalAs(UnmanagedType.U1)] bool includeBcc)
	{
		*(int*)count = 0;
		return EngineResult.EngineSuccess;
	}

	internal static unsafe PropertySet GetPropertySetForPostItem(PostItemHandle* e)
	{
		return null;
	}

	internal static unsafe List<ExtendedProperty> GetExtendedPropertiesForPostItem(PostItemHandle* e)
	{
		return new List<ExtendedProperty>();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool TrySetPropertyValueForPostItem(PostItemHandle* e, IPropertyValue* prop)
	{
		return false;
	}

	internal static unsafe EngineResult ApplyPropertyMapForPostItem(PostItemHandle* e, IPropertyMap* propMap)
	{
		return EngineResult.EngineNotImplemented;
	}

	/// <summary>
	/// Post item counterpart of SaveOrUpdateForItem, with the handle word at offset 4.
	/// </summary>
	internal static unsafe EngineResult SaveOrUpdateForPostItem(PostItemHandle* e, FolderId parentFolderId)
	{
		PostItemPointer* ptr = (PostItemPointer*)((byte*)e + 4);
		if (GetPostItemFromHandle(ptr).IsNew)
		{
			GetPostItemFromHandle(ptr).Save(parentFolderId);
		}
		else
		{
			GetPostItemFromHandle(ptr).Update(ConflictResolutionMode.AutoResolve);
		}
		return EngineResult.EngineSuccess;
	}

	/// <summary>
	/// Message counterpart of CountRecipientsForItem.
	/// </summary>
	internal static unsafe EngineResult CountRecipientsForMessage(MessageHandle* e, uint* count, [MarshalAs(UnmanagedType.U1)] bool includeBcc)
	{
		*(int*)count = 0;
		return EngineResult.EngineSuccess;
	}

	internal static unsafe PropertySet GetPropertySetForMessage(MessageHandle* e)
	{
		return null;
	}

	internal static unsafe List<ExtendedProperty> GetExtendedPropertiesForMessage(MessageHandle* e)
	{
		return new List<ExtendedProperty>();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool TrySetPropertyValueForMessage(MessageHandle* e, IPropertyValue* prop)
	{
		return false;
	}

	internal static unsafe EngineResult ApplyPropertyMapForMessage(MessageHandle* e, IPropertyMap* propMap)
	{
		return EngineResult.EngineNotImplemented;
	}

	/// <summary>
	/// Message counterpart of SaveOrUpdateForItem, resolving through GetMessageFromHandle.
	/// </summary>
	internal static unsafe EngineResult SaveOrUpdateForMessage(MessageHandle* e, FolderId parentFolderId)
	{
		MessagePointer* ptr = (MessagePointer*)((byte*)e + 4);
		if (GetMessageFromHandle(ptr).IsNew)
		{
			GetMessageFromHandle(ptr).Save(parentFolderId);
		}
		else
		{
			GetMessageFromHandle(ptr).Update(ConflictResolutionMode.AutoResolve);
		}
		return EngineResult.EngineSuccess;
	}

	/// <summary>
	/// Converts the 32-bit word at e to a GCHandle and casts its target. A zero word makes the
	/// conversion throw InvalidOperationException, so this is only usable while the slot holds an
	/// allocated handle.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe PostItem GetPostItemFromHandle(PostItemPointer* e)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)e);
		return (PostItem)handle.Target;
	}

	/// <summary>
	/// Frees the handle and then zeroes the word, so that a zero word marks an empty slot. A second
	/// call on the same slot would convert a zero word and throw.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreePostItemHandle(PostItemPointer* e)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)e);
		handle.Free();
		*(int*)e = 0;
	}

	/// <summary>
	/// Persona reader; it follows the same rules as GetPostItemFromHandle.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe Persona GetPersonaFromHandle(PersonaPointer* e)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)e);
		return (Persona)handle.Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreePersonaHandle(PersonaPointer* e)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)e);
		handle.Free();
		*(int*)e = 0;
	}

	/// <summary>
	/// Task reader; it follows the same rules as GetPostItemFromHandle.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe Task GetTaskFromHandle(TaskPointer* e)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)e);
		return (Task)handle.Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeTaskHandle(TaskPointer* e)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)e);
		handle.Free();
		*(int*)e = 0;
	}

	/// <summary>
	/// Shared free-and-zero routine that the contact, contact group, appointment, e-mail message
	/// and message release functions route through.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeAdapterHandle(AdapterGCHandle* e)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)e);
		handle.Free();
		*(int*)e = 0;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeCachedValueHandle(CachedValueGCHandle* e)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)e);
		handle.Free();
		*(int*)e = 0;
	}

	/// <summary>
	/// The contact handle lives 4 bytes into the holder; the holder's own memory is not freed.
	/// </summary>
	internal static unsafe void ReleaseNestedContactHandle(ContactHandleHolder* e)
	{
		ReleaseContactHandle((ContactGCHandle*)((byte*)e + 4));
	}

	internal static unsafe void ReleaseNestedContactGroupHandle(ContactGroupHandleHolder* e)
	{
		ReleaseContactGroupHandle((ContactGroupGCHandle*)((byte*)e + 4));
	}

	/// <summary>
	/// Frees a message adapter owned through the word at e, where a zero word means nothing is
	/// owned. Otherwise the handle at +4 is released before the 8-byte block is freed, because the
	/// handle word lies inside that block. The owner word itself is not cleared.
	/// </summary>
	internal static unsafe void DeleteMessageAdapterHandle(MessageHandleOwner* e)
	{
		int num = *(int*)e;
		if (num == 0)
		{
			return;
		}
		MessageHandle* ptr = (MessageHandle*)num;
		if (ptr != null)
		{
			ReleaseMessageHandle((MessageGCHandle*)((byte*)ptr + 4));
			DeleteMemory(ptr, 8u);
		}
	}

	/// <summary>
	/// Post item version of the adapter delete; ReleasePostItemSlot frees the handle at +4 before
	/// the 8-byte block is released.
	/// </summary>
	internal static unsafe void DeletePostItemAdapter(PostItemHandleOwner* e)
	{
		int num = *(int*)e;
		if (num != 0)
		{
			PostItemHandle* ptr = (PostItemHandle*)num;
			ReleasePostItemSlot(ptr);
			DeleteMemory(ptr, 8u);
		}
	}

	/// <summary>
	/// Persona version of the adapter delete, with the same order: handle at +4 first, then the
	/// 8-byte block.
	/// </summary>
	internal static unsafe void DeletePersonaAdapter(PersonaHandleOwner* e)
	{
		int num = *(int*)e;
		if (num != 0)
		{
			PersonaHandle* ptr = (PersonaHandle*)num;
			if (ptr != null)
			{
				ReleasePersonaHandle((PersonaGCHandle*)((byte*)ptr + 4));
				DeleteMemory(ptr, 8u);
			}
		}
	}

	/// <summary>
	/// Contact group version of the adapter delete.
	/// </summary>
	internal static unsafe void DeleteContactGroupAdapter(ContactGroupAdapterOwner* e)
	{
		int num = *(int*)e;
		if (num == 0)
		{
			return;
		}
		ContactGroupMessageAdapter* ptr = (ContactGroupMessageAdapter*)num;
		if (ptr != null)
		{
			ReleaseContactGroupHandle((ContactGroupGCHandle*)((byte*)ptr + 4));
			DeleteMemory(ptr, 8u);
		}
	}

	/// <summary>
	/// Contact version of the adapter delete.
	/// </summary>
	internal static unsafe void DeleteContactAdapter(ContactAdapterOwner* e)
	{
		int num = *(int*)e;
		if (num == 0)
		{
			return;
		}
		ContactMessageAdapter* ptr = (ContactMessageAdapter*)num;
		if (ptr != null)
		{
			ReleaseContactHandle((ContactGCHandle*)((byte*)ptr + 4));
			DeleteMemory(ptr, 8u);
		}
	}

	/// <summary>
	/// Appointment version of the adapter delete.
	/// </summary>
	internal static unsafe void DeleteAppointmentAdapter(AppointmentAdapterOwner* e)
	{
		int num = *(int*)e;
		if (num == 0)
		{
			return;
		}
		AppointmentMessageAdapter* ptr = (AppointmentMessageAdapter*)num;
		if (ptr != null)
		{
			ReleaseAppointmentHandle((AppointmentGCHandle*)((byte*)ptr + 4));
			DeleteMemory(ptr, 8u);
		}
	}

	/// <summary>
	/// Task version of the adapter delete.
	/// </summary>
	internal static unsafe void DeleteTaskAdapter(TaskAdapterOwner* e)
	{
		int num = *(int*)e;
		if (num == 0)
		{
			return;
		}
		TaskMessageAdapter* ptr = (TaskMessageAdapter*)num;
		if (ptr != null)
		{
			ReleaseTaskHandle((TaskGCHandle*)((byte*)ptr + 4));
			DeleteMemory(ptr, 8u);
		}
	}

	/// <summary>
	/// E-mail version of the adapter delete.
	/// </summary>
	internal static unsafe void DeleteEmailAdapter(EmailAdapterOwner* e)
	{
		int num = *(int*)e;
		if (num == 0)
		{
			return;
		}
		EmailMessageAdapter* ptr = (EmailMessageAdapter*)num;
		if (ptr != null)
		{
			ReleaseEmailMessageHandle((EmailMessageGCHandle*)((byte*)ptr + 4));
			DeleteMemory(ptr, 8u);
		}
	}

	/// <summary>
	/// Searches the wide string for the null-terminated pattern _Ptr, starting at character _Off,
	/// and returns what FindWideCharacters returns. The pattern length comes from scanning to its
	/// terminator: for "ab" the pointer moves 4 bytes, and 4 &gt;&gt; 1 gives 2 characters.
	/// </summary>
	internal static unsafe uint FindWideString(WideString* e, ushort* _Ptr, uint _Off)
	{
		ushort* ptr = _Ptr;
		if (*(short*)_Ptr != 0)
		{
			do
			{
				ptr = (ushort*)((byte*)ptr + 2);
			}
			while (*(short*)ptr != 0);
		}
		uint patternLength = (uint)((int)((byte*)ptr - (byte*)_Ptr) >> 1);
		// The length in characters is the word at +16 and the capacity is the word at +20. A
		// capacity of 8 or more means the characters are in a separate buffer whose address is the
		// word at +0; otherwise they are stored inline from +0, matching NewWideString.
		uint textLength = (uint)*(int*)((byte*)e + 16);
		ushort* chars = (ushort*)e;
		if (8u <= (uint)*(int*)((byte*)e + 20))
		{
			chars = (ushort*)*(int*)e;
		}
		return FindWideCharacters(chars, textLength, _Off, _Ptr, patternLength);
	}

	/// <summary>
	/// Releases the task handle at +4 of a task adapter but leaves the adapter block allocated.
	/// </summary>
	internal static unsafe void ReleaseTaskSlot(TaskHandle* e)
	{
		ReleaseTaskHandle((TaskGCHandle*)((byte*)e + 4));
	}

	/// <summary>
	/// Writes the adapter address read from *p into the owner word. Neither tag nor the deleter
	/// argument is read; the word written here is what the matching Delete...Adapter function reads
	/// back.
	/// </summary>
	internal static unsafe AdapterOwner* AssignEmailMessageAdapter(AdapterOwner* e, _One_then_variadic_args_t tag, EmailAdapterDeleter* _Val, EmailMessageAdapter** p)
	{
		*(int*)e = *(int*)p;
		return e;
	}

	internal static unsafe AdapterOwner* AssignTaskMessageAdapter(AdapterOwner* e, _One_then_variadic_args_t tag, TaskAdapterDeleter* _Val, TaskMessageAdapter** p)
	{
		*(int*)e = *(int*)p;
		return e;
	}

	internal static unsafe AdapterOwner* AssignAppointmentMessageAdapter(AdapterOwner* e, _One_then_variadic_args_t tag, AppointmentAdapterDeleter* _Val, AppointmentMessageAdapter** p)
	{
		*(int*)e = *(int*)p;
		return e;
	}

	internal static unsafe AdapterOwner* AssignContactMessageAdapter(AdapterOwner* e, _One_then_variadic_args_t tag, ContactAdapterDeleter* _Val, ContactMessageAdapter** p)
	{
		*(int*)e = *(int*)p;
		return e;
	}

	internal static unsafe AdapterOwner* AssignContactGroupMessageAdapter(AdapterOwner* e, _One_then_variadic_args_t tag, ContactGroupAdapterDeleter* _Val, ContactGroupMessageAdapter** p)
	{
		*(int*)e = *(int*)p;
		return e;
	}

	internal static unsafe AdapterOwner* AssignPersonaAdapter(AdapterOwner* e, _One_then_variadic_args_t tag, PersonaHandleDeleter* _Val, PersonaHandle** p)
	{
		*(int*)e = *(int*)p;
		return e;
	}

	internal static unsafe AdapterOwner* AssignPostItemAdapter(AdapterOwner* e, _One_then_variadic_args_t tag, PostItemHandleDeleter* _Val, PostItemHandle** p)
	{
		*(int*)e = *(int*)p;
		return e;
	}

	internal static unsafe AdapterOwner* AssignMessageAdapter(AdapterOwner* e, _One_then_variadic_args_t tag, MessageHandleDeleter* _Val, MessageHandle** p)
	{
		*(int*)e = *(int*)p;
		return e;
	}

	/// <summary>
	/// Stores in p the address one past the last character: the begin address plus length times 2
	/// bytes. For example, a 5-character string starting at address A gives A + 10.
	/// </summary>
	internal static unsafe WideStringIterator* GetStringEndPointer(WideString* e, WideStringIterator* p)
	{
		ushort* ptr = (ushort*)e;
		if (8u <= (uint)*(int*)((byte*)e + 20))
		{
			ptr = (ushort*)*(int*)e;
		}
		*(int*)p = *(int*)((byte*)e + 16) * 2 + (int)ptr;
		return p;
	}

	/// <summary>
	/// Stores the address of the first character, which is inline or in the separate buffer
	/// depending on capacity.
	/// </summary>
	internal static unsafe WideStringIterator* GetStringBeginPointer(WideString* e, WideStringIterator* p)
	{
		ushort* ptr = (ushort*)e;
		if (8u <= (uint)*(int*)((byte*)e + 20))
		{
			ptr = (ushort*)*(int*)e;
		}
		*(int*)p = (int)ptr;
		return p;
	}

	/// <summary>
	/// Resolves the slot's GCHandle to the dictionary of FileAsMapping entries keyed by uint; a
	/// zero word throws on conversion.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe Dictionary<uint, FileAsMapping> GetFileAsMappingDictionary(FileAsMappingHandle* e)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)e);
		return (Dictionary<uint, FileAsMapping>)handle.Target;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeFileAsMappingHandle(FileAsMappingHandle* e)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)e);
		handle.Free();
		*(int*)e = 0;
	}

	/// <summary>
	/// Does nothing when _new_ptr is the same reference the handle already holds. Otherwise the
	/// current target is disposed only if it implements IDisposable, and then the same GCHandle is
	/// pointed at _new_ptr. The handle word stays unchanged and no new handle is allocated. Passing
	/// null leaves the handle allocated with no target.
	/// </summary>
	internal static unsafe void ReplaceFileAsMappingDictionary(FileAsMappingSlot* e, Dictionary<uint, FileAsMapping> _new_ptr)
	{
		if (GetFileAsMappingDictionary((FileAsMappingHandle*)e) != _new_ptr)
		{
			if (GetFileAsMappingDictionary((FileAsMappingHandle*)e) != null && GetFileAsMappingDictionary((FileAsMappingHandle*)e) is IDisposable disposable)
			{
				disposable.Dispose();
			}
			SetFileAsMappingDictionary((FileAsMappingHandle*)e, _new_ptr);
		}
	}

	/// <summary>
	/// Assigning Target keeps the handle allocated and the word at e unchanged; e is returned as
	/// given.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe FileAsMappingHandle* SetFileAsMappingDictionary(FileAsMappingHandle* e, Dictionary<uint, FileAsMapping> t)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)e);
		handle.Target = t;
		return e;
	}

	/// <summary>
	/// Frees the GCHandle 28 bytes into the attachment when its word is nonzero, then passes that
	/// same address to ReleaseBaseObject.
	/// </summary>
	internal static unsafe void ReleaseReferenceAttachment(ExchangeWebServices.ReferenceAttachment* e)
	{
		ExchangeWebServices.ReferenceAttachment* ptr = (ExchangeWebServices.ReferenceAttachment*)((byte*)e + 28);
		FreeHandleIfSet(ptr);
		ReleaseBaseObject((IBaseObject*)ptr);
	}

	/// <summary>
	/// Reports EngineExportFailed without reading filePath or exportFlags.
	/// </summary>
	internal static unsafe EngineResult ExportReferenceAttachment(ExchangeWebServices.ReferenceAttachment* e, ushort* filePath, CopyOptions exportFlags)
	{
		return EngineResult.EngineExportFailed;
	}

	/// <summary>
	/// Gives no message for reference attachments; callers receive null.
	/// </summary>
	internal static unsafe IMessage* GetReferenceMessage(ExchangeWebServices.ReferenceAttachment* e)
	{
		return null;
	}

	/// <summary>
	/// Reports a size of zero with EngineSuccess.
	/// </summary>
	internal static unsafe EngineResult GetReferenceSize(ExchangeWebServices.ReferenceAttachment* e, uint* size)
	{
		*(int*)size = 0;
		return EngineResult.EngineSuccess;
	}

	/// <summary>
	/// Reports EngineReadFailed and writes nothing into data.
	/// </summary>
	internal static unsafe EngineResult ReadReferenceContent(ExchangeWebServices.ReferenceAttachment* e, byte* data, uint size)
	{
		return EngineResult.EngineReadFailed;
	}

	/// <summary>
	/// Resolves the attachment's GCHandle from the word 16 bytes into the structure.
	/// </summary>
	internal static unsafe Attachment GetAttachment(ExchangeWebServices.ReferenceAttachment* e)
	{
		return GetReferenceAttachmentFromHandle((ReferenceAttachmentPointer*)((byte*)e + 16));
	}

	[SecuritySafeCritical]
	internal static unsafe Microsoft.Exchange.WebServices.Data.ReferenceAttachment GetReferenceAttachmentFromHandle(ReferenceAttachmentPointer* e)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)e);
		return (Microsoft.Exchange.WebServices.Data.ReferenceAttachment)handle.Target;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeReferenceAttachmentHandle(ReferenceAttachmentPointer* e)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)e);
		handle.Free();
		*(int*)e = 0;
	}

	/// <summary>
	/// Counts the length of the null-terminated _Ptr the same way as FindWideString and returns
	/// CompareWideCharacters' result unchanged.
	/// </summary>
	internal static unsafe int CompareWideString(WideString* e, ushort* _Ptr)
	{
		ushort* ptr = _Ptr;
		if (*(short*)_Ptr != 0)
		{
			do
			{
				ptr = (ushort*)((byte*)ptr + 2);
			}
			while (*(short*)ptr != 0);
		}
		uint otherLength = (uint)((int)((byte*)ptr - (byte*)_Ptr) >> 1);
		uint length = (uint)*(int*)((byte*)e + 16);
		ushort* chars = (ushort*)e;
		if (8u <= (uint)*(int*)((byte*)e + 20))
		{
			chars = (ushort*)*(int*)e;
		}
		return CompareWideCharacters(chars, length, _Ptr, otherLength);
	}

	/// <summary>
	/// A null or empty string gives EngineInvalidArgument with *size untouched. *size is counted in
	/// characters and must hold length + 1. For a 5-character string, a *size of 4 becomes 6 with
	/// EngineBufferTooSmall, so a caller can query with a small size and retry. A *size of 6 with a
	/// non-null outChar copies the string and leaves 6; a *size of 6 with a null outChar gives
	/// EngineInvalidArgument.
	/// </summary>
	internal static unsafe EngineResult CopyWideStringToBuffer(WideString* inString, ushort* outChar, uint* size)
	{
		if (inString != null)
		{
			uint length = (uint)*(int*)((byte*)inString + 16);
			if (length != 0)
			{
				uint needed = length + 1;
				uint room = (uint)*(int*)size;
				if (needed <= room)
				{
					if (outChar != null)
					{
						ushort* chars = (ushort*)inString;
						if (8u <= (uint)*(int*)((byte*)inString + 20))
						{
							chars = (ushort*)*(int*)inString;
						}
						// CopyWideString is bounded by the caller's stated size. The terminator is then
						// written at index length, and *size becomes length + 1.
						CopyWideString(outChar, room, chars);
						*(short*)((byte*)outChar + (nint)((needed << 1) - 2)) = 0;
						*(int*)size = (int)needed;
						return EngineResult.EngineSuccess;
					}
					return EngineResult.EngineInvalidArgument;
				}
				*(int*)size = (int)needed;
				return EngineResult.EngineBufferTooSmall;
			}
		}
		return EngineResult.EngineInvalidArgument;
	}

	/// <summary>
	/// Zeroes the token slot at +0 and the expiry slot at +4, so ReleaseTokenStrings and the
	/// getters treat both as empty until a token is acquired. It then sets ServicePointManager to
	/// TLS 1.1 and 1.2 for the whole process, replacing any protocols chosen earlier.
	/// </summary>
	internal static unsafe MSALHelpers* InitializeMsalHelpers(MSALHelpers* e)
	{
		*(int*)e = 0;
		*(int*)((byte*)e + 4) = 0;
		ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
		return e;
	}

	/// <summary>
	/// Frees both stored strings and zeroes their slots, which leaves the helper ready for another
	/// acquisition.
	/// </summary>
	internal static unsafe void ResetMsalHelpers(MSALHelpers* e)
	{
		ReleaseTokenStrings(e);
	}

	/// <summary>
	/// Requests the ExchangeUser scope. A null clientId or tenantId is rejected before MSAL is
	/// called.
	/// </summary>
	internal static unsafe EngineResult AcquireFirstScopeToken(MSALHelpers* e, ushort* clientId, ushort* tenantId)
	{
		if (clientId != null && tenantId != null)
		{
			return AcquireScopeToken(e, clientId, tenantId, Scope.ExchangeUser);
		}
		return EngineResult.EngineInvalidArgument;
	}

	/// <summary>
	/// Requests the ExchangeDefault scope, with the same null checks as AcquireFirstScopeToken.
	/// </summary>
	internal static unsafe EngineResult AcquireSecondScopeToken(MSALHelpers* e, ushort* clientId, ushort* tenantId)
	{
		if (clientId != null && tenantId != null)
		{
			return AcquireScopeToken(e, clientId, tenantId, Scope.ExchangeDefault);
		}
		return EngineResult.EngineInvalidArgument;
	}

	/// <summary>
	/// Copies the token string from slot +0. Before any successful acquisition that slot is zero,
	/// so the result is EngineInvalidArgument.
	/// </summary>
	internal static unsafe EngineResult GetAccessToken(MSALHelpers* e, ushort* outToken, uint* size)
	{
		return CopyWideStringToBuffer((WideString*)*(int*)e, outToken, size);
	}

	/// <summary>
	/// Copies the expiry from slot +4, held as round-trip UTC text.
	/// </summary>
	internal static unsafe EngineResult GetTokenExpiration(MSALHelpers* e, ushort* outExpiration, uint* size)
	{
		return CopyWideStringToBuffer((WideString*)*(int*)((byte*)e + 4), outExpiration, size);
	}

	internal static unsafe EngineResult GetLastAppKey(MSALHelpers* e, ulong* keyIndex)
	{
		// keyIndex is written only when LastAppKey is nonzero. Otherwise it is left as it was and 1 is
		// returned.
		if (0uL < LastAppKey)
		{
			*(long*)keyIndex = (long)LastAppKey;
			return EngineResult.EngineSuccess;
		}
		return EngineResult.EngineFailure;
	}

	/// <summary>
	/// Applies the same process-wide protocol setting as InitializeMsalHelpers without touching any
	/// token slots.
	/// </summary>
	internal static void EnableTls11And12()
	{
		ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
	}

	/// <summary>
	/// The map's first word points at its head node. A zero word means the map was never set up, so
	/// nothing is erased.
	/// </summary>
	internal static unsafe void ClearTreeEntries(ScopeMap* e)
	{
		int num = *(int*)e;
		if (num != 0)
		{
			EraseScopeTree((ScopeTreeNodes*)e, num);
		}
	}

	/// <summary>
	/// Frees only the head node addressed by the first word; other nodes are not visited.
	/// </summary>
	internal static unsafe void FreeTreeHead(IdTreeHead* e)
	{
		FreeTreeNode((IdTreeNodeAllocator*)e, (IdTreeNode*)*(int*)e);
	}

	internal static unsafe void FreeEntryTreeHead(ScopeTreeHead* e)
	{
		FreeEntryNode((ScopeTreeNodeAllocator*)e, (ScopeTreeNode*)*(int*)e);
	}

	/// <summary>
	/// Resolves the MSAL account held by the handle word.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe IAccount GetAccountFromHandle(AccountHandle* e)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)e);
		return (IAccount)handle.Target;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeAccountHandle(AccountHandle* e)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)e);
		handle.Free();
		*(int*)e = 0;
	}

	/// <summary>
	/// Resolves the MSAL client application held by the handle word.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe IClientApplicationBase GetClientApplicationFromHandle(ClientApplicationHandle* e)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)e);
		return (IClientApplicationBase)handle.Target;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeClientApplicationHandle(ClientApplicationHandle* e)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)e);
		handle.Free();
		*(int*)e = 0;
	}

	/// <summary>
	/// The iterator holds only the node address; _Plist is not stored.
	/// </summary>
	internal static unsafe IdTreeIterator* CreateTreeIterator(IdTreeIterator* e, IdTreeNode* _Pnode, IdTreeContainer* _Plist)
	{
		*(int*)e = (int)_Pnode;
		return e;
	}

	/// <summary>
	/// A nonzero byte at +13 marks the sentinel node, and the words at +0 and +8 are child links.
	/// For each node the +8 subtree is destroyed recursively before the loop moves to the +0 child,
	/// so recursion only descends on one side. The +0 link is saved before the node is freed
	/// because it lies inside the freed memory.
	/// </summary>
	internal static unsafe void DestroyTreeNodes(IdTree* e, IdTreeNode* _Rootnode)
	{
		IdTreeNode* ptr = _Rootnode;
		if (*(sbyte*)((byte*)_Rootnode + 13) == 0)
		{
			do
			{
				DestroyTreeNodes(e, (IdTreeNode*)*(int*)((byte*)ptr + 8));
				ptr = (IdTreeNode*)*(int*)ptr;
				// Clears the nested scope map inside the value at +16. Flag 0 keeps the value's
				// memory, since that memory is part of the 32-byte node freed next.
				DestroyNodeHeader((IdTreeValue*)((byte*)_Rootnode + 16), 0u);
				FreeTreeNode((IdTreeNodeAllocator*)e, _Rootnode);
				_Rootnode = ptr;
			}
			while (*(sbyte*)((byte*)ptr + 13) == 0);
		}
	}

	/// <summary>
	/// Each node takes 32 bytes. Above 134217727 nodes the product would pass 32 bits (134217728 *
	/// 32 wraps to 0), so the request becomes uint.MaxValue instead of a wrapped small size. For
	/// example, 1 node asks AllocateMemory for 32 bytes, and 128 nodes ask AllocateRawBlock for
	/// 4096.
	/// </summary>
	internal static unsafe IdTreeNode* AllocateTreeNodes(IdTreeNodeAllocator* e, uint _Count)
	{
		uint num = _Count * 32;
		if (_Count > 134217727)
		{
			num = uint.MaxValue;
		}
		// Requests of 4096 bytes or more go through AllocateRawBlock and smaller ones through
		// AllocateMemory. A count of zero yields null.
		return (IdTreeNode*)((num >= 4096) ? AllocateRawBlock(num) : ((num != 0) ? AllocateMemory(num) : null));
	}

	internal static unsafe ScopeTreeIterator* CreateMapIterator(ScopeTreeIterator* e, ScopeTreeNode* _Pnode, ScopeTreeContainer* _Plist)
	{
		*(int*)e = (int)_Pnode;
		return e;
	}

	/// <summary>
	/// Each node takes 44 bytes. 97612893 * 44 = 4294967292 still fits in 32 bits, while one more
	/// node would wrap. 93 nodes (4092 bytes) go through AllocateMemory and 94 nodes (4136 bytes)
	/// through AllocateRawBlock.
	/// </summary>
	internal static unsafe ScopeTreeNode* AllocateMapNodes(ScopeTreeNodeAllocator* e, uint _Count)
	{
		uint num = _Count * 44;
		if (_Count > 97612893)
		{
			num = uint.MaxValue;
		}
		return (ScopeTreeNode*)((num >= 4096) ? AllocateRawBlock(num) : ((num != 0) ? AllocateMemory(num) : null));
	}

	/// <summary>
	/// Returns the first node whose unsigned 64-bit key at +16 is not less than *_Keyval, or the
	/// head when no key qualifies. The search starts from the root held at the head's +4. With keys
	/// 10, 20 and 30 and a search for 15: 20 is recorded and the walk goes to 10, which is smaller,
	/// so it goes right to the sentinel and returns 20. A search for 40 returns the head.
	/// </summary>
	internal static unsafe IdTreeNode* FindLowerBoundNode(IdTree* e, ulong* _Keyval)
	{
		IdTreeNode* ptr = (IdTreeNode*)*(int*)e;
		IdTreeNode* ptr2 = (IdTreeNode*)*(int*)((byte*)ptr + 4);
		if (*(sbyte*)((byte*)ptr2 + 13) == 0)
		{
			ulong num = (ulong)(*(long*)_Keyval);
			do
			{
				if ((ulong)(*(long*)((byte*)ptr2 + 16)) < num)
				{
					ptr2 = (IdTreeNode*)*(int*)((byte*)ptr2 + 8);
					continue;
				}
				ptr = ptr2;
				ptr2 = (IdTreeNode*)*(int*)ptr2;
			}
			while (*(sbyte*)((byte*)ptr2 + 13) == 0);
		}
		return ptr;
	}

	/// <summary>
	/// Frees 32 bytes, the same per-node size AllocateTreeNodes uses; _Al is not read.
	/// </summary>
	internal static unsafe void FreeTreeNode(IdTreeNodeAllocator* _Al, IdTreeNode* _Ptr)
	{
		DeleteMemory(_Ptr, 32u);
	}

	/// <summary>
	/// Frees 44 bytes, the same per-node size AllocateMapNodes uses.
	/// </summary>
	internal static unsafe void FreeEntryNode(ScopeTreeNodeAllocator* _Al, ScopeTreeNode* _Ptr)
	{
		DeleteMemory(_Ptr, 44u);
	}

	/// <summary>
	/// The 16-byte value holds its key at +0 and a scope map at +8. Bit 0 of A_0 also frees the
	/// value block itself; the callers here pass 0 because the value is embedded in a node.
	/// </summary>
	internal static unsafe void* DestroyNodeHeader(IdTreeValue* e, uint A_0)
	{
		ScopeMap* ptr = (ScopeMap*)((byte*)e + 8);
		int num = *(int*)ptr;
		if (num != 0)
		{
			EraseScopeTree((ScopeTreeNodes*)ptr, num);
		}
		if ((A_0 & 1) != 0)
		{
			DeleteMemory(e, 16u);
		}
		return e;
	}

	internal static unsafe void FreeNode(IdTreeHead* e, IdTreeNode* _Pnode)
	{
		FreeTreeNode((IdTreeNodeAllocator*)e, _Pnode);
	}

	/// <summary>
	/// Clears the value's scope map before the node is freed, since the value lives inside the
	/// node.
	/// </summary>
	internal static unsafe void DetachAndFreeNode(IdTree* e, IdTreeNode* _Newnode)
	{
		DestroyNodeHeader((IdTreeValue*)((byte*)_Newnode + 16), 0u);
		FreeTreeNode((IdTreeNodeAllocator*)e, _Newnode);
	}

	/// <summary>
	/// Same lower-bound walk as FindLowerBoundNode, keyed by the Scope read as a signed int at +16.
	/// A node whose key equals the search key is returned.
	/// </summary>
	internal static unsafe ScopeTreeNode* FindScopeLowerBound(ScopeTree* e, Scope* _Keyval)
	{
		ScopeTreeNode* ptr = (ScopeTreeNode*)*(int*)e;
		ScopeTreeNode* ptr2 = (ScopeTreeNode*)*(int*)((byte*)ptr + 4);
		if (*(sbyte*)((byte*)ptr2 + 13) == 0)
		{
			int num = (int)(*_Keyval);
			do
			{
				if (*(int*)((byte*)ptr2 + 16) >= num)
				{
					ptr = ptr2;
					ptr2 = (ScopeTreeNode*)*(int*)ptr2;
				}
				else
				{
					ptr2 = (ScopeTreeNode*)*(int*)((byte*)ptr2 + 8);
				}
			}
			while (*(sbyte*)((byte*)ptr2 + 13) == 0);
		}
		return ptr;
	}

	internal static unsafe void FreeEntryNodeOwned(ScopeTreeHead* e, ScopeTreeNode* _Pnode)
	{
		FreeEntryNode((ScopeTreeNodeAllocator*)e, _Pnode);
	}

	/// <summary>
	/// The target of the GCHandle in the 32-bit word at e.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe object GCHandleTarget(void* e)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)e);
		return handle.Target;
	}

	/// <summary>
	/// A target of another type makes the cast throw InvalidCastException.
	/// </summary>
	internal static unsafe Item GetItemFromHandle(ItemPointer* e)
	{
		return (Item)GCHandleTarget(e);
	}

	internal static unsafe EmailMessage GetMessageFromHandle(MessagePointer* e)
	{
		return (EmailMessage)GCHandleTarget(e);
	}

	/// <summary>
	/// Frees the contact handle in the slot and zeroes the slot.
	/// </summary>
	internal static unsafe void ReleaseContactHandle(ContactGCHandle* e)
	{
		FreeAdapterHandle((AdapterGCHandle*)e);
	}

	/// <summary>
	/// Frees the contact group handle in the slot and zeroes the slot.
	/// </summary>
	internal static unsafe void ReleaseContactGroupHandle(ContactGroupGCHandle* e)
	{
		FreeAdapterHandle((AdapterGCHandle*)e);
	}

	/// <summary>
	/// Frees the task handle in the slot and zeroes the slot.
	/// </summary>
	internal static unsafe void ReleaseTaskHandle(TaskGCHandle* e)
	{
		FreeTaskHandle((TaskPointer*)e);
	}

	/// <summary>
	/// Frees the persona handle in the slot and zeroes the slot.
	/// </summary>
	internal static unsafe void ReleasePersonaHandle(PersonaGCHandle* e)
	{
		FreePersonaHandle((PersonaPointer*)e);
	}

	/// <summary>
	/// Frees the appointment handle in the slot and zeroes the slot.
	/// </summary>
	internal static unsafe void ReleaseAppointmentHandle(AppointmentGCHandle* e)
	{
		FreeAdapterHandle((AdapterGCHandle*)e);
	}

	/// <summary>
	/// Frees the e-mail message handle in the slot and zeroes the slot.
	/// </summary>
	internal static unsafe void ReleaseEmailMessageHandle(EmailMessageGCHandle* e)
	{
		FreeAdapterHandle((AdapterGCHandle*)e);
	}

	/// <summary>
	/// Frees the message handle in the slot and zeroes the slot.
	/// </summary>
	internal static unsafe void ReleaseMessageHandle(MessageGCHandle* e)
	{
		FreeAdapterHandle((AdapterGCHandle*)e);
	}

	/// <summary>
	/// Releases the post item adapter's contents: the post item handle at +4.
	/// </summary>
	internal static unsafe void ReleasePostItemSlot(PostItemHandle* e)
	{
		FreePostItemHandle((PostItemPointer*)((byte*)e + 4));
	}

	/// <summary>
	/// Frees the GCHandle in the word at e when one is held; a zero word is left as it is.
	/// </summary>
	internal static unsafe void FreeHandleIfSet(ExchangeWebServices.ReferenceAttachment* e)
	{
		if (*(int*)e != 0)
		{
			FreeReferenceAttachmentHandle((ReferenceAttachmentPointer*)e);
		}
	}

	/// <summary>
	/// The key of the client application that the last token was acquired through, or 0 before any.
	/// TokenRefresher takes it as its appKey.
	/// </summary>
	internal static ulong LastAppKey;

	/// <summary>
	/// Acquires a token for scope through MSAL for the application clientId in the tenant tenantId,
	/// and keeps the token and its expiry (UTC, round-trip format) in the helper's two string slots,
	/// replacing what they held. A refusal by the sign-in service gives 1 and leaves the slots as
	/// they were.
	/// </summary>
	internal static unsafe EngineResult AcquireScopeToken(MSALHelpers* e, ushort* clientId, ushort* tenantId, Scope scope)
	{
		AuthenticationResult result;
		ulong appKey;
		try
		{
			// Acquire also returns through appKey the value later kept in LastAppKey. Only
			// MsalException is caught, so any other exception propagates with the slots unchanged.
			result = MsalTokenSource.Acquire(new string((char*)clientId), new string((char*)tenantId), scope, out appKey);
		}
		catch (MsalException ex)
		{
			Trace.WriteLine("MSAL: no token for " + scope + ": " + ex.Message);
			return EngineResult.EngineFailure;
		}
		// The old strings are released only after a token has been obtained, which is what keeps
		// the previous token in place when acquisition fails.
		ReleaseTokenStrings(e);
		*(int*)e = (int)NewWideString(result.AccessToken);
		*(int*)((byte*)e + 4) = (int)NewWideString(result.ExpiresOn.UtcDateTime.ToString("o", System.Globalization.CultureInfo.InvariantCulture));
		// Set only on success, after both strings are stored.
		LastAppKey = appKey;
		return EngineResult.EngineSuccess;
	}

	/// <summary>
	/// Releases the strings in the helper's two slots and zeroes the slots; an empty slot is skipped.
	/// </summary>
	internal static unsafe void ReleaseTokenStrings(MSALHelpers* e)
	{
		DeleteWideString((WideString*)*(int*)e);
		*(int*)e = 0;
		DeleteWideString((WideString*)*(int*)((byte*)e + 4));
		*(int*)((byte*)e + 4) = 0;
	}

	/// <summary>
	/// Builds a 24-byte wide string in native memory: up to 7 characters inline with capacity 7,
	/// longer text in its own buffer whose pointer is at +0, with capacity equal to the length.
	/// </summary>
	internal static unsafe WideString* NewWideString(string text)
	{
		// The 24-byte block holds 16 bytes at +0 for up to 8 inline UTF-16 units, the length at
		// +16 and the capacity at +20. "Hello" stays inline with capacity 7; a 12-character string
		// gets a separate 26-byte buffer and capacity 12.
		WideString* e = (WideString*)AllocateMemory(24u);
		uint length = (uint)text.Length;
		ushort* chars = (ushort*)e;
		uint capacity = 7u;
		// Eight characters plus the terminator need 9 units, more than the 8 inline units, which
		// is why 8 is the threshold.
		if (length >= 8u)
		{
			capacity = length;
			chars = (ushort*)AllocateMemory((capacity + 1) * 2);
			*(int*)e = (int)chars;
		}
		for (int i = 0; i < text.Length; i++)
		{
			chars[i] = text[i];
		}
		// The terminator is written in both cases; inline text of up to 7 characters keeps it
		// within the 16 inline bytes.
		chars[length] = 0;
		*(int*)((byte*)e + 16) = (int)length;
		*(int*)((byte*)e + 20) = (int)capacity;
		return e;
	}

	/// <summary>
	/// Frees a string built by NewWideString, with its buffer when it has one. Null is skipped.
	/// </summary>
	internal static unsafe void DeleteWideString(WideString* e)
	{
		if (e == null)
		{
			return;
		}
		// The buffer size (capacity + 1) * 2 matches what NewWideString allocated, so only strings
		// built by NewWideString fit this release.
		uint capacity = (uint)*(int*)((byte*)e + 20);
		if (8u <= capacity)
		{
			DeleteMemory((void*)*(int*)e, (capacity + 1) * 2);
		}
		DeleteMemory(e, 24u);
	}
}
