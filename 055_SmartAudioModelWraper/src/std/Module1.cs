/*
 * Supports native interop for the wrapper with three kinds of type: fixed-size structs that mirror
 * native objects by byte size, helpers that free native memory obtained while marshalling, and a
 * cleanup registry for module shutdown. marshal_context disposes whatever its clean-up list holds,
 * and MarshalledUniString and UnmanagedBuffer each own one native block. ModuleUninitializer keeps
 * a stack of shutdown handlers that runs when the app domain unloads or the process exits. Several
 * structs route copy and destroy work to Module1 routines by raw address.
 */
using std;
using msclr.interop;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using ModuleCleanup;

namespace std
{
    /// <summary>
    /// Sixteen bytes of native storage; CopyFrom and DestroyPointer pass raw addresses to Module1
    /// and never touch the storage field themselves.
    /// </summary>
    [NativeCppClass]
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    internal struct exception_ptr
    {
        private long storage;
        [SpecialName]
        public static unsafe void CopyFrom(exception_ptr* target, exception_ptr* source)
        {
            Module1.__ExceptionPtrCopy((void*)target, (void*)source);
        }

        [SpecialName]
        public static unsafe void DestroyPointer(exception_ptr* pointer)
        {
            Module1.__ExceptionPtrDestroy((void*)pointer);
        }
    }
}
namespace std
{
    [NativeCppClass]
    internal struct NativeCopyHelper
    {
        [SpecialName]
        public static unsafe void AssignFrom(NativeCopyHelper* target, NativeCopyHelper* source)
        {
        }
    }
}
namespace std
{
    /// <summary>
    /// DestroyStorage passes the address of the 64-byte block, reinterpreted as a NativeRecord
    /// pointer, to Module1.bst.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 64)]
    [UnsafeValueType]
    [NativeCppClass]
    internal struct NativeValueBlock
    {
        private long storage;
        [SpecialName]
        public static unsafe void DestroyStorage(NativeValueBlock* block)
        {
            Module1.bst((NativeRecord*)block);
        }
    }
}
namespace msclr.interop
{
    internal class context_node_base
    {
        /// <summary>
        /// Static, and set to true when the type is initialised; nothing in this class changes it.
        /// </summary>
        public static bool _Needs_Context = true;
    }
}
namespace msclr.interop
{
    internal class marshal_context : IDisposable
    {
        /// <summary>
        /// Items are disposed in list order, first added first, and entries that are not
        /// IDisposable are skipped. Readonly fixes the list instance, not its contents.
        /// </summary>
        internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

        private void CleanUp()
        {
            // The MoveNext check before the do-while makes an empty list a no-op; the loop then
            // visits each node once.
            LinkedList<object>.Enumerator e = _clean_up_list.GetEnumerator();
            if (e.MoveNext())
            {
                IDisposable t;
                do
                {
                    t = e.Current as IDisposable;
                    if (t != null)
                    {
                        t.Dispose();
                    }
                } while (e.MoveNext());
            }
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                CleanUp();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
namespace msclr.interop
{
    /// <summary>
    /// Both Dispose branches hand _ptr to Module1.ckj, one directly and one through ReleaseBuffer,
    /// so Dispose(true) and Dispose(false) release the same way.
    /// </summary>
    internal class UnmanagedBuffer : context_node_base, IDisposable
    {
        private unsafe sbyte* _ptr;

        private unsafe void ReleaseBuffer()
        {
            Module1.ckj((void*)_ptr);
        }
        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose(bool disposing)
        {
            if (disposing)
            {
                Module1.ckj((void*)_ptr);
            }
            else
            {
                ReleaseBuffer();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
namespace msclr.interop
{
    internal class MarshalledUniString : context_node_base, IDisposable
    {
        private IntPtr _ip;
        /// <summary>
        /// StringToHGlobalUni copies the text into unmanaged memory as UTF-16 with a terminating
        /// null, and the object keeps the handle so it can free it. For a null string it returns
        /// IntPtr.Zero, so the caller's slot gets a null pointer and FreeString later skips it. The
        /// caller must not use the written pointer after Dispose.
        /// </summary>
        public unsafe MarshalledUniString(char** _to_object, string _from_object)
        {
            IntPtr p = Marshal.StringToHGlobalUni(_from_object);
            _ip = p;
            *_to_object = (char*)((IntPtr)_ip).ToPointer();
        }

        /// <summary>
        /// An unset handle stays zero and is not freed; the handle is reset to zero afterwards, so a
        /// second call does nothing.
        /// </summary>
        private void FreeString()
        {
            if (_ip != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_ip);
                _ip = IntPtr.Zero;
            }
        }
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                FreeString();
            }
            else
            {
                FreeString();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
namespace ModuleCleanup
{
    /// <summary>
    /// Deriving from Stack makes handlers run newest first, so a handler added after another is
    /// invoked before it. The static constructor creates the single instance.
    /// </summary>
    internal class ModuleUninitializer : Stack
    {
        private static object @lock;
        internal static ModuleUninitializer _ModuleUninitializer;
        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref lockTaken);
                RuntimeHelpers.PrepareDelegate(handler);
                Push(handler);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(@lock);
                }
            }
        }
        [SecurityCritical]
        static ModuleUninitializer()
        {
            // The lock must exist before the singleton is published, because AddHandler and
            // SingletonDomainUnload both enter it.
            @lock = new object();
            _ModuleUninitializer = new ModuleUninitializer();
        }

        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            // One handler serves both events, so the shutdown handlers run on domain unload and on
            // process exit; the events are not unsubscribed in this class.
            EventHandler handler = SingletonDomainUnload;
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }
        [PrePrepareMethod]
        [SecurityCritical]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref lockTaken);
                IEnumerator e = GetEnumerator();
                try
                {
                    while (e.MoveNext())
                    {
                        ((EventHandler)e.Current).Invoke(source, arguments);
                    }
                }
                finally
                {
                    IDisposable disposable = e as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(@lock);
                }
            }
        }
    }
}
namespace ModuleCleanup
{
    [Serializable]
    internal class OpenMPWithMultipleAppdomainsException : Exception
    {
        protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public OpenMPWithMultipleAppdomainsException()
        {
        }
    }
}

