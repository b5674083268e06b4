using System.Runtime.InteropServices;

// The standard-library instances that the adapter's code works on, in their 32-bit layouts as its
// offsets and strides show. Words that hold a pointer or a GCHandle are 32 bits.
namespace std
{
    /// <summary>
    /// A wide string: up to 7 inline characters and the terminator or, from capacity 8 on, a pointer to them at +0; the
    /// length at +16 and the capacity at +20, both in characters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct WideString
    {
    }

    /// <summary>A wide-string iterator: one character pointer.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct WideStringIterator
    {
    }

    /// <summary>An owning slot that holds one adapter pointer.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct AdapterOwner
    {
    }

    /// <summary>An object whose GCHandle slot (ContactGroupGCHandle) sits at +4.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct ContactGroupHandleHolder
    {
    }

    /// <summary>A GCHandle slot (contact group).</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct ContactGroupGCHandle
    {
    }

    /// <summary>A GCHandle slot.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct CachedValueGCHandle
    {
    }

    /// <summary>An object whose GCHandle slot (ContactGCHandle) sits at +4.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct ContactHandleHolder
    {
    }

    /// <summary>A GCHandle slot (contact).</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct ContactGCHandle
    {
    }

    /// <summary>A GCHandle slot.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct AdapterGCHandle
    {
    }

    /// <summary>A GCHandle slot (appointment).</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct AppointmentGCHandle
    {
    }

    /// <summary>A GCHandle slot (e-mail message).</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct EmailMessageGCHandle
    {
    }

    /// <summary>A GCHandle slot (message).</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct MessageGCHandle
    {
    }

    /// <summary>A GCHandle slot (persona).</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct PersonaGCHandle
    {
    }

    /// <summary>A GCHandle slot (task).</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct TaskGCHandle
    {
    }

    /// <summary>Owning slot of a MessageHandle.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct MessageHandleOwner
    {
    }

    /// <summary>Owning slot of a PostItemHandle.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct PostItemHandleOwner
    {
    }

    /// <summary>Owning slot of a PersonaHandle.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct PersonaHandleOwner
    {
    }

    /// <summary>Owning slot of a ContactGroupMessageAdapter.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct ContactGroupAdapterOwner
    {
    }

    /// <summary>Owning slot of a ContactMessageAdapter.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct ContactAdapterOwner
    {
    }

    /// <summary>Owning slot of an AppointmentMessageAdapter.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct AppointmentAdapterOwner
    {
    }

    /// <summary>Owning slot of a TaskMessageAdapter.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct TaskAdapterOwner
    {
    }

    /// <summary>Owning slot of an EmailMessageAdapter.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct EmailAdapterOwner
    {
    }

    /// <summary>The empty deleter of a MessageHandle slot.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct MessageHandleDeleter
    {
    }

    /// <summary>The empty deleter of a PostItemHandle slot.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct PostItemHandleDeleter
    {
    }

    /// <summary>The empty deleter of a PersonaHandle slot.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct PersonaHandleDeleter
    {
    }

    /// <summary>The empty deleter of a ContactGroupMessageAdapter slot.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct ContactGroupAdapterDeleter
    {
    }

    /// <summary>The empty deleter of a ContactMessageAdapter slot.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct ContactAdapterDeleter
    {
    }

    /// <summary>The empty deleter of an AppointmentMessageAdapter slot.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct AppointmentAdapterDeleter
    {
    }

    /// <summary>The empty deleter of a TaskMessageAdapter slot.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct TaskAdapterDeleter
    {
    }

    /// <summary>The empty deleter of an EmailMessageAdapter slot.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct EmailAdapterDeleter
    {
    }

    /// <summary>The slot that holds the GCHandle of the FileAs mapping dictionary.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct FileAsMappingSlot
    {
    }

    /// <summary>
    /// The value of an id-keyed tree node (from node + 16): the 64-bit key, then the Scope-keyed
    /// tree (ScopeMap) at +8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    internal struct IdTreeValue
    {
    }

    /// <summary>The tree keyed by a 64-bit id: head pointer at +0, size at +4.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct IdTree
    {
    }

    /// <summary>The tree keyed by Scope as a value: head pointer at +0, size at +4.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct ScopeMap
    {
    }

    /// <summary>The tree keyed by Scope: head pointer at +0, size at +4.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct ScopeTree
    {
    }

    /// <summary>The Scope-keyed tree as EraseScopeTree takes it.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct ScopeTreeNodes
    {
    }

    /// <summary>
    /// A 32-byte node of the id-keyed tree: left +0, parent +4, right +8, colour +12, nil flag +13,
    /// value (IdTreeValue) from +16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    internal struct IdTreeNode
    {
    }

    /// <summary>The id-keyed tree as an iterator's container.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct IdTreeContainer
    {
    }

    /// <summary>The id-keyed tree as a holder of its head node pointer.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct IdTreeHead
    {
    }

    /// <summary>The Scope-keyed tree as a holder of its head node pointer.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct ScopeTreeHead
    {
    }

    /// <summary>The Scope-keyed tree as an iterator's container.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct ScopeTreeContainer
    {
    }

    /// <summary>
    /// A 44-byte node of the Scope-keyed tree: left +0, parent +4, right +8, colour +12, nil flag
    /// +13, the Scope (int) at +16 and a 24-byte wide string (WideString) at +20.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 44)]
    internal struct ScopeTreeNode
    {
    }

    /// <summary>An iterator of the id-keyed tree: one node pointer.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct IdTreeIterator
    {
    }

    /// <summary>The empty allocator of the id-keyed tree's nodes.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct IdTreeNodeAllocator
    {
    }

    /// <summary>The empty allocator of the Scope-keyed tree's nodes.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct ScopeTreeNodeAllocator
    {
    }

    /// <summary>An iterator of the Scope-keyed tree: one node pointer.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct ScopeTreeIterator
    {
    }
}
