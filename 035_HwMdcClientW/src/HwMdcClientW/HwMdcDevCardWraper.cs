/*
 * Exposes a service client's device-card notifications as four .NET events for card added, card
 * removed, status and switch. The constructor registers the object as the client's listener, and
 * each raise_ method passes one kind of notification to the handlers attached to its event. Each
 * event keeps its handlers in its own private delegate field through explicit add and remove
 * accessors. Disposal follows the standard pattern: Dispose() routes to the virtual overload and
 * then suppresses finalization.
 */
using System;
using System.Runtime.InteropServices;

namespace HwMdcClientW
{
    public partial class HwMdcDevCardWraper : IDisposable
    {
        
        #region Constructors

 
        /// <summary>
        /// Stores the service client exactly as given, without checking it for null, and registers
        /// as its card listener.
        /// </summary>
        internal HwMdcDevCardWraper(MdcCore.IMdcClient client)
        {
            this.mdcClient = null;

            this.onDeviceCardAddEvent = null;
            this.onDeviceCardRemoveEvent = null;
            this.onDeviceCardStatusEvent = null;
            this.onDeviceCardSwitchEvent = null;

            this.mdcClient = client;

            // Registration comes after all four delegate fields are cleared, so a notification
            // that arrives before any handler subscribes finds a null field, and the matching
            // raise_ method does nothing.
            this.mdcClient.AddListener(this, null);
        }
        #endregion

        //代册事件回调列表
        #region  delegate EVents
        
        public event DeviceCardAddEvent OnDevCardAddEvent
        {
            add
            {
                this.onDeviceCardAddEvent += value;
            }
            remove
            {
                this.onDeviceCardAddEvent -= value;
            }
        }
        public void raise_OnDevCardAddEvent(MdcAccessoriesCardDataInfoW newCardInfo)
        {
            // With no handler attached the field is null, and the notification is dropped instead
            // of raising an exception.
            if (this.onDeviceCardAddEvent != null)
            {
                // Attached handlers run synchronously on the caller's thread, in subscription
                // order, and an exception from one of them stops the rest.
                this.onDeviceCardAddEvent(newCardInfo);
            }
        }

        public event DeviceCardRemoveEvent OnDevCardRemoveEvent
        {
            add
            {
                this.onDeviceCardRemoveEvent += value;
            }
            remove
            {
                this.onDeviceCardRemoveEvent -= value;
            }
        }
        public void raise_OnDevCardRemoveEvent(string cardId)
        {
            if (this.onDeviceCardRemoveEvent != null)
            {
                this.onDeviceCardRemoveEvent(cardId);
            }
        }

        public event DeviceCardStatusEvent OnDevCardStatusNotify
        {
            add
            {
                this.onDeviceCardStatusEvent += value;
            }
            remove
            {
                this.onDeviceCardStatusEvent -= value;
            }
        }
        public void raise_OnDevCardStatusNotify(MdcCardStatusW cardStatus)
        {
            if (this.onDeviceCardStatusEvent != null)
            {
                this.onDeviceCardStatusEvent(cardStatus);
            }
        }

        
        public event DeviceCardSwitchEvent OnDevCardSwitchNotify
        {
            add
            {
                this.onDeviceCardSwitchEvent += value;
            }
            remove
            {
                this.onDeviceCardSwitchEvent -= value;
            }
        }
        public void raise_OnDevCardSwitchNotify(MdcCardSwitchW cardSwitch)
        {
            if (this.onDeviceCardSwitchEvent != null)
            {
                this.onDeviceCardSwitchEvent(cardSwitch);
            }
        }
        #endregion


        #region private members
        MdcCore.IMdcClient mdcClient;//服务客户端


        private DeviceCardAddEvent onDeviceCardAddEvent;
        private DeviceCardRemoveEvent onDeviceCardRemoveEvent;
        private DeviceCardStatusEvent onDeviceCardStatusEvent;
        private DeviceCardSwitchEvent onDeviceCardSwitchEvent;
        #endregion

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            
            // Only the explicit path with true calls crx, and a call with false does nothing here.
            if (disposing)
            {
                
                this.crx();
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            // This runs after cleanup through Dispose(true), telling the runtime not to finalize
            // the object.
            GC.SuppressFinalize(this);
        }

    }
}
