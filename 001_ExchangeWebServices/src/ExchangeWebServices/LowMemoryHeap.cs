using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ExchangeWebServices
{
    /// <summary>
    /// The native heap behind the image's allocation routines when they run without the 32-bit
    /// engine process. The code keeps pointers in 32-bit words, so every block lies in one region
    /// mapped below 4 GB (libc mmap with an address hint). Freed blocks are kept by size and
    /// handed out again for the same size.
    /// </summary>
    internal static unsafe class LowMemoryHeap
    {
        private const uint RegionSize = 64u << 20;
        private const int ProtReadWrite = 3;
        private const int MapPrivateAnonymous = 0x22;

        private static readonly object s_lock = new object();
        private static readonly Dictionary<uint, Stack<uint>> s_freeBlocks = new Dictionary<uint, Stack<uint>>();
        private static byte* s_region;
        private static uint s_used;

        [DllImport("libc", EntryPoint = "mmap")]
        private static extern void* MapMemory(void* address, UIntPtr length, int protection, int flags, int fd, IntPtr offset);

        [DllImport("libc", EntryPoint = "munmap")]
        private static extern int UnmapMemory(void* address, UIntPtr length);

        /// <summary>
        /// Returns a zeroed block of at least <paramref name="size"/> bytes, 16-byte aligned, whose
        /// address fits in 32 bits. The size is kept in the 8 bytes before the block.
        /// </summary>
        public static void* Allocate(uint size)
        {
            if (size > RegionSize)
            {
                throw new OutOfMemoryException("The native heap below 4 GB is smaller than the block asked for.");
            }
            uint rounded = (Math.Max(size, 1u) + 15u) & ~15u;
            lock (s_lock)
            {
                if (s_region == null)
                {
                    s_region = MapRegion();
                }
                uint offset;
                Stack<uint> free;
                if (s_freeBlocks.TryGetValue(rounded, out free) && free.Count > 0)
                {
                    offset = free.Pop();
                }
                else
                {
                    if (RegionSize - s_used < rounded + 16u)
                    {
                        throw new OutOfMemoryException("The native heap below 4 GB is used up.");
                    }
                    offset = s_used + 16u;
                    s_used += rounded + 16u;
                    *(uint*)(s_region + offset - 8) = rounded;
                }
                byte* block = s_region + offset;
                for (uint i = 0; i < rounded; i++)
                {
                    block[i] = 0;
                }
                return block;
            }
        }

        /// <summary>
        /// Gives a block from <see cref="Allocate"/> back to the heap; null is ignored.
        /// </summary>
        public static void Free(void* block)
        {
            if (block == null)
            {
                return;
            }
            lock (s_lock)
            {
                uint offset = (uint)((byte*)block - s_region);
                if (offset >= RegionSize)
                {
                    throw new ArgumentException("The block was not allocated from the native heap.");
                }
                uint rounded = *(uint*)((byte*)block - 8);
                Stack<uint> free;
                if (!s_freeBlocks.TryGetValue(rounded, out free))
                {
                    s_freeBlocks[rounded] = free = new Stack<uint>();
                }
                free.Push(offset);
            }
        }

        private static byte* MapRegion()
        {
            // The hint is only a wish: the kernel may place the region elsewhere, so the result
            // is checked to lie wholly below 4 GB.
            for (ulong hint = 0x10000000uL; hint < 0xF0000000uL; hint += 0x10000000uL)
            {
                byte* region = (byte*)MapMemory((void*)hint, (UIntPtr)RegionSize, ProtReadWrite, MapPrivateAnonymous, -1, IntPtr.Zero);
                if (region != (byte*)-1 && (ulong)region + RegionSize <= 0x100000000uL)
                {
                    return region;
                }
                if (region != (byte*)-1)
                {
                    UnmapMemory(region, (UIntPtr)RegionSize);
                }
            }
            throw new OutOfMemoryException("No region below 4 GB could be mapped.");
        }
    }
}
