/*
 * Owns a native IAudioOrderMgr pointer and frees it on Dispose(true) through csd. csd passes the
 * pointer to Module1.delete with size 8, which matches the 8-byte IAudioOrderMgr struct, and then
 * clears the pointer. A second Dispose, or one on an instance built by the public constructor,
 * finds null and frees nothing.
 */
using System;

namespace SmartAudioModelWraper
{
    public class SmartAudioOrderMgrW : IDisposable
    {
        private unsafe void* nativePtr;
        internal unsafe SmartAudioOrderMgrW(IAudioOrderMgr* nativeModel)
        {
            nativePtr = null;
            nativePtr = nativeModel;
        }

        public unsafe SmartAudioOrderMgrW()
        {
            nativePtr = null;
        }

        private unsafe void csd()
        {
            IAudioOrderMgr* p = (IAudioOrderMgr*)nativePtr;
            if (p != null)
            {
                Module1.delete((void*)p, 8uL);
            }
            nativePtr = null;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                csd();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
