// Stands in for the native mail engine that loads the Exchange adapter (001_ExchangeWebServices).
// The engine is a 32-bit process: its objects hold pointers and GCHandle values in 32-bit words.
// This file lays those objects out the way the adapter's code reads them, in memory from the
// adapter's LowMemoryHeap (one region below 4 GB), so that the same run works on x86-64 and Arm64.
using System;
using System.Runtime.InteropServices;
using ExchangeWebServices;

namespace EngineStandIn
{
    /// <summary>
    /// The engine's memory layouts: GCHandle words, 24-byte wide strings, three-word vectors and
    /// red-black trees with a sentinel head (left +0, parent +4, right +8, colour +12, nil flag +13,
    /// value from +16).
    /// </summary>
    internal static unsafe class EngineMemory
    {
        /// <summary>Characters a wide string holds inline; from this capacity on it points to a buffer.</summary>
        private const uint InlineCapacity = 8;

        public static byte* Allocate(uint size)
        {
            return (byte*)LowMemoryHeap.Allocate(size);
        }

        public static void Free(void* block)
        {
            LowMemoryHeap.Free(block);
        }

        /// <summary>The 32-bit word that holds a pointer to the block.</summary>
        public static int Word(void* block)
        {
            ulong value = (ulong)block;
            if (value > uint.MaxValue)
            {
                throw new InvalidOperationException("A block above 4 GB cannot be held in a 32-bit word.");
            }
            return (int)value;
        }

        /// <summary>Allocates a GCHandle for the target and writes its value into the word.</summary>
        public static void PutHandle(void* word, object target)
        {
            long value = GCHandle.ToIntPtr(GCHandle.Alloc(target)).ToInt64();
            if (value < 0 || value > uint.MaxValue)
            {
                throw new InvalidOperationException("The GCHandle value does not fit a 32-bit word.");
            }
            *(int*)word = (int)value;
        }

        /// <summary>An engine object of the given size with a GCHandle to the target at the offset.</summary>
        public static byte* NewHandleObject(uint size, uint handleOffset, object target)
        {
            byte* block = Allocate(size);
            PutHandle(block + handleOffset, target);
            return block;
        }

        /// <summary>
        /// Lays out a wide string in its 24 bytes: characters inline from +0 while the capacity at +20
        /// is below 8, else a pointer at +0 to a buffer; the length is at +16.
        /// </summary>
        public static void InitWideString(byte* text, string value)
        {
            uint length = (uint)value.Length;
            ushort* chars = (ushort*)text;
            uint capacity = InlineCapacity - 1;
            if (length >= InlineCapacity)
            {
                capacity = length | (InlineCapacity - 1);
                chars = (ushort*)Allocate((capacity + 1) * 2);
                *(int*)text = Word(chars);
            }
            for (int i = 0; i < value.Length; i++)
            {
                chars[i] = value[i];
            }
            chars[length] = 0;
            *(uint*)(text + 16) = length;
            *(uint*)(text + 20) = capacity;
        }

        public static byte* NewWideString(string value)
        {
            byte* text = Allocate(24);
            InitWideString(text, value);
            return text;
        }

        public static string ReadWideString(byte* text)
        {
            ushort* chars = *(uint*)(text + 20) >= InlineCapacity ? (ushort*)*(uint*)text : (ushort*)text;
            return new string((char*)chars, 0, *(int*)(text + 16));
        }

        /// <summary>A null-terminated UTF-16 copy of the text, as the engine passes ids and names.</summary>
        public static ushort* NewCString(string value)
        {
            ushort* chars = (ushort*)Allocate((uint)(value.Length + 1) * 2);
            for (int i = 0; i < value.Length; i++)
            {
                chars[i] = value[i];
            }
            return chars;
        }

        /// <summary>A vector's three words: first (+0), last (+4) and end of capacity (+8).</summary>
        public static byte* NewVector(uint elementSize, uint capacity)
        {
            byte* vector = Allocate(12);
            byte* first = capacity == 0 ? null : Allocate(elementSize * capacity);
            *(int*)vector = Word(first);
            *(int*)(vector + 4) = Word(first);
            *(int*)(vector + 8) = Word(first + elementSize * capacity);
            return vector;
        }

