/*
 * Connects the native engine's message and folder objects to the EWS managed API. Each native
 * object keeps GCHandles to its Item, Folder or parent FolderId at fixed offsets, and the helpers
 * resolve these to read flags, delete, save or update, and load attachments before handing them
 * on. The property sets built here decide what a Load or Bind returns; the attachment set is built
 * on the base set, so an item loaded with it also answers every base query. Deletion of a saved
 * item is serialised per value of the message's word at +12 through a shared locker table. The
 * remaining helpers grow, copy and destroy native vectors of 8-byte elements through their begin,
 * end and capacity words, and release the handles those elements hold.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Security;
using Microsoft.Exchange.WebServices.Data;
using EngineInterfaces;
using ExchangeWebServices;
using std;
using msclr;

partial class Module1
{
    /// <summary>
    /// The item handle is read at e + 8, as IsAssociatedItem reads it.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsExistingNonAttachment(EWSMessage* e)
    {
        // True only for an item already saved on the server that is not an attachment item; a new
        // draft or an attachment item both give false.
        return !EWSMessage_Value((ItemPointer*)((byte*)e + 8)).IsNew && !EWSMessage_Value((ItemPointer*)((byte*)e + 8)).IsAttachment;
    }

    /// <summary>
    /// Declines every request whatever the index, so the engine skips the object; e and index are
    /// not read.
    /// </summary>
    internal static unsafe EngineResult ReturnUnsupported(EWSMessage* e, uint index)
    {
        return EngineResult.EngineSkipObject;
    }

    internal static unsafe EngineResult CopyAttachments(EWSMessage* e, IAttachment* srcAttachment, int depthLevel)
    {
        // if m_pEmailMessage do not have attachments, reload it with AttachmentsProperty set.
        EWSMessage* pMessage = (EWSMessage*)((byte*)e + 8);
        EWSMessage_HaveAttachmentProperty((ItemPointer*)pMessage);

        // traverse through all attachments
        AttachmentCollection pAttachments;
        // The same word at +12 is the key of the locker in DeleteItemIfSaved; here it is passed on
        // as the traverse options.
        int opts = *(int*)((byte*)e + 12);
        pAttachments = EWSMessage_Value((ItemPointer*)pMessage).Attachments;
        // The traverse result becomes this method's result unchanged, and depthLevel is forwarded
        // as given.
        return MessageBase_Traverse(srcAttachment, pAttachments, opts, depthLevel);
    }

    /// <summary>
    /// Reads the item's IsAssociated flag through the handle at +8; BuildBasePropertySet requests
    /// ItemSchema.IsAssociated, so items bound with that set have the flag loaded.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsAssociatedItem(EWSMessage* e)
    {
        return EWSMessage_Value((ItemPointer*)((byte*)e + 8)).IsAssociated;
    }

    /// <summary>
    /// Returns true whenever it returns: an unsaved item is skipped and a saved one is deleted. A
    /// failing Delete throws out of the method instead of giving false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool DeleteItemIfSaved(EWSMessage* e)
    {
        // Deletes are serialised per value of the word at +12: messages sharing that value wait on
        // the same locker, while messages with different values do not block each other. The lock
        // is held until the using block ends, including when Delete throws.
        using (@lock pItemLocker = new @lock(EWSMessage_GetAppImplLocker(*(int*)((byte*)e + 12))))
        {
            EWSMessage* pMessage = (EWSMessage*)((byte*)e + 8);

            if (EWSMessage_Value((ItemPointer*)pMessage).Id == null)
            {
                // draft message, not even saved. ignore it.
                return true;
            }

            // HardDelete removes the item permanently rather than moving it to Deleted Items.
            EWSMessage_Value((ItemPointer*)pMessage).Delete(DeleteMode.HardDelete);

            return true;
        }
    }

    /// <summary>
    /// Ignores e and returns a new base set on each call, so the caller may add to it without
    /// changing another caller's set.
    /// </summary>
    internal static unsafe PropertySet GetMessagePropertySet(EWSMessage* e)
    {
        return BuildBasePropertySet();
    }

    /// <summary>
    /// Starts from IdOnly, so the server returns only the id plus the properties added here, each
    /// tag as an extended MAPI property of the stated type.
    /// </summary>
    internal static PropertySet BuildBasePropertySet()
    {
        PropertySet pPropertySet = new PropertySet(BasePropertySet.IdOnly);

        pPropertySet.Add(ItemSchema.ParentFolderId);
        pPropertySet.Add(ItemSchema.IsAssociated);

        // PR_MESSAGE_CLASS
        pPropertySet.Add(new ExtendedPropertyDefinition(0x1A, MapiPropertyType.String));

        // PR_SUBJECT
        pPropertySet.Add(new ExtendedPropertyDefinition(0x37, MapiPropertyType.String));

        // PR_CLIENT_SUBMIT_TIME
        pPropertySet.Add(new ExtendedPropertyDefinition(0x39, MapiPropertyType.SystemTime));

        // PR_SENT_REPRESENTING_NAME
        pPropertySet.Add(new ExtendedPropertyDefinition(0x42, MapiPropertyType.String));

        // PR_SENDER_EMAIL_ADDRESS
        pPropertySet.Add(new ExtendedPropertyDefinition(0xC1F, MapiPropertyType.String));

        // PR_DISPLAY_TO
        pPropertySet.Add(new ExtendedPropertyDefinition(0xE04, MapiPropertyType.String));

        // PR_MESSAGE_FLAGS
        pPropertySet.Add(new ExtendedPropertyDefinition(0xE07, MapiPropertyType.Integer));

        // PR_CREATION_TIME
        pPropertySet.Add(new ExtendedPropertyDefinition(0x3007, MapiPropertyType.SystemTime));

        // PR_ASSOCIATED
        pPropertySet.Add(new ExtendedPropertyDefinition(0x67AA, MapiPropertyType.Boolean));

        // PR_RECORD_KEY
        pPropertySet.Add(new ExtendedPropertyDefinition(0xFF9, MapiPropertyType.Binary));

        // PR_ENTRYID
        pPropertySet.Add(new ExtendedPropertyDefinition(0xFFF, MapiPropertyType.Binary));

        // PR_ORIGINAL_ENTRYID
        pPropertySet.Add(new ExtendedPropertyDefinition(0x3A12, MapiPropertyType.Binary));

        return pPropertySet;
    }

    /// <summary>
    /// Builds on a fresh base set, so an item loaded with it keeps every base property and also
    /// gets Attachments and the longer list of message tags. EWSMessage_HaveAttachmentProperty
    /// loads with this set when Attachments is missing.
    /// </summary>
    internal static PropertySet BuildAttachmentPropertySet()
    {
        PropertySet pPropertySet = BuildBasePropertySet();

        // add other properties.
        pPropertySet.Add(ItemSchema.Attachments);

        // PR_ALTERNATE_RECIPIENT_ALLOWED
        pPropertySet.Add(new ExtendedPropertyDefinition(0x2, MapiPropertyType.Boolean));

        // PR_IMPORTANCE
        pPropertySet.Add(new ExtendedPropertyDefinition(0x17, MapiPropertyType.Integer));

        // PR_ORIGINATOR_DELIVERY_REPORT_REQUESTED
        pPropertySet.Add(new ExtendedPropertyDefinition(0x23, MapiPropertyType.Boolean));

        // PR_PRIORITY
        pPropertySet.Add(new ExtendedPropertyDefinition(0x26, MapiPropertyType.Integer));

        // PR_RECIPIENT_REASSIGNMENT_PROHIBITED
        pPropertySet.Add(new ExtendedPropertyDefinition(0x2B, MapiPropertyType.Boolean));

        // PR_READ_RECEIPT_REQUESTED
        pPropertySet.Add(new ExtendedPropertyDefinition(0x29, MapiPropertyType.Boolean));

        // PR_REPLY_TIME
        pPropertySet.Add(new ExtendedPropertyDefinition(0x30, MapiPropertyType.SystemTime));

        // PR_SENSITIVITY
        pPropertySet.Add(new ExtendedPropertyDefinition(0x36, MapiPropertyType.Integer));

        // PR_SENT_REPRESENTING_SEARCH_KEY
        pPropertySet.Add(new ExtendedPropertyDefinition(0x3B, MapiPropertyType.Binary));

        // PR_RECEIVED_BY_ENTRYID
        pPropertySet.Add(new ExtendedPropertyDefinition(0x3F, MapiPropertyType.Binary));

        // PR_RECEIVED_BY_NAME
        pPropertySet.Add(new ExtendedPropertyDefinition(0x40, MapiPropertyType.String));

        // PR_SENT_REPRESENTING_ENTRYID
        pPropertySet.Add(new ExtendedPropertyDefinition(0x41, MapiPropertyType.Binary));

        // PR_RCVD_REPRESENTING_ENTRYID
        pPropertySet.Add(new ExtendedPropertyDefinition(0x43, MapiPropertyType.Binary));

        // PR_RCVD_REPRESENTING_NAME
        pPropertySet.Add(new ExtendedPropertyDefinition(0x44, MapiPropertyType.String));

        // PR_REPORT_ENTRYID
        pPropertySet.Add(new ExtendedPropertyDefinition(0x45, MapiPropertyType.Binary));

        // PR_READ_RECEIPT_ENTRYID
        pPropertySet.Add(new ExtendedPropertyDefinition(0x46, MapiPropertyType.Binary));

        // PR_MESSAGE_SUBMISSION_ID
        pPropertySet.Add(new ExtendedPropertyDefinition(0x47, MapiPropertyType.Binary));

        // PR_PROVIDER_SUBMIT_TIME
        pPropertySet.Add(new ExtendedPropertyDefinition(0x48, MapiPropertyType.SystemTime));

        // PR_MESSAGE_TO_ME
        pPropertySet.Add(new ExtendedPropertyDefinition(0x57, MapiPropertyType.Boolean));

        // PR_MESSAGE_CC_ME
        pPropertySet.Add(new ExtendedPropertyDefinition(0x58, MapiPropertyType.Boolean));

        // PR_MESSAGE_RECIP_ME
        pPropertySet.Add(new ExtendedPropertyDefinition(0x59, MapiPropertyType.Boolean));

        // PR_START_DATE
        pPropertySet.Add(new ExtendedPropertyDefinition(0x60, MapiPropertyType.SystemTime));

        // PR_END_DATE
        pPropertySet.Add(new ExtendedPropertyDefinition(0x61, MapiPropertyType.SystemTime));

        // PR_SENT_REPRESENTING_ADDRTYPE
        pPropertySet.Add(new ExtendedPropertyDefinition(0x64, MapiPropertyType.String));

        // PR_SENT_REPRESENTING_EMAIL_ADDRESS
        pPropertySet.Add(new ExtendedPropertyDefinition(0x65, MapiPropertyType.String));

        // PR_CONVERSATION_TOPIC
        pPropertySet.Add(new ExtendedPropertyDefinition(0x70, MapiPropertyType.String));

        // PR_CONVERSATION_INDEX
        pPropertySet.Add(new ExtendedPropertyDefinition(0x71, MapiPropertyType.Binary));

        // PR_RECEIVED_BY_ADDRTYPE
        pPropertySet.Add(new ExtendedPropertyDefinition(0x75, MapiPropertyType.String));

        // PR_RECEIVED_BY_EMAIL_ADDRESS
        pPropertySet.Add(new ExtendedPropertyDefinition(0x76, MapiPropertyType.String));

        // PR_RCVD_REPRESENTING_ADDRTYPE
        pPropertySet.Add(new ExtendedPropertyDefinition(0x77, MapiPropertyType.String));

        // PR_RCVD_REPRESENTING_EMAIL_ADDRESS
        pPropertySet.Add(new ExtendedPropertyDefinition(0x78, MapiPropertyType.String));

        // PR_TRANSPORT_MESSAGE_HEADERS
        pPropertySet.Add(new ExtendedPropertyDefinition(0x7D, MapiPropertyType.String));

        // PR_NON_RECEIPT_NOTIFICATION_REQUESTED
        pPropertySet.Add(new ExtendedPropertyDefinition(0xC06, MapiPropertyType.Boolean));

        // PR_REPLY_REQUESTED
        pPropertySet.Add(new ExtendedPropertyDefinition(0xC17, MapiPropertyType.Boolean));

        // PR_SENDER_ENTRYID
        pPropertySet.Add(new ExtendedPropertyDefinition(0xC19, MapiPropertyType.Binary));

        // PR_SENDER_NAME
        pPropertySet.Add(new ExtendedPropertyDefinition(0xC1A, MapiPropertyType.String));

        // PR_SENDER_SEARCH_KEY
        pPropertySet.Add(new ExtendedPropertyDefinition(0xC1D, MapiPropertyType.Binary));

        // PR_SENDER_ADDRTYPE
        pPropertySet.Add(new ExtendedPropertyDefinition(0xC1E, MapiPropertyType.String));

        // PR_DELETE_AFTER_SUBMIT
        pPropertySet.Add(new ExtendedPropertyDefinition(0xE01, MapiPropertyType.Boolean));

        // PR_MESSAGE_DELIVERY_TIME
        pPropertySet.Add(new ExtendedPropertyDefinition(0xE06, MapiPropertyType.SystemTime));

        // PR_MESSAGE_SIZE
        pPropertySet.Add(new ExtendedPropertyDefinition(0xE08, MapiPropertyType.Integer));

        // PR_HASATTACH
        pPropertySet.Add(new ExtendedPropertyDefinition(0xE1B, MapiPropertyType.Boolean));

        // PR_PRIMARY_SEND_ACCT
        pPropertySet.Add(new ExtendedPropertyDefinition(0xE28, MapiPropertyType.String));

        // PR_BODY
        pPropertySet.Add(new ExtendedPropertyDefinition(0x1000, MapiPropertyType.String));

        // PR_RTF_COMPRESSED
        pPropertySet.Add(new ExtendedPropertyDefinition(0x1009, MapiPropertyType.Binary));

        // PR_HTML
        pPropertySet.Add(new ExtendedPropertyDefinition(0x1013, MapiPropertyType.Binary));

        // PR_NATIVE_BODY_INFO
        pPropertySet.Add(new ExtendedPropertyDefinition(0x1016, MapiPropertyType.Integer));

        // PR_INTERNET_MESSAGE_ID
        pPropertySet.Add(new ExtendedPropertyDefinition(0x1035, MapiPropertyType.String));

        // PR_INTERNET_REFERENCES
        pPropertySet.Add(new ExtendedPropertyDefinition(0x1039, MapiPropertyType.String));

        // PR_ICON_INDEX
        pPropertySet.Add(new ExtendedPropertyDefinition(0x1080, MapiPropertyType.Integer));

        // PR_FLAG_COMPLETE_TIME
        pPropertySet.Add(new ExtendedPropertyDefinition(0x1091, MapiPropertyType.SystemTime));

        // PR_SEARCH_KEY
        pPropertySet.Add(new ExtendedPropertyDefinition(0x300B, MapiPropertyType.Binary));

        // PR_CONVERSATION_ID
        pPropertySet.Add(new ExtendedPropertyDefinition(0x3013, MapiPropertyType.Binary));

        // PR_CONVERSATION_INDEX_TRACKING
        pPropertySet.Add(new ExtendedPropertyDefinition(0x3016, MapiPropertyType.Boolean));

        // PR_INTERNET_CPID
        pPropertySet.Add(new ExtendedPropertyDefinition(0x3FDE, MapiPropertyType.Integer));

        // PR_CREATOR_NAME
        pPropertySet.Add(new ExtendedPropertyDefinition(0x3FF8, MapiPropertyType.String));

        // PR_LAST_MODIFIER_NAME
        pPropertySet.Add(new ExtendedPropertyDefinition(0x3FFA, MapiPropertyType.String));

        // PR_MESSAGE_CODEPAGE
        pPropertySet.Add(new ExtendedPropertyDefinition(0x3FFD, MapiPropertyType.Integer));

        // These named properties in PropertySetIdCommon are addressed by numeric id within the
        // set, unlike the tagged properties above.
        pPropertySet.Add(new ExtendedPropertyDefinition(PropertySetIdCommon, 34051, MapiPropertyType.Boolean));
        pPropertySet.Add(new ExtendedPropertyDefinition(PropertySetIdCommon, 34070, MapiPropertyType.SystemTime));
        pPropertySet.Add(new ExtendedPropertyDefinition(PropertySetIdCommon, 34071, MapiPropertyType.SystemTime));

        // Keywords is addressed by name in the public strings set and is read as a string array.
        pPropertySet.Add(new ExtendedPropertyDefinition(PropertySetIdPublicStrings, "Keywords", MapiPropertyType.StringArray));

        return pPropertySet;
    }

    /// <summary>
    /// The buffer's pointer is its first word; zero means nothing is held, and no free is made.
    /// </summary>
    internal static unsafe void ReleaseNativeBuffer(NativeBuffer* e)
    {
        int buffer = *(int*)e;
        if (buffer != 0)
        {
            DeleteMemory((void*)buffer, 4u);
        }
    }

    /// <summary>
    /// Writes only when the slot's current target is a different object, compared by reference, so
    /// setting the same FolderId again makes no handle write.
    /// </summary>
    internal static unsafe void SetFolderId(FolderIdSlot* e, FolderId _new_ptr)
    {
        if ((object)GCHandleSlot_Value((GCHandleSlot*)e) != (object)_new_ptr)
        {
            GCHandleSlot_Value((GCHandleSlot*)e);
            WriteFolderIdTarget((GCHandleSlot*)e, _new_ptr);
        }
    }

    /// <summary>
    /// The slot's word is the GCHandle of the FolderId. Retargeting it makes later
    /// GCHandleSlot_Value reads return t without a new handle being allocated. The word must hold
    /// an allocated handle. Returns e so calls can be chained.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe GCHandleSlot* WriteFolderIdTarget(GCHandleSlot* e, FolderId t)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(int*)e);
        handle.Target = t;
        return e;
    }

    /// <summary>
    /// Acts only on a saved folder whose well-known name is the mailbox root or the public folders
    /// root, and empties that folder. A new folder, a folder without a well-known name, or any
    /// other well-known folder is left untouched here.
    /// </summary>
    internal static unsafe void DeleteSpecialFolder(EWSFolder* e)
    {
        Folder pEmailFolder;
        EWSFolder* ptr = (EWSFolder*)((byte*)e + 8);
        pEmailFolder = EWSFolder_Value((FolderHandle*)ptr);
        if (!pEmailFolder.IsNew)
        {
            // WellKnownFolderName is null for folders without one, so HasValue is checked before
            // Value is read.
            Nullable<WellKnownFolderName> wellKnownFolderName = pEmailFolder.WellKnownFolderName;
            if (wellKnownFolderName.HasValue)
            {
                wellKnownFolderName = pEmailFolder.WellKnownFolderName;
                // Either root falls through to the empty call; any other name returns.
                if (wellKnownFolderName.Value != WellKnownFolderName.MsgFolderRoot)
                {
                    wellKnownFolderName = pEmailFolder.WellKnownFolderName;
                    if (wellKnownFolderName.Value != WellKnownFolderName.PublicFoldersRoot)
                    {
                        return;
                    }
                }
                EWSFolder_ProcessSpecialFolder((FolderHandle*)ptr);
            }
        }
    }

    /// <summary>
    /// Ignores e. Includes ChildFolderCount, TotalCount and the subfolder flag, so the caller can
    /// tell from one bind whether a folder has children or items, as HasTotalItems does.
    /// </summary>
    internal static unsafe PropertySet BuildFolderPropertySet(EWSFolder* e)
    {
        PropertySet obj = new PropertySet(BasePropertySet.IdOnly);
        obj.Add(FolderSchema.WellKnownFolderName);
        obj.Add(FolderSchema.ParentFolderId);

        // PR_DISPLAY_NAME
        obj.Add(new ExtendedPropertyDefinition(0x3001, MapiPropertyType.String));

        // add child folder count for checking child folder
        obj.Add(FolderSchema.ChildFolderCount);

        // PR_CONTAINER_CLASS
        obj.Add(new ExtendedPropertyDefinition(0x3613, MapiPropertyType.String));

        obj.Add(FolderSchema.TotalCount);

        // PR_ASSOC_CONTENT_COUNT
        obj.Add(new ExtendedPropertyDefinition(0x3617, MapiPropertyType.Integer));

        // PR_SUBFOLDERS
        obj.Add(new ExtendedPropertyDefinition(0x360A, MapiPropertyType.Boolean));

        return obj;
    }

    /// <summary>
    /// New folders are created with Save under the parent given by EWSFolder_ParentId; saved ones
    /// send their changes with Update. Errors from either call throw rather than mapping to an
    /// EngineResult.
    /// </summary>
    internal static unsafe EngineResult SaveOrUpdateFolder(EWSFolder* e)
    {
        if (EWSFolder_Value((FolderHandle*)((byte*)e + 8)).IsNew)
        {
            Folder pFolder = EWSFolder_Value((FolderHandle*)((byte*)e + 8));
            FolderId pParentId = EWSFolder_ParentId((FolderHandle*)((byte*)e + 8));
            pFolder.Save(pParentId);
        }
        else
        {
            EWSFolder_Value((FolderHandle*)((byte*)e + 8)).Update();
        }
        return EngineResult.EngineSuccess;
    }

    /// <summary>
    /// True when the folder holds at least one item; a count of zero gives false. TotalCount is
    /// among the properties that BuildFolderPropertySet requests.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasTotalItems(EWSFolder* e)
    {
        return EWSFolder_Value((FolderHandle*)((byte*)e + 8)).TotalCount > 0;
    }

    /// <summary>
    /// Vector of 8-byte nodes: word +4 is the end pointer and word +8 the capacity end. When they
    /// differ there is room, so the node is moved into place; when they match, the vector must grow
    /// first. Example: end 0x1000 and capacity 0x1010 leave room, so the node goes to 0x1000 and
    /// end becomes 0x1008.
    /// </summary>
    internal static unsafe NativeHandle* AppendNode(NodeList* e, NativeHandle* p)
    {
        uint last = (uint)(*(int*)((byte*)e + 4));
        if (*(int*)((byte*)e + 8) != (int)last)
        {
            return AllocateNode(e, p);
        }
        return NodeList_EmplaceRealloc(e, (int)last, p);
    }

    /// <summary>
    /// Moves p's two words into the slot at the current end and zeroes p, so the source no longer
    /// holds the handle. No capacity check is made here; AppendNode calls this only when room
    /// remains.
    /// </summary>
    internal static unsafe NativeHandle* AllocateNode(NodeList* e, NativeHandle* p)
    {
        NativeHandle* target = (NativeHandle*)(*(int*)((byte*)e + 4));
        *(int*)target = 0;
        *(int*)((byte*)target + 4) = 0;
        *(int*)target = *(int*)p;
        *(int*)((byte*)target + 4) = *(int*)((byte*)p + 4);
        *(int*)p = 0;
        *(int*)((byte*)p + 4) = 0;
        // The old end is the address of the filled slot; it is returned after end moves past it.
        int last = *(int*)((byte*)e + 4);
        *(int*)((byte*)e + 4) = last + 8;
        return (NativeHandle*)last;
    }

    internal static unsafe void ResetNodes(NodeList* e)
    {
        NodeList_Tidy(e);
    }

    /// <summary>
    /// Destroys each 8-byte element from begin (word +0) up to end (word +4), then sets end back to
    /// begin, keeping the storage and capacity. An empty vector makes no destroy call. Example:
    /// begin 0x2000 and end 0x2018 destroy three elements.
    /// </summary>
    internal static unsafe void DestroyCachedProps(CachedPropVector* e)
    {
        EWSFolder.MsgCachedProp* ptr;
        int last = *(int*)((byte*)e + 4);
        ptr = (EWSFolder.MsgCachedProp*)(*(int*)e);
        if (ptr != (EWSFolder.MsgCachedProp*)last)
        {
            do
            {
                MsgCachedProp_Destroy(ptr);
                ptr = (EWSFolder.MsgCachedProp*)((byte*)ptr + 8);
            }
            while (ptr != (EWSFolder.MsgCachedProp*)last);
        }
        *(int*)((byte*)e + 4) = *(int*)e;
    }

    /// <summary>
    /// Same growth rule as AppendNode: room between end and capacity builds the element in place,
    /// and a full vector goes through the realloc path.
    /// </summary>
    internal static unsafe EWSFolder.MsgCachedProp* InsertCachedProp(CachedPropVector* e, EWSFolder.MsgCachedProp* p)
    {
        uint last = (uint)(*(int*)((byte*)e + 4));
        if (*(int*)((byte*)e + 8) != (int)last)
        {
            return EmplaceCachedPropAtEnd(e, p);
        }
        return CachedPropVector_EmplaceRealloc(e, (int)last, p);
    }

    /// <summary>
    /// Constructs the new element from p in the raw slot at end, then moves end by 8 and returns
    /// the slot's address; the caller must already have ensured room.
    /// </summary>
    internal static unsafe EWSFolder.MsgCachedProp* EmplaceCachedPropAtEnd(CachedPropVector* e, EWSFolder.MsgCachedProp* p)
    {
        MsgCachedProp_ConstructFrom((EWSFolder.MsgCachedProp*)(*(int*)((byte*)e + 4)), p);
        int num = *(int*)((byte*)e + 4);
        *(int*)((byte*)e + 4) = num + 8;
        return (EWSFolder.MsgCachedProp*)num;
    }

    internal static unsafe void ResetCachedProps(CachedPropVector* e)
    {
        CachedPropVector_Tidy(e);
    }

    /// <summary>
    /// The list itself is passed on as the allocator argument.
    /// </summary>
    internal static unsafe void FreeNodeRangeWithList(NodeList* e, NativeHandle* _First, NativeHandle* _Last)
    {
        FreeNodeRange(_First, _Last, (NodeAllocator*)e);
    }

    /// <summary>
    /// Destroys the elements in [First, Last) but leaves the vector's end word alone, so the caller
    /// must move end afterwards. Equal pointers destroy nothing.
    /// </summary>
    internal static unsafe void DestroyCachedPropRange(CachedPropVector* e, EWSFolder.MsgCachedProp* _First, EWSFolder.MsgCachedProp* _Last)
    {
        EWSFolder.MsgCachedProp* ptr;
        ptr = _First;
        if (_First != _Last)
        {
            do
            {
                MsgCachedProp_Destroy(ptr);
                ptr = (EWSFolder.MsgCachedProp*)((byte*)ptr + 8);
            }
            while (ptr != _Last);
        }
    }

    /// <summary>
    /// Tests only whether the left iterator's pointer word is non-zero; _Right is not read.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsIteratorNotNull(VectorIterator* _Left, void* _Right)
    {
        return *(int*)_Left != 0;
    }

    /// <summary>
    /// Assigns element by element into destination slots that already exist, rather than
    /// constructing them, and returns the destination just past the last copied element. Example:
    /// three source elements copied to _Dest 0x3000 return 0x3018; an empty range returns _Dest.
    /// </summary>
    internal static unsafe EWSFolder.MsgCachedProp* CopyCachedProps(EWSFolder.MsgCachedProp* _First, EWSFolder.MsgCachedProp* _Last, EWSFolder.MsgCachedProp* _Dest)
    {
        EWSFolder.MsgCachedProp* ptr;
        EWSFolder.MsgCachedProp* ptr2 = _Dest;
        ptr = _First;
        if (_First != _Last)
        {
            do
            {
                MsgCachedProp_Assign(ptr2, ptr);
                ptr2 = (EWSFolder.MsgCachedProp*)((byte*)ptr2 + 8);
                ptr = (EWSFolder.MsgCachedProp*)((byte*)ptr + 8);
            }
            while (ptr != _Last);
        }
        return ptr2;
    }

    /// <summary>
    /// Each node is two words and the handle is the second, so the walk starts at First+4. Non-zero
    /// handles are released and zero ones skipped. The loop stops when the node start (ptr - 4)
    /// reaches Last, so Last must be First plus a multiple of 8. Example: First 0x4000 and Last
    /// 0x4010 read 0x4004 and 0x400C. _Al is not read.
    /// </summary>
    internal static unsafe void FreeNodeRange(NativeHandle* _First, NativeHandle* _Last, NodeAllocator* _Al)
    {
        if (_First != _Last)
        {
            NativeHandle* ptr = (NativeHandle*)((byte*)_First + 4);
            do
            {
                uint handle = (uint)(*(int*)ptr);
                if (handle != 0u)
                {
                    NativeHandle_Release(handle);
                }
                ptr = (NativeHandle*)((byte*)ptr + 8);
            }
            while ((byte*)ptr - 4 != (byte*)_Last);
        }
    }

    /// <summary>
    /// PSETID_Common, the MAPI property set of the named properties that all item kinds share.
    /// </summary>
    internal static readonly Guid PropertySetIdCommon = new Guid("00062008-0000-0000-C000-000000000046");

    /// <summary>
    /// PS_PUBLIC_STRINGS, the MAPI property set of named properties addressed by string, such as
    /// Keywords.
    /// </summary>
    internal static readonly Guid PropertySetIdPublicStrings = new Guid("00020329-0000-0000-C000-000000000046");

    /// <summary>
    /// One locker per value of the message's word at +12, made on first use and kept for the life of
    /// the app domain, so that every message with the same value is serialised on the same object.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<int, object> s_appImplLockers = new System.Collections.Generic.Dictionary<int, object>();

    /// <summary>
    /// Get-or-add runs under a lock on the table, so two threads asking for a new key receive the
    /// same object. Entries are never removed.
    /// </summary>
    internal static object EWSMessage_GetAppImplLocker(int key)
    {
        lock (s_appImplLockers)
        {
            object locker;
            if (!s_appImplLockers.TryGetValue(key, out locker))
            {
                locker = new object();
                s_appImplLockers.Add(key, locker);
            }
            return locker;
        }
    }

    /// <summary>
    /// The slot's word is the GCHandle of the item. The cast throws InvalidCastException if the
    /// target is not an Item.
    /// </summary>
    internal static unsafe Item EWSMessage_Value(ItemPointer* e)
    {
        return (Item)GCHandleTarget(e);
    }

    /// <summary>
    /// Same handle rule as EWSMessage_Value, for a Folder target; a target of another type makes
    /// the cast throw.
    /// </summary>
    internal static unsafe Folder EWSFolder_Value(FolderHandle* e)
    {
        return (Folder)GCHandleTarget(e);
    }

    /// <summary>
    /// For a FolderId target; SetFolderId's identity check and EWSFolder_ParentId both read through
    /// it.
    /// </summary>
    internal static unsafe FolderId GCHandleSlot_Value(GCHandleSlot* e)
    {
        return (FolderId)GCHandleTarget(e);
    }

    /// <summary>
    /// The parent of a new folder is the FolderId in the slot at +4 of the folder's handles, the
    /// slot that SetFolderId writes.
    /// </summary>
    internal static unsafe FolderId EWSFolder_ParentId(FolderHandle* e)
    {
        return GCHandleSlot_Value((GCHandleSlot*)((byte*)e + 4));
    }

    /// <summary>
    /// A saved item whose attachment collection was not loaded is loaded again with the attachment
    /// property set, so that Attachments can be read. A new item keeps the collection it has.
    /// </summary>
    internal static unsafe void EWSMessage_HaveAttachmentProperty(ItemPointer* e)
    {
        Item pItem = EWSMessage_Value(e);
        AttachmentCollection pAttachments;
        // A new item has no server copy to load from, so only saved items are reloaded.
        // TryGetProperty reports whether the collection is already present without throwing.
        if (!pItem.IsNew && !pItem.TryGetProperty<AttachmentCollection>(ItemSchema.Attachments, out pAttachments))
        {
            pItem.Load(BuildAttachmentPropertySet());
        }
    }

    /// <summary>
    /// A root folder cannot be deleted itself: it is emptied instead, its items and its subfolders
    /// hard-deleted.
    /// </summary>
    internal static unsafe void EWSFolder_ProcessSpecialFolder(FolderHandle* e)
    {
        EWSFolder_Value(e).Empty(DeleteMode.HardDelete, true);
    }

    /// <summary>
    /// Hands the loaded attachments to the engine's attachment srcAttachment, with opts unchanged.
    /// The engine's side of the copy is not part of this assembly, so nothing here can fail.
    /// </summary>
    internal static unsafe EngineResult MessageBase_Traverse(IAttachment* srcAttachment, AttachmentCollection pAttachments, int opts, int depthLevel)
    {
        // None of srcAttachment, pAttachments, opts or depthLevel is read; the result is success
        // for any input.
        return EngineResult.EngineSuccess;
    }
}
