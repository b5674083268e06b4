/*
 * Holds the program's shared state, the native entry points that the managed code calls, and
 * managed helpers that work directly on engine memory laid out as 32-bit address words. Blocks
 * come from AllocateMemory or AllocateRawBlock, which use the heap below 4 GB, so a uint can carry
 * a full address, and DeleteMemory frees a block without needing its size. EmplaceEightBytes is
 * the shared growth step for the vectors of 8-byte elements: NodeList_EmplaceRealloc moves a
 * handle into one, CachedPropVector_EmplaceRealloc copies a cached property into one, and the two
 * Tidy methods empty them again. Cached properties pair a tag with a GCHandle, and
 * MsgCachedProp_ConstructFrom and MsgCachedProp_Assign copy and assign them. NativeHandle_Release
 * drops owners of an engine control block, and the remaining helpers compare, search and copy
 * counted UTF-16 text and free a tree node by node.
 */
using System;

internal unsafe partial class Module1
{
	/// <summary>
	/// FixedAddressValueType keeps each of these static value-type fields at one address for the
	/// life of the application domain, so native code can keep pointers to them; removing the
	/// attribute from a field whose address is handed out would let that address go stale.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.PropertyMapRef PrimaryPropertyMap;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.NameTableRef RuntimeNameTable;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.PropertyMapRef TempPropertyMap;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.PropertyMapRef UiPropertyMap;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.PropertyMapRef ViewPropertyMap;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.NameTableRef ExtraNameTable;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.KeyStoreRef EngineKeyStore;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.KeyHandleRef EngineKeyHandle;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.KeyStoreRef ReplicaKeyStore;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.DataCollectionRef DataCollection;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.KeyStoreRef ZoneKeyStore;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.DataCollectionRef ZoneDataCollection;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.KeyStoreRef ExportKeyStore;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.KeyHandleRef ExportKeyHandle;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.NameTableRef ImportNameTable;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.KeyStoreRef ImportKeyStore;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.KeyStoreRef ImportKeyStoreAlt;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.PropertyMapRef ConfigPropertyMap;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.PropertyMapRef CachePropertyMap;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.PropertyMapRef HeaderPropertyMap;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.PropertyMapRef FooterPropertyMap;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.PropertyMapRef StatusPropertyMap;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.PropertyMapRef ErrorPropertyMap;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.PropertyMapRef LogPropertyMap;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.PropertyMapRef TracePropertyMap;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.NameTableRef OutputNameTable;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static App.PropertyMapRef QueuePropertyMap;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static Native.Progress ProgressReporter;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static int ProgressStepCount;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static Native.Progress ProgressTracker;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static int ProgressTotalCount;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static Native.Progress ProgressCallback;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static bool ProgressCompleted;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static Native.Progress ProgressNotifier;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static unsafe void* ContextHandle;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static int ContextFlags;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitbegin_app_domain;

