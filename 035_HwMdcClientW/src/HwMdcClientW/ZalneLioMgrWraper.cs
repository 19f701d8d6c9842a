using System;
using System.Collections.Generic;

namespace HwMdcClientW
{
    /// <summary>
    /// Tool agent class, used to provide the connection, disconnection, login and logout, and sending methods
    /// </summary>
    public partial class ZalneLioMgrWraper : IDisposable
    {			
        private unsafe void *nativeToolMgrProxyPtr;
        private unsafe void *nativeToolListener;
        private string toolfFeatureId;
        private OnToolStateChangedEvent onToolStateChangedEvent;

        /// <summary>
        /// Register for tool status monitoring
        /// </summary>
        public event OnToolStateChangedEvent onToolStateEvent
        {
            add
            {
                // Adding the same handler twice makes it run twice per raise.
                onToolStateChangedEvent = (OnToolStateChangedEvent)Delegate.Combine(onToolStateChangedEvent, value);
            }
            remove
            {
                // Removing a handler that was never added leaves the list unchanged; removing the
                // last one sets it back to null.
                onToolStateChangedEvent = (OnToolStateChangedEvent)Delegate.Remove(onToolStateChangedEvent, value);
            }
        }

        public void raise_onToolStateEvent(ToolStateW state)
        {
            // With no subscribers nothing happens; otherwise handlers run synchronously in
            // subscription order, and one that throws stops the rest.
            if (onToolStateChangedEvent != null)
            {
                onToolStateChangedEvent(state);
            }
        }

        /// <summary>
        /// The native pointers are stored as given and are not checked for null.
        /// </summary>
        internal unsafe ZalneLioMgrWraper(string toolId, MdcCore.IMdcToolMgrProxy* toolProxy, MdcCore.IMdcToolMgrProxy.IMdcToolMgrProxyListener* listener)
        {
            nativeToolMgrProxyPtr = null;
            nativeToolListener = null;
            toolfFeatureId = null;
            onToolStateChangedEvent = null;

            toolfFeatureId = toolId;
            nativeToolMgrProxyPtr = (void*)toolProxy;
            nativeToolListener = (void*)listener;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ble();
            }
        }

        public void Dispose()
        {
            Dispose(true);
			GC.SuppressFinalize(this);
        }
    }
}
