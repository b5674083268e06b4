/*
 * Helpers for native interop: an eight-byte handle wrapper whose release goes through Module1, a
 * struct whose move calls Module1.__std_terminate, and a holder that copies a managed string into
 * unmanaged Unicode memory and frees it on Dispose.
 */
using ExchangeWebServices;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;
using System;
using System.ComponentModel.Design;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace std
{
    /// <summary>
    /// The handle is the second 32-bit field; it is read as unsigned and passed on only when
    /// nonzero.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct NativeHandle
    {
        private int m_reserved;
        private int m_handle;

        public static unsafe void FreeHandle(NativeHandle* handle)
        {
            uint num = (uint)handle->m_handle;
            if (num != 0)
            {
                Module1.NativeHandle_Release(num);
            }
        }
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 4)]
    internal struct NativeTerminator
    {
        /// <summary>
        /// Both pointers are ignored; any move ends in the terminate call.
        /// </summary>
        public static unsafe void TerminateOnMove(NativeTerminator* target, NativeTerminator* source)
        {
            Module1.__std_terminate();
        }
    }
}

namespace msclr.interop
{
    internal class UnmanagedStringHolder : context_node_base, IDisposable
    {
        private nint _ip;

        /// <summary>
        /// The caller receives a pointer into memory this holder owns, valid only until Dispose. A
        /// null string yields a zero pointer, which FreeString later skips.
        /// </summary>
        public unsafe UnmanagedStringHolder(ushort** _to_object, string _from_object)
        {
            nint val = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(_from_object);
            _ip = val;
            *_to_object = (ushort*)((System.IntPtr)_ip).ToPointer();
        }

        private void FreeString()
        {
            if (_ip != System.IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(_ip);
                // Cleared so that a second Dispose finds nothing to free.
                _ip = System.IntPtr.Zero;
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // The memory is freed whether or not disposing is true.
            FreeString();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