	/// <summary>
	/// This is the Windows pair named by the DllImport: EncodePointer scrambles a pointer with a
	/// per-process secret and DecodePointer undoes it, so a value stored encoded must be decoded in
	/// the same process before it is used.
	/// </summary>
	[System.Runtime.InteropServices.DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
	[System.Security.SecurityCritical]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* DecodePointer(void* _Ptr);

	/// <summary>
	/// The ReliabilityContract declares that the call neither corrupts state nor fails, which lets
	/// it be called inside constrained execution regions.
	/// </summary>
	[System.Runtime.InteropServices.DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
	[System.Security.SecurityCritical]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* EncodePointer(void* _Ptr);

	/// <summary>
	/// MethodImplOptions.Unmanaged marks the externs from here on as implemented in native code
	/// with no managed body; their pointer arguments must point at memory that does not move, such
	/// as the pinned statics above, blocks from AllocateMemory or stack locals.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void ReleasePropertyMap(BaseEngine.PropertyMap* map);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe BaseEngine.PropertyMap* ClonePropertyMap(BaseEngine.PropertyMap* map);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern int _purecall();


	/// <summary>
	/// A block from here can be freed with DeleteMemory, which returns it to the same
	/// LowMemoryHeap.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static unsafe void* AllocateRawBlock(uint size)
	{
		// Served from the heap below 4 GB: the code keeps block addresses in 32-bit words.
		return ExchangeWebServices.LowMemoryHeap.Allocate(size);
	}


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void __std_exception_destroy(__std_exception_data* data);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void __std_exception_copy(__std_exception_data* source, __std_exception_data* destination);


	/// <summary>
	/// EmplaceEightBytes takes its new storage from here and stores the address in a 32-bit word.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static unsafe void* AllocateMemory(uint size)
	{
		// Served from the heap below 4 GB: the code keeps block addresses in 32-bit words.
		return ExchangeWebServices.LowMemoryHeap.Allocate(size);
	}


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	internal static extern unsafe void ReleaseRawBlock(void* block);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe int WideCharToMultiByte(uint codePage, uint flags, ushort* wideText, int wideLength, sbyte* buffer, int bufferSize, sbyte* defaultChar, int* usedDefaultChar);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	internal static extern unsafe void ReleaseRawBlock(void* block, uint size);


	/// <summary>
	/// The size is dropped, so callers can pass any value: NativeHandle_Release passes 0, and the
	/// vector helpers pass a capacity in bytes.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static unsafe void DeleteMemory(void* block, uint size)
	{
		// The heap keeps each block's size itself, so size is not needed to free it.
		ExchangeWebServices.LowMemoryHeap.Free(block);
	}


	/// <summary>
	/// C# overload rules decide which native SetProperty runs. An integer constant binds to the
	/// uint overload, because uint converts implicitly to ulong and is therefore the better match.
	/// Use a ulong variable or a UL suffix to reach the 64-bit one. An int variable matches neither
	/// and does not compile.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void SetProperty(BaseEngine.PropertyMap* map, BaseEngine.PropertyTag tag, ulong value);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void SetProperty(BaseEngine.PropertyMap* map, BaseEngine.PropertyTag tag, uint value);


	/// <summary>
	/// A tag can be built from one uint here, or from a PropertyTypes value and a 16-bit id further
	/// down. GetTagValue, GetTagId and GetTagType read the parts back as uint, ushort and ushort.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe BaseEngine.PropertyTag* InitPropertyTag(BaseEngine.PropertyTag* tag, uint value);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe uint GetTagValue(BaseEngine.PropertyTag* tag);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void __CxxUnregisterExceptionObject(void* state, int rethrow);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern int __CxxQueryExceptionSize();


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe int __CxxDetectRethrow(void* exceptionPointers);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe int __CxxRegisterExceptionObject(void* exceptionPointers, void* storage);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe int __CxxExceptionFilter(void* exceptionPointers, void* type, int flags, void* copy);


	/// <summary>
	/// The pointer-valued SetProperty overloads are chosen by their exact pointer type, because C#
	/// converts pointers implicitly only to void*. A std.WideString* and a ushort* therefore never
	/// reach each other's overload.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void SetProperty(BaseEngine.PropertyMap* map, BaseEngine.PropertyTag tag, std.WideString* value);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void ThrowLengthError(sbyte* message);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void SetTagType(BaseEngine.PropertyTag* tag, PropertyTypes type);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void _CxxThrowException(void* exceptionObject, _s__ThrowInfo* throwInfo);


	/// <summary>
	/// The caller supplies the storage for the result, and the same pointer type is returned.
	/// FolderTypeToString and ValueToString follow the same pattern.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe std.WideString* ConvertString(std.WideString* result, sbyte* text);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe ushort GetTagId(BaseEngine.PropertyTag* tag);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void* memmove(void* destination, void* source, uint count);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void ThrowOutOfRange(sbyte* message);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern void _invalid_parameter_noinfo_noreturn();


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void ReleaseAttachment(EngineInterfaces.IAttachment* attachment);


	/// <summary>
	/// PreserveSig uses the signature exactly as declared, so the int comes back as the raw native
	/// result instead of being turned into an exception.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	internal static extern unsafe int InitCriticalSection(_RTL_CRITICAL_SECTION* section, uint spinCount, uint flags);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	internal static extern unsafe Atl.CAtlComModule* InitComModule(Atl.CAtlComModule* module);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	internal static extern unsafe void TermComModule(Atl.CAtlComModule* module);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	internal static extern unsafe void ReleaseComModule(Atl.CAtlComModule* module);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe EngineInterfaces.IBaseObject* InitBaseObject(EngineInterfaces.IBaseObject* item);


	/// <summary>
	/// Only the first four bytes of item are written; anything stored after that word keeps its
	/// value.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static unsafe void ReleaseBaseObject(EngineInterfaces.IBaseObject* item)
	{
		// The base object holds only its table word: releasing it clears the word and frees nothing.
		*(int*)item = 0;
	}


	/// <summary>
	/// The native side returns a one-byte bool. MarshalAs U1 reads only that byte, whereas the
	/// default four-byte marshalling would also pick up whatever lies in the three bytes after it.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static extern unsafe bool CopyMessageTo(EngineInterfaces.IMessage* message, std.WideString* path, EngineInterfaces.CopyOptions options);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void SetTraceMethod(Valnenix.Logging.Native.Global.TraceMethod* trace);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe Valnenix.Logging.Native.Global.TraceMethod* ConcatTraceMethod(Valnenix.Logging.Native.Global.TraceMethod* trace, ushort* className, ushort* methodName);


	/// <summary>
	/// The heap externs take the heap handle as their first argument and sizes as 32-bit uint. They
	/// are separate from LowMemoryHeap, which AllocateMemory and DeleteMemory use.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void* GetProcessHeap();


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe int __stdio_common_vswprintf_s(ulong options, ushort* buffer, uint bufferCount, ushort* format, __crt_locale_pointers* locale, sbyte* argList);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe int __stdio_common_vswprintf(ulong options, ushort* buffer, uint bufferCount, ushort* format, __crt_locale_pointers* locale, sbyte* argList);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe uint HeapSize(void* heap, uint flags, void* memory);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void* HeapReAlloc(void* heap, uint flags, void* memory, uint size);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe int HeapFree(void* heap, uint flags, void* memory);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void* HeapAlloc(void* heap, uint flags, uint size);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe int HeapDestroy(void* heap);


	/// <summary>
	/// FindResourceW takes the name before the type, while FindResourceExW takes the type before
	/// the name and adds a language, so arguments cannot be moved between the two unchanged.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	internal static extern unsafe HINSTANCE__* GetResourceInstance(Atl.CAtlBaseModule* module, int index);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe HRSRC__* FindResourceExW(HINSTANCE__* module, ushort* type, ushort* name, ushort language);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe HRSRC__* FindResourceW(HINSTANCE__* module, ushort* name, ushort* type);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe uint SizeofResource(HINSTANCE__* module, HRSRC__* resource);


	/// <summary>
	/// LockResource takes the void* that LoadResource returns, so the two run in that order on a
	/// resource found above; SizeofResource gives its length from the same module and resource
	/// pair.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void* LockResource(void* resourceData);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void* LoadResource(HINSTANCE__* module, HRSRC__* resource);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe int CopyWideMemory(ushort* destination, uint destinationSize, ushort* source, uint count);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe int* _errno();


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern void _invalid_parameter_noinfo();


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void FreeMemory(void* memory);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void SetTagId(BaseEngine.PropertyTag* tag, ushort id);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe EngineInterfaces.IEngineFactory* InitEngineFactory(EngineInterfaces.IEngineFactory* factory);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void ReleaseEngineFactory(EngineInterfaces.IEngineFactory* factory);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe uint WideStringLength(ushort* text, uint maxCount);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe EngineInterfaces.IMessage* DestroyMessage(EngineInterfaces.IMessage* message, int flags);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void ReleaseMessage(EngineInterfaces.IMessage* message);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe EngineInterfaces.IFolder* DestroyFolder(EngineInterfaces.IFolder* folder, int flags);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void ReleaseFolder(EngineInterfaces.IFolder* folder);


	/// <summary>
	/// This overload takes the tag as a plain uint and the data as bytes with an explicit count, so
	/// binary values need no PropertyTag and no terminator.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void SetProperty(BaseEngine.PropertyMap* map, uint tag, byte* data, uint size);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void SetProperty(BaseEngine.PropertyMap* map, std.iu* values);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe EngineInterfaces.IDataStore* InitDataStore(EngineInterfaces.IDataStore* store);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void ReleaseDataStore(EngineInterfaces.IDataStore* store);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe BaseEngine.PropertyName* InitPropertyName(BaseEngine.PropertyName* name, BaseEngine.PropertyName* source);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe BaseEngine.PropertyName* InitPropertyName(BaseEngine.PropertyName* name, EngineInterfaces.IPropertyName* source);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe std.WideString* ConvertString(std.WideString* result, std.bq* text);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe ulong strtoull(sbyte* text, sbyte** end, int radix);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void ThrowInvalidArgument(sbyte* message);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe int CopyWideStringN(ushort* destination, uint destinationSize, ushort* source, uint count);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void ReleasePropertyName(BaseEngine.PropertyName* name);


	/// <summary>
	/// PropertyNameEquals, TagEquals and CopyMessageTo all marshal their bool return as one byte,
	/// for the reason given at CopyMessageTo.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static extern unsafe bool PropertyNameEquals(BaseEngine.PropertyName* name, BaseEngine.PropertyName* other);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe EngineInterfaces.MessageType GetMessageType(EngineInterfaces.IPropertyValue* value);


	/// <summary>
	/// The caller provides result, which is filled and returned, as with ConvertString.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe std.ag* GetEntries(BaseEngine.PropertyMap* map, std.ag* result);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe EngineInterfaces.FolderType GetFolderType(EngineInterfaces.IPropertyValue* value);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe std.WideString* FolderTypeToString(std.WideString* result, EngineInterfaces.FolderType type);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void SetProperty(BaseEngine.PropertyMap* map, BaseEngine.PropertyTag tag, ushort* value);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe EngineInterfaces.IAttachment* DestroyAttachment(EngineInterfaces.IAttachment* attachment, int flags);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe std.PropertyData* GetValue(BaseEngine.PropertyValue* value);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe BaseEngine.PropertyValue* InitPropertyValue(BaseEngine.PropertyValue* value, BaseEngine.PropertyTag* tag, std.PropertyData* data);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe BaseEngine.PropertyValue* InitPropertyValue(BaseEngine.PropertyValue* value, EngineInterfaces.IPropertyValue* source);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe EngineInterfaces.IEntryId* InitEntryId(EngineInterfaces.IEntryId* entryId);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void ReleaseEntryId(EngineInterfaces.IEntryId* entryId);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void* __RTDynamicCast(void* source, int offset, void* sourceType, void* targetType, int isReference);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static extern unsafe bool TagEquals(BaseEngine.PropertyTag* tag, uint value);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe ushort GetTagType(BaseEngine.PropertyTag* tag);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe std.WideString* ValueToString(std.WideString* result, std.PropertyData* value);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void SetProperty(BaseEngine.PropertyMap* map, BaseEngine.PropertyTag tag, std.PropertyData* value);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe uint GetShortPathNameW(ushort* longPath, ushort* shortPath, uint bufferSize);


	/// <summary>
	/// Overload rules for InitValue: an int or long variable binds to the float overload, because
	/// float converts implicitly to double and so beats it. A non-negative constant that fits 16
	/// bits binds to the ushort overload. Cast to the intended type to reach uint, ulong or double.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe std.PropertyData* InitValue(std.PropertyData* value, std.WideString* text);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe std.PropertyData* InitValue(std.PropertyData* value, std.ly* source);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe std.PropertyData* InitValue(std.PropertyData* value, ushort data);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe std.PropertyData* InitValue(std.PropertyData* value, float data);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe std.PropertyData* InitValue(std.PropertyData* value, uint data);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe std.PropertyData* InitValue(std.PropertyData* value, ulong data);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe std.PropertyData* InitValue(std.PropertyData* value, double data);


	/// <summary>
	/// A property name is built either from a GUID and a wide string or, in the next overload, from
	/// a GUID and a numeric id.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe BaseEngine.PropertyName* InitPropertyName(BaseEngine.PropertyName* name, BaseEngine.FlatGUID* guid, std.WideString* text);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe BaseEngine.PropertyName* InitPropertyName(BaseEngine.PropertyName* name, BaseEngine.FlatGUID* guid, uint id);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe BaseEngine.FlatGUID* InitFlatGuid(BaseEngine.FlatGUID* guid, std.PropertyData* value);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void AssignValue(BaseEngine.PropertyValue* value, std.iv* data);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void AssignValue(BaseEngine.PropertyValue* value, uint data);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe BaseEngine.PropertyValue* InitPropertyValue(BaseEngine.PropertyValue* value, std.PropertyData* data);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe BaseEngine.PropertyTag* InitPropertyTag(BaseEngine.PropertyTag* tag, PropertyTypes type, ushort id);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe void SetProperty(BaseEngine.PropertyMap* map, BaseEngine.PropertyTag tag, std.PropertyData* value, std.iv* data);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern void __std_terminate();


	/// <summary>
	/// Copies source, including its terminator, into at most destinationSize UTF-16 units, and
	/// never reads source past that count. Example with destinationSize 4: "ab" copies a, b and the
	/// terminator and returns 0 at i = 2. "abcd" fills all four units without a terminator, so the
	/// loop ends, the first unit is cleared and 34 is returned.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static unsafe int CopyWideString(ushort* destination, uint destinationSize, ushort* source)
	{
		// 22 (EINVAL) for a missing buffer or source, 34 (ERANGE) when the text and its
		// terminator do not fit; on either error a given buffer is left as an empty string.
		if (destination == null || destinationSize == 0)
		{
			// Nothing is written here, since a zero size leaves no room even for the terminator.
			return 22;
		}
		// The buffer is known to be usable at this point, so it is emptied before the error is
		// returned.
		if (source == null)
		{
			*destination = 0;
			return 22;
		}
		// Each unit is copied before it is tested, so on success the terminator is in the buffer
		// too and the string is closed.
		for (uint i = 0; i < destinationSize; i++)
		{
			destination[i] = source[i];
			if (source[i] == 0)
			{
				// Success means source's terminator fitted at index i, with i below
				// destinationSize.
				return 0;
			}
		}
		*destination = 0;
		return 34;
	}


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* exceptionPointers);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	internal static extern unsafe void* _getFiberPtrId();


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern void _cexit();


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern void Sleep(uint milliseconds);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern void abort();


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	internal static extern void __security_init_cookie();


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	internal static extern void terminate();


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	internal static extern void _Init_thread_wait(uint timeout);


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	internal static extern void _Init_thread_notify();


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	internal static extern void _Init_thread_unlock();


	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	internal static extern void _Init_thread_lock();


	/// <summary>
	/// Grows the node list and moves the handle in value into the new 8-byte node at where; returns that node.
	/// </summary>
	internal static unsafe std.NativeHandle* NodeList_EmplaceRealloc(ExchangeWebServices.NodeList* list, int where, std.NativeHandle* value)
	{
		// The new node takes over value's two words, as AllocateNode does.
		long node = *(long*)value;
		*(long*)value = 0;
		// value is emptied before EmplaceEightBytes copies the old elements. If value lies inside
		// the list, its slot is carried over empty, and the handle ends with exactly one holder,
		// the new node. where is an address in the current storage, passed as a 32-bit int, and
		// the returned pointer is into the new storage.
		return (std.NativeHandle*)EmplaceEightBytes(list, where, node);
	}


	/// <summary>
	/// The growth step of the adapter's vectors of 8-byte elements (first +0, last +4, end +8): new
	/// storage half as large again, and at least one element larger, with the old elements moved
	/// word for word around element at where. Returns the new element.
	/// </summary>
	private static unsafe byte* EmplaceEightBytes(void* vector, int where, long element)
	{
		// The three words are addresses, so counts come from byte differences. With first F, last
		// F + 16 and end F + 32, count is 2 and capacity is 4.
		uint first = *(uint*)vector;
		uint count = (*(uint*)((byte*)vector + 4) - first) / 8u;
		uint capacity = (*(uint*)((byte*)vector + 8) - first) / 8u;
		// Growth is by half, rounded down: capacity 4 gives 6, 3 gives 4, 1 gives 1 and 0 gives 0.
		// The small cases are lifted to count + 1 below whenever they leave no free slot, so an
		// empty vector gets room for exactly one element.
		uint newCapacity = capacity + capacity / 2u;
		// New storage is made on every call, even for a vector that is not full, and count + 1
		// elements is the least it must hold.
		if (newCapacity < count + 1u)
		{
			newCapacity = count + 1u;
		}
		byte* storage = (byte*)AllocateMemory(newCapacity * 8u);
		// offset is a byte offset from the start of the old storage. where equal to last gives
		// offset count * 8, which appends, because the second copy then moves nothing.
		uint offset = (uint)where - first;
		*(long*)(storage + offset) = element;
		// first is zero only for a vector with no storage yet, which has no elements to move and
		// nothing to free.
		if (first != 0)
		{
			// Elements before where keep their offsets; offset bytes are copied.
			Buffer.MemoryCopy((void*)first, storage, offset, offset);
			// Elements from where on move up by one 8-byte slot. Example: count 2, capacity 2 and
			// where = first + 8 give newCapacity 3 and offset 8. Element 0 goes to storage,
			// element 1 to storage + 16, and the new element sits at storage + 8.
			Buffer.MemoryCopy((void*)(first + offset), storage + offset + 8, count * 8u - offset, count * 8u - offset);
			// The elements are moved, not copied: the old bytes are freed without any destructor
			// running, so any handles they held now belong only to the new storage.
			DeleteMemory((void*)first, capacity * 8u);
		}
		*(uint*)vector = (uint)storage;
		*(uint*)((byte*)vector + 4) = (uint)storage + (count + 1u) * 8u;
		*(uint*)((byte*)vector + 8) = (uint)storage + newCapacity * 8u;
		// After the update in the example, last and end are both storage + 24, so the next
		// insertion grows the vector again.
		return storage + offset;
	}


	/// <summary>
	/// Releases every node's handle, frees the storage and sets the three words to zero.
	/// </summary>
	internal static unsafe void NodeList_Tidy(ExchangeWebServices.NodeList* list)
	{
		uint first = *(uint*)list;
		// A first word of zero marks a list with no storage, such as one already tidied, so
		// calling Tidy again does nothing. Zeroing the three words below also makes
		// EmplaceEightBytes treat the list as empty.
		if (first != 0)
		{
			// The handles are released while the storage still holds them; freeing the block first
			// would leave the range pointing into freed memory.
			FreeNodeRangeWithList(list, (std.NativeHandle*)first, (std.NativeHandle*)*(uint*)((byte*)list + 4));
			// The size passed is the whole capacity in bytes, end minus first, which DeleteMemory
			// does not use.
			DeleteMemory((void*)first, *(uint*)((byte*)list + 8) - first);
			*(int*)list = 0;
			*(int*)((byte*)list + 4) = 0;
			*(int*)((byte*)list + 8) = 0;
		}
	}


	/// <summary>
	/// Grows the vector and builds a copy of value in the new 8-byte element at where; returns that element.
	/// </summary>
	internal static unsafe ExchangeWebServices.EWSFolder.MsgCachedProp* CachedPropVector_EmplaceRealloc(ExchangeWebServices.CachedPropVector* vector, int where, ExchangeWebServices.EWSFolder.MsgCachedProp* value)
	{
		// The copy is built before the old storage goes, and value itself is left as it was.
		long prop;
		// prop is an 8-byte local with room for the tag word and the handle word. ConstructFrom
		// gives it a new GCHandle when value has one, and leaves it zero otherwise.
		MsgCachedProp_ConstructFrom((ExchangeWebServices.EWSFolder.MsgCachedProp*)&prop, value);
		// The local's bytes move into the vector and the local is never destroyed, so the new
		// element is the only owner of the handle ConstructFrom made; destroying the local as well
		// would release that handle twice.
		return (ExchangeWebServices.EWSFolder.MsgCachedProp*)EmplaceEightBytes(vector, where, prop);
	}


	/// <summary>
	/// Destroys every element, frees the storage and sets the three words to zero.
	/// </summary>
	internal static unsafe void CachedPropVector_Tidy(ExchangeWebServices.CachedPropVector* vector)
	{
		uint first = *(uint*)vector;
		// As in NodeList_Tidy, a zero first word means there is nothing to destroy or free, and a
		// second call does nothing.
		if (first != 0)
		{
			// The live elements, first up to last, are destroyed before their storage is freed,
			// because the range points into that storage.
			DestroyCachedPropRange(vector, (ExchangeWebServices.EWSFolder.MsgCachedProp*)first, (ExchangeWebServices.EWSFolder.MsgCachedProp*)*(uint*)((byte*)vector + 4));
			DeleteMemory((void*)first, *(uint*)((byte*)vector + 8) - first);
			*(int*)vector = 0;
			*(int*)((byte*)vector + 4) = 0;
			*(int*)((byte*)vector + 8) = 0;
		}
	}


	/// <summary>
	/// A zero handle word means the property has no value, so such an element needs nothing
	/// released.
	/// </summary>
	internal static unsafe void MsgCachedProp_Destroy(ExchangeWebServices.EWSFolder.MsgCachedProp* prop)
	{
		// A cached property is its tag (+0) and the GCHandle of its value (+4, zero for none).
		if (*(int*)((byte*)prop + 4) != 0)
		{
			FreeCachedValueHandle((std.CachedValueGCHandle*)((byte*)prop + 4));
		}
	}


	/// <summary>
	/// Builds a copy of source in the uninitialised element at prop.
	/// </summary>
	internal static unsafe ExchangeWebServices.EWSFolder.MsgCachedProp* MsgCachedProp_ConstructFrom(ExchangeWebServices.EWSFolder.MsgCachedProp* prop, ExchangeWebServices.EWSFolder.MsgCachedProp* source)
	{
		// The copy has the same tag and a handle of its own to the same value.
		*(int*)prop = *(int*)source;
		// GCHandle.Alloc without a type makes a Normal handle, which keeps its target alive until
		// that handle is freed, so copy and source can each be released on their own. Example: a
		// source whose handle reaches a string gives the copy a second, different handle word that
		// reaches the same string.
		int value = *(int*)((byte*)source + 4);
		*(int*)((byte*)prop + 4) = value == 0 ? 0 : (int)(long)System.Runtime.InteropServices.GCHandle.ToIntPtr(
			System.Runtime.InteropServices.GCHandle.Alloc(System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(value)).Target));
		// The tag word at +0 and the handle word at +4 make up all 8 bytes, so an element built
		// here fits the slots that EmplaceEightBytes moves word for word.
		return prop;
	}


