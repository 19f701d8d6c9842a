using System;
using System.Collections.Generic;

namespace HwMdcClientW
{
    /// <summary>
    /// Tool agent class, used to provide the connection, disconnection, login and logout, and sending methods
    /// </summary>
    public partial class ZalneLioMgrWraper : IDisposable
    {			
        private MdcCore.IMdcClient mdcClient;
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
        /// The service client is stored as given and is not checked for null.
        /// </summary>
        internal ZalneLioMgrWraper(string toolId, MdcCore.IMdcClient client)
        {
            mdcClient = null;
            toolfFeatureId = null;
            onToolStateChangedEvent = null;

            toolfFeatureId = toolId;
            mdcClient = client;
            mdcClient.AddListener(this, toolId);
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