        public static byte* First(byte* vector)
        {
            return (byte*)*(uint*)vector;
        }

        public static int Count(byte* vector, uint elementSize)
        {
            return (int)((*(uint*)(vector + 4) - *(uint*)vector) / elementSize);
        }

        public static int Capacity(byte* vector, uint elementSize)
        {
            return (int)((*(uint*)(vector + 8) - *(uint*)vector) / elementSize);
        }

        /// <summary>
        /// A shared-ownership control block as the engine hands them out: vtable word (+0, unused
        /// here), use count (+4), weak count (+8) and the owned object (+12).
        /// </summary>
        public static byte* NewControlBlock(int uses, void* owned)
        {
            byte* block = Allocate(16);
            *(int*)(block + 4) = uses;
            *(int*)(block + 8) = 1;
            *(int*)(block + 12) = Word(owned);
            return block;
        }

        /// <summary>
        /// A tree's two words, head (+0) and size (+4), with the head a sentinel node of the given
        /// size whose left, parent and right point to itself.
        /// </summary>
        public static byte* NewTree(uint nodeSize)
        {
            byte* tree = Allocate(8);
            InitTree(tree, nodeSize);
            return tree;
        }

        public static void InitTree(byte* tree, uint nodeSize)
        {
            byte* head = Allocate(nodeSize);
            *(int*)head = Word(head);
            *(int*)(head + 4) = Word(head);
            *(int*)(head + 8) = Word(head);
            head[12] = 1;
            head[13] = 1;
            *(int*)tree = Word(head);
            *(int*)(tree + 4) = 0;
        }

        /// <summary>
        /// Links a new node into the search tree by its key, read by the comparer from the value at
        /// +16, and keeps the head's leftmost (+0) and rightmost (+8) words. The tree is not
        /// rebalanced: lookups need only the order.
        /// </summary>
        public static byte* InsertNode(byte* tree, byte* node, Func<IntPtr, long> key)
        {
            byte* head = (byte*)*(uint*)tree;
            byte* parent = head;
            byte* current = (byte*)*(uint*)(head + 4);
            long nodeKey = key((IntPtr)node);
            bool left = true;
            while (current[13] == 0)
            {
                parent = current;
                left = nodeKey < key((IntPtr)current);
                current = (byte*)*(uint*)(left ? current : current + 8);
            }
            *(int*)node = Word(head);
            *(int*)(node + 4) = Word(parent);
            *(int*)(node + 8) = Word(head);
            node[12] = 0;
            node[13] = 0;
            if (parent == head)
            {
                *(int*)(head + 4) = Word(node);
                *(int*)head = Word(node);
                *(int*)(head + 8) = Word(node);
            }
            else
            {
                *(int*)(left ? parent : parent + 8) = Word(node);
                if (left && (byte*)*(uint*)head == parent)
                {
                    *(int*)head = Word(node);
                }
                if (!left && (byte*)*(uint*)(head + 8) == parent)
                {
                    *(int*)(head + 8) = Word(node);
                }
            }
            *(int*)(tree + 4) += 1;
            return node;
        }

        /// <summary>A 32-byte node of the tree keyed by a 64-bit id at +16; its inner tree (+24) starts empty.</summary>
        public static byte* InsertIdNode(byte* tree, ulong id)
        {
            byte* node = Allocate(32);
            *(ulong*)(node + 16) = id;
            return InsertNode(tree, node, n => *(long*)((byte*)n + 16));
        }

        /// <summary>A 44-byte node of the tree keyed by Scope (an int at +16) with a wide string at +20.</summary>
        public static byte* InsertScopeNode(byte* tree, int scope, string value)
        {
            byte* node = Allocate(44);
            *(int*)(node + 16) = scope;
            InitWideString(node + 20, value);
            return InsertNode(tree, node, n => *(int*)((byte*)n + 16));
        }
    }
}