	/// <summary>
	/// Assigns source to the live element at prop.
	/// </summary>
	internal static unsafe ExchangeWebServices.EWSFolder.MsgCachedProp* MsgCachedProp_Assign(ExchangeWebServices.EWSFolder.MsgCachedProp* prop, ExchangeWebServices.EWSFolder.MsgCachedProp* source)
	{
		// The element keeps its own handle and takes the tag and the value of source.
		if (prop != source)
		{
			// Both handle words are read before anything is written; only the tag word changes
			// before the choice of case below.
			int value = *(int*)((byte*)source + 4);
			int handle = *(int*)((byte*)prop + 4);
			*(int*)prop = *(int*)source;
			if (handle == 0)
			{
				// An element with no handle of its own is built afresh: ConstructFrom writes the
				// tag again and allocates a handle only if source has one.
				MsgCachedProp_ConstructFrom(prop, source);
			}
			else if (value == 0)
			{
				// source has no value, so the element's own handle is released through
				// MsgCachedProp_Destroy.
				MsgCachedProp_Destroy(prop);
			}
			else
			{
				// Both sides have values, so the element's handle is reused and pointed at
				// source's object, and no handle is made or freed. target is a copy of the
				// GCHandle struct, but setting Target on it changes the object behind the shared
				// handle, so the stored word needs no update.
				System.Runtime.InteropServices.GCHandle target = System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(handle));
				target.Target = System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(value)).Target;
			}
		}
		// Self-assignment skips straight to here and leaves prop unchanged.
		return prop;
	}


	/// <summary>
	/// Releases a non-zero handle held in the second word of a NativeHandle.
	/// </summary>
	internal static void NativeHandle_Release(uint handle)
	{
		// handle is the engine's control block: table word (+0), owner count (+4), weak count (+8)
		// and the owned object (+12). The last owner frees the object, and the block goes with the
		// last weak reference.
		byte* block = (byte*)handle;
		// Interlocked keeps the count correct when owners on several threads release at once:
		// exactly one caller sees it reach zero and frees the object.
		if (System.Threading.Interlocked.Decrement(ref *(int*)(block + 4)) == 0)
		{
			// The object's size is not known here; 0 is passed because DeleteMemory does not use
			// it.
			DeleteMemory((void*)*(uint*)(block + 12), 0u);
			// All owners together hold one weak reference, which is dropped here with the last
			// owner, so the block outlives the object while any other weak reference remains.
			// Example: owner count 2 and weak count 1 free nothing on the first call, then free
			// the object and the block on the second.
			if (System.Threading.Interlocked.Decrement(ref *(int*)(block + 8)) == 0)
			{
				// 16 bytes covers the four words described above.
				DeleteMemory(block, 16u);
			}
		}
	}


	/// <summary>
	/// Compares two wide strings of the given lengths: negative, zero or positive, as left sorts before, equal to or after right.
	/// </summary>
	internal static unsafe int CompareWideCharacters(ushort* left, uint leftLength, ushort* right, uint rightLength)
	{
		// Code units are compared as unsigned 16-bit numbers, with no culture or case rules. Only
		// the shorter length is read from each side.
		uint count = leftLength < rightLength ? leftLength : rightLength;
		for (uint i = 0; i < count; i++)
		{
			if (left[i] != right[i])
			{
				// The first differing unit decides, whatever the lengths: "b" against "abc" gives
				// 1.
				return left[i] < right[i] ? -1 : 1;
			}
		}
		// When one string is a prefix of the other, the lengths decide: "ab" (2) against "abc" (3)
		// gives -1. Two empty strings give 0 without either pointer being read.
		return leftLength < rightLength ? -1 : (leftLength > rightLength ? 1 : 0);
	}


	/// <summary>
	/// Gives the first position at or after offset where pattern occurs in text, or all bits set when it does not.
	/// </summary>
	internal static unsafe uint FindWideCharacters(ushort* text, uint length, uint offset, ushort* pattern, uint patternLength)
	{
		// patternLength is checked first, so length - patternLength can never wrap below zero,
		// either in the second test or in the loop bound. Example: length 3 with patternLength 5
		// returns at once.
		if (patternLength > length || offset > length - patternLength)
		{
			return uint.MaxValue;
		}
		// Each start from offset up to the last one that leaves room for the whole pattern is
		// tried in turn. That is at most length - patternLength - offset + 1 starts, each with up
		// to patternLength comparisons.
		for (uint at = offset; at <= length - patternLength; at++)
		{
			uint i = 0;
			// The comparison stops at the first mismatch, and i counts the units that matched.
			while (i < patternLength && text[at + i] == pattern[i])
			{
				i++;
			}
			if (i == patternLength)
			{
				// Example: text "abcab" (length 5), pattern "ab" (length 2) and offset 1 try
				// starts 1, 2 and 3 and return 3. An empty pattern matches at once and returns
				// offset.
				return at;
			}
		}
		return uint.MaxValue;
	}


	/// <summary>
	/// Erases every node of the Scope-keyed tree whose head node is at head, then frees the head.
	/// </summary>
	internal static unsafe void EraseScopeTree(std.ScopeTreeNodes* tree, int head)
	{
		// A node is 44 bytes: left +0, parent +4 (the root, in the head), right +8, nil flag +13,
		// Scope +16 and a wide string +20 whose buffer, from capacity 8 on, is freed with it.
		byte* headNode = (byte*)(uint)head;
		// An explicit stack takes the place of recursion, so a deep or unbalanced tree cannot
		// exhaust the thread's stack.
		System.Collections.Generic.Stack<IntPtr> pending = new System.Collections.Generic.Stack<IntPtr>();
		// The head's parent word holds the root. A nil node found there or further down is skipped
		// by the loop.
		pending.Push((IntPtr)(byte*)*(uint*)(headNode + 4));
		while (pending.Count > 0)
		{
			byte* node = (byte*)pending.Pop();
			// Only nodes with a zero nil flag are freed. The nil nodes that end each branch stop
			// the walk at that point, and the head is freed once, after the loop.
			if (node[13] == 0)
			{
				// Both children are pushed before the node is freed, because their addresses are
				// stored in the node's own words.
				pending.Push((IntPtr)(byte*)*(uint*)node);
				pending.Push((IntPtr)(byte*)*(uint*)(node + 8));
				// The capacity word at +40 decides where the text lives. Below 8, the text sits
				// inside the node from +20; from 8 on, +20 holds a pointer to a separate buffer.
				uint capacity = *(uint*)(node + 40);
				if (capacity >= 8u)
				{
					// The buffer holds capacity units plus a terminator, 2 bytes each: capacity 15
					// gives 32 bytes.
					DeleteMemory((void*)*(uint*)(node + 20), (capacity + 1u) * 2u);
				}
				// The string buffer is freed before the node, because its address is read from the
				// node.
				FreeEntryNode((std.ScopeTreeNodeAllocator*)tree, (std.ScopeTreeNode*)node);
			}
		}
		// The head is outside the walk, so it is freed exactly once, here. After this, the head
		// address the caller holds no longer points at live memory.
		FreeEntryNode((std.ScopeTreeNodeAllocator*)tree, (std.ScopeTreeNode*)headNode);
	}
}
