using System.Runtime.InteropServices;

// The adapter's native objects as the engine lays them out (a 32-bit process): every pointer and
// every GCHandle is one 32-bit word, at the offsets that the adapter's code reads.
namespace ExchangeWebServices
{
    /// <summary>
    /// The engine's message object: the item's handle slot (ItemPointer) at +8 and the word at +12
    /// that chooses the locker and carries the traversal options.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    internal struct EWSMessage
    {
    }

    /// <summary>
    /// The engine's folder object: its folder handle (FolderHandle) at +8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    internal struct EWSFolder
    {
        /// <summary>One cached message property: two 32-bit words.</summary>
        [StructLayout(LayoutKind.Sequential, Size = 8)]
        internal struct MsgCachedProp
        {
        }
    }

    /// <summary>
    /// A folder's handles: the GCHandle word of the Folder at +0 and, at +4, the slot
    /// (GCHandleSlot) with the FolderId of the parent that a new folder is created under.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct FolderHandle
    {
    }

    /// <summary>A slot whose word holds an allocated GCHandle of a FolderId.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct FolderIdSlot
    {
    }

    /// <summary>A GCHandle word whose target is a FolderId.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct GCHandleSlot
    {
    }

    /// <summary>An item adapter: table pointer at +0, item slot (ItemPointer) at +4.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct ItemHandle
    {
    }

    /// <summary>A task adapter: table pointer at +0, task slot (TaskPointer) at +4.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct TaskHandle
    {
    }

    /// <summary>A persona adapter: table pointer at +0, persona slot (PersonaPointer) at +4.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct PersonaHandle
    {
    }

    /// <summary>A post item adapter: table pointer at +0, post item slot (PostItemPointer) at +4.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct PostItemHandle
    {
    }

    /// <summary>A message adapter: table pointer at +0, message slot (MessagePointer) at +4.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct MessageHandle
    {
    }

    /// <summary>The GCHandle word of an Item.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct ItemPointer
    {
    }

    /// <summary>The GCHandle word of a Task.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct TaskPointer
    {
    }

    /// <summary>The GCHandle word of a Persona.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct PersonaPointer
    {
    }

    /// <summary>The GCHandle word of a PostItem.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct PostItemPointer
    {
    }

    /// <summary>The GCHandle word of an EmailMessage.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct MessagePointer
    {
    }

    /// <summary>A contact group adapter: table pointer at +0, GCHandle word at +4.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct ContactGroupMessageAdapter
    {
    }

    /// <summary>A contact adapter: table pointer at +0, GCHandle word at +4.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct ContactMessageAdapter
    {
    }

    /// <summary>An appointment adapter: table pointer at +0, GCHandle word at +4.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct AppointmentMessageAdapter
    {
    }

    /// <summary>A task adapter: table pointer at +0, GCHandle word at +4.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct TaskMessageAdapter
    {
    }

    /// <summary>An e-mail adapter: table pointer at +0, GCHandle word at +4.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct EmailMessageAdapter
    {
    }

    /// <summary>
    /// A vector of 8-byte NativeHandle nodes: first +0, last +4, end of capacity +8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct NodeList
    {
    }

    /// <summary>The node list's empty allocator.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct NodeAllocator
    {
    }

    /// <summary>
    /// A vector of 8-byte MsgCachedProp elements: first +0, last +4, end of capacity +8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct CachedPropVector
    {
    }

    /// <summary>A vector iterator: one element pointer.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct VectorIterator
    {
    }

    /// <summary>The GCHandle word of the FileAs mapping dictionary.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct FileAsMappingHandle
    {
    }

    /// <summary>
    /// A reference attachment: the attachment's GCHandle word (ReferenceAttachmentPointer) at +16
    /// and, at +28, the GCHandle word that its release frees.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    internal struct ReferenceAttachment
    {
    }

    /// <summary>The GCHandle word of a reference attachment.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct ReferenceAttachmentPointer
    {
    }
}