/// <summary>
/// StructLayout Size sets the byte count of each of these blocks, not the declared field:
/// OpaqueBlock35 occupies 35 bytes although its only field is an 8-byte long. Every block from 35
/// to 56 bytes follows this pattern with a long field.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 35)]
[NativeCppClass]
[UnsafeValueType]
internal struct OpaqueBlock35
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
[UnsafeValueType]
internal struct OpaqueBlock36
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 37)]
[NativeCppClass]
[UnsafeValueType]
internal struct OpaqueBlock37
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 38)]
[UnsafeValueType]
[NativeCppClass]
internal struct OpaqueBlock38
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 39)]
[NativeCppClass]
[UnsafeValueType]
internal struct OpaqueBlock39
{
    private long storage;
}

[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct OpaqueBlock40
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 41)]
[UnsafeValueType]
[NativeCppClass]
internal struct OpaqueBlock41
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 42)]
[UnsafeValueType]
[NativeCppClass]
internal struct OpaqueBlock42
{
    private long storage;
}

[UnsafeValueType]
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 43)]
internal struct OpaqueBlock43
{
    private long storage;
}

[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 44)]
[NativeCppClass]
internal struct OpaqueBlock44
{
    private long storage;
}

[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 47)]
[NativeCppClass]
internal struct OpaqueBlock47
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 48)]
[NativeCppClass]
[UnsafeValueType]
internal struct OpaqueBlock48
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 49)]
[UnsafeValueType]
[NativeCppClass]
internal struct OpaqueBlock49
{
    private long storage;
}

[UnsafeValueType]
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 50)]
internal struct OpaqueBlock50
{
    private long storage;
}

[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 51)]
internal struct OpaqueBlock51
{
    private long storage;
}

[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 52)]
internal struct OpaqueBlock52
{
    private long storage;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 54)]
[UnsafeValueType]
internal struct OpaqueBlock54
{
    private long storage;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 55)]
[UnsafeValueType]
internal struct OpaqueBlock55
{
    private long storage;
}

[UnsafeValueType]
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 56)]
internal struct OpaqueBlock56
{
    private long storage;
}

/// <summary>
/// The int-based blocks from here on follow the same rule. Types that share a size, such as
/// OpaqueBlock20A and OpaqueBlock20B, are still distinct types and cannot be used in place of each
/// other.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 20)]
internal struct OpaqueBlock20A
{
    private int storage;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 28)]
internal struct OpaqueBlock28A
{
    private int storage;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 44)]
internal struct OpaqueBlock44A
{
    private int storage;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 20)]
internal struct OpaqueBlock20B
{
    private int storage;
}

[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
internal struct OpaqueBlock28B
{
    private int storage;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 36)]
internal struct OpaqueBlock36B
{
    private int storage;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 44)]
internal struct OpaqueBlock44B
{
    private int storage;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 52)]
internal struct OpaqueBlock52B
{
    private int storage;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct OpaqueBlock12
{
    private int storage;
}

/// <summary>
/// 152 bytes, sized by Size like the blocks above.
/// </summary>
[UnsafeValueType]
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 152)]
internal struct AudioRecognizeParams
{
    private long storage;
}

/// <summary>
/// A 64-byte record with a nested 32-byte EHParameters block; each declares only a long field.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 64)]
[NativeCppClass]
internal struct EHExceptionRecord
{
    [NativeCppClass]
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    [CLSCompliant(false)]
    public struct EHParameters
    {
        private long storage;
    }

    private long storage;
}

/// <summary>
/// HDC__, HINSTANCE__ and HWND__ are each 4 bytes with one int field.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct HDC__
{
    private int storage;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct HINSTANCE__
{
    private int storage;
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HWND__
{
    private int storage;
}

/// <summary>
/// IAudioDataCb, IAudioOrderMgr and IAudioRecEngine are 8 bytes each; SmartAudioOrderMgrW.csd
/// passes that same size, 8, when deleting an IAudioOrderMgr.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IAudioDataCb
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IAudioOrderMgr
{
    private long storage;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct IAudioRecEngine
{
    private long storage;
}
