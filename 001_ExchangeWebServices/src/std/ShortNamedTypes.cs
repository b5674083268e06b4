using System.Runtime.InteropServices;

// The standard-library instances that the adapter's code names by short names, in their 32-bit
// layouts as its offsets and strides show. Words that hold a pointer or a GCHandle are 32 bits.
namespace std
{
    /// <summary>
    /// A wide string: up to 7 inline characters and the terminator or, from capacity 8 on, a pointer to them at +0; the
    /// length at +16 and the capacity at +20, both in characters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct br
    {
    }

    /// <summary>A wide-string iterator: one character pointer.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct o
    {
    }

    /// <summary>An owning slot that holds one adapter pointer.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct kp
    {
    }

    /// <summary>An object whose GCHandle slot (de) sits at +4.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct dd
    {
    }

    /// <summary>A GCHandle slot (contact group).</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct de
    {
    }

    /// <summary>A GCHandle slot.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct df
    {
    }

    /// <summary>An object whose GCHandle slot (dj) sits at +4.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct di
    {
    }

    /// <summary>A GCHandle slot (contact).</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct dj
    {
    }

    /// <summary>A GCHandle slot.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct dk
    {
    }

    /// <summary>A GCHandle slot (appointment).</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct ah
    {
    }

    /// <summary>A GCHandle slot (e-mail message).</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct ds
    {
    }

    /// <summary>A GCHandle slot (message).</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct ir
    {
    }

    /// <summary>A GCHandle slot (persona).</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct mj
    {
    }

    /// <summary>A GCHandle slot (task).</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct mk
    {
    }

    /// <summary>Owning slot of a MessageHandle.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct mq
    {
    }

    /// <summary>Owning slot of a PostItemHandle.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct mr
    {
    }

    /// <summary>Owning slot of a PersonaHandle.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct ms
    {
    }

    /// <summary>Owning slot of a ContactGroupMessageAdapter.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct mt
    {
    }

    /// <summary>Owning slot of a ContactMessageAdapter.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct mu
    {
    }

    /// <summary>Owning slot of an AppointmentMessageAdapter.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct mv
    {
    }

    /// <summary>Owning slot of a TaskMessageAdapter.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct mw
    {
    }

    /// <summary>Owning slot of an EmailMessageAdapter.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct mx
    {
    }

    /// <summary>The empty deleter of a MessageHandle slot.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct my
    {
    }

    /// <summary>The empty deleter of a PostItemHandle slot.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct mz
    {
    }

    /// <summary>The empty deleter of a PersonaHandle slot.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct na
    {
    }

    /// <summary>The empty deleter of a ContactGroupMessageAdapter slot.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct nb
    {
    }

    /// <summary>The empty deleter of a ContactMessageAdapter slot.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct nc
    {
    }

    /// <summary>The empty deleter of an AppointmentMessageAdapter slot.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct nd
    {
    }

    /// <summary>The empty deleter of a TaskMessageAdapter slot.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct ne
    {
    }

    /// <summary>The empty deleter of an EmailMessageAdapter slot.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct nf
    {
    }

    /// <summary>The slot that holds the GCHandle of the FileAs mapping dictionary.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct ng
    {
    }

    /// <summary>
    /// The value of an id-keyed tree node (from node + 16): the 64-bit key, then the Scope-keyed
    /// tree (nu) at +8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    internal struct ns
    {
    }

    /// <summary>The tree keyed by a 64-bit id: head pointer at +0, size at +4.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct nt
    {
    }

    /// <summary>The tree keyed by Scope as a value: head pointer at +0, size at +4.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct nu
    {
    }

    /// <summary>The tree keyed by Scope: head pointer at +0, size at +4.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct nv
    {
    }

    /// <summary>The Scope-keyed tree as the native erase routine takes it.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct ny
    {
    }

    /// <summary>
    /// A 32-byte node of the id-keyed tree: left +0, parent +4, right +8, colour +12, nil flag +13,
    /// value (ns) from +16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    internal struct nz
    {
    }

    /// <summary>The id-keyed tree as an iterator's container.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct oa
    {
    }

    /// <summary>The id-keyed tree as a holder of its head node pointer.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct ob
    {
    }

    /// <summary>The Scope-keyed tree as a holder of its head node pointer.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct oe
    {
    }

    /// <summary>The Scope-keyed tree as an iterator's container.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct oh
    {
    }

    /// <summary>
    /// A 44-byte node of the Scope-keyed tree: left +0, parent +4, right +8, colour +12, nil flag
    /// +13, the Scope (int) at +16 and a 24-byte wide string (br) at +20.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 44)]
    internal struct oi
    {
    }

    /// <summary>An iterator of the id-keyed tree: one node pointer.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct oj
    {
    }

    /// <summary>The empty allocator of the id-keyed tree's nodes.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct ok
    {
    }

    /// <summary>The empty allocator of the Scope-keyed tree's nodes.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct ol
    {
    }

    /// <summary>An iterator of the Scope-keyed tree: one node pointer.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct om
    {
    }
}
