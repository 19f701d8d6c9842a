/*
 * Bridges the native clipboard service to managed code. StartMonitor hands four delegates to the
 * native library, which calls them with marshalled structs. Each handler converts the structs into
 * ClipboardMessage objects and re-raises them as managed events. A full list, from either a
 * refresh or a UI sync, is raised as OnRecvRefreshClipboardEvent. An incremental update becomes
 * one add or remove event per item. A show request is forwarded with no data. ClipboardVM
 * subscribes to these events in its constructor. When no handler is attached, the incoming data is
 * built and then dropped.
 */
using RecentClipboard.Common;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UIControl.Common;
using LogTools = RecentClipboard.Common.LogTools;
using static RecentClipboard.ConstDefine;

namespace RecentClipboard.Model
{
    class IPCHelper
    {
        /// <summary>
        /// Created lazily by GetInstance and shared by every caller.
        /// </summary>
        private static IPCHelper instance = null;

        /// <summary>
        /// Carries the complete current list, and subscribers treat it as a replacement for what
        /// they hold.
        /// </summary>
        public delegate void OnRecvRefreshClipboardEventHandler(List<ClipboardMessage> clipboard_items);
        public event OnRecvRefreshClipboardEventHandler OnRecvRefreshClipboardEvent;

        public delegate void OnRecvAddClipboardEventHandler(ClipboardMessage message);
        public event OnRecvAddClipboardEventHandler OnRecvAddClipboardEvent;

        public delegate void OnRecvRemoveClipboardEventHandler(string key);
        public event OnRecvRemoveClipboardEventHandler OnRecvRemoveClipboardEvent;

        public delegate void OnRecvShowClipboardEvenrHandler();
        public event OnRecvShowClipboardEvenrHandler OnRecvShowClipboardEvent;

        /// <summary>
        /// These delegate types are marshalled to native function pointers with the platform's
        /// standard calling convention.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void RefreshClipboardCallback(ListClipboardMessage_IPC message);

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void UpdateClipboardCallback(ListClipboardUpdate_IPC message);

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void WndShowCallback();

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void UISyncClipboardCallback(UISyncClipboard_IPC message);


        /// <summary>
        /// The delegates are kept in instance fields, so they stay reachable by the garbage
        /// collector for as long as the native side may call the function pointers made from them.
        /// </summary>
        private RefreshClipboardCallback refresh_clipboard_callback;
        private UpdateClipboardCallback update_clipboard_callback;
        private UISyncClipboardCallback ui_sync_clipboard_callback;
        private WndShowCallback ui_show_clipboard_callback;

        [DllImport("MessageCenterUITrans.dll")]
        public static extern bool RegisterRefreshClipboardCallback(RefreshClipboardCallback ptr);

        [DllImport("MessageCenterUITrans.dll")]
        public static extern bool RegisterUpdateClipboardCallback(UpdateClipboardCallback ptr);

        [DllImport("MessageCenterUITrans.dll")]
        public static extern bool RegisterWndRecentClipboard(WndShowCallback ptr);

        [DllImport("MessageCenterUITrans.dll")]
        public static extern bool RegisterUISyncClipboardCallback(UISyncClipboardCallback ptr);

        /// <summary>
        /// Returns the single instance, creating it on the first call.
        /// </summary>
        public static IPCHelper GetInstance()
        {
            if (instance == null)
            {
                instance = new IPCHelper();
            }
            return instance;
        }
        private IPCHelper()
        {

        }

        /// <summary>
        /// Wraps each handler in a delegate, stores it in its field, and registers it with the
        /// native library. Calling this again replaces the fields with new delegates and registers
        /// those instead.
        /// </summary>
        public void StartMonitor()
        {
            LogTools.LOGGER_DEBUG("RecentClipboard StartMonitor Start.");

            refresh_clipboard_callback = new RefreshClipboardCallback(OnRecvRefreshClipboard);
            update_clipboard_callback = new UpdateClipboardCallback(OnRecvUpdateClipboard);
            ui_sync_clipboard_callback = new UISyncClipboardCallback(OnRecvUISyncClipboard);
            ui_show_clipboard_callback = new WndShowCallback(OnrecvShowClipboard);

            RegisterRefreshClipboardCallback(this.refresh_clipboard_callback);
            RegisterUpdateClipboardCallback(this.update_clipboard_callback);
            RegisterUISyncClipboardCallback(this.ui_sync_clipboard_callback);
            RegisterWndRecentClipboard(this.ui_show_clipboard_callback);
            LogTools.LOGGER_DEBUG("End To Register clipboard!");
        }

        private void OnrecvShowClipboard()
        {
            if (this.OnRecvShowClipboardEvent != null)
            {
                this.OnRecvShowClipboardEvent();
            }
        }
        /// <summary>
        /// Builds the same full list as OnRecvRefreshClipboard from a differently shaped struct,
        /// and raises the same refresh event, so subscribers cannot tell a sync from a refresh.
        /// </summary>
        private void OnRecvUISyncClipboard(UISyncClipboard_IPC message)
        {
            List<ClipboardMessage> clipboard_items = new List<ClipboardMessage>();
            if (clipboard_items == null)
            {
                return;
            }

            for (Int32 index = 0; index < message.ClipboardItemsLength; index++)
            {
                var message_item = new ClipboardMessage();
                if (message_item != null)
                {
                    // PtrToStructure copies each native item into a managed struct.
                    // CopyFromClipboardMessage_IPC then maps its fields onto the model by name.
                    ConstDefine.ClipboardMessage_IPC message_item_ipc = (ConstDefine.ClipboardMessage_IPC)System.Runtime.InteropServices.Marshal.PtrToStructure(message.ClipboardItems[index], typeof(ConstDefine.ClipboardMessage_IPC));
                    message_item.CopyFromClipboardMessage_IPC(message_item_ipc);
                    clipboard_items.Add(message_item);
                }
            }
            if (this.OnRecvRefreshClipboardEvent != null)
            {
                this.OnRecvRefreshClipboardEvent(clipboard_items);
            }
        }

        /// <summary>
        /// Converts the first ItemsLength pointers in Items into ClipboardMessage objects in array
        /// order, then raises one refresh event with the whole list.
        /// </summary>
        private void OnRecvRefreshClipboard(ConstDefine.ListClipboardMessage_IPC message)
        {
            LogTools.LOGGER_DEBUG("Start on refresh clipboard!");
            List<ClipboardMessage> clipboard_items = new List<ClipboardMessage>();
            if (clipboard_items == null)
            {
                return;
            }

            for (Int32 index = 0; index < message.ItemsLength; index++)
            {
                var message_item = new ClipboardMessage();
                if (message_item != null)
                {
                    ConstDefine.ClipboardMessage_IPC message_item_ipc = (ConstDefine.ClipboardMessage_IPC)System.Runtime.InteropServices.Marshal.PtrToStructure(message.Items[index], typeof(ConstDefine.ClipboardMessage_IPC));
                    message_item.CopyFromClipboardMessage_IPC(message_item_ipc);
                    clipboard_items.Add(message_item);
                }
            }
            LogTools.LOGGER_DEBUG("End on refresh clipboard!");
            if (this.OnRecvRefreshClipboardEvent != null)
            {
                this.OnRecvRefreshClipboardEvent(clipboard_items);
            }
        }

        /// <summary>
        /// Each update item is handled on its own and raises one add or one remove event, in array
        /// order.
        /// </summary>
        private void OnRecvUpdateClipboard(ConstDefine.ListClipboardUpdate_IPC message)
        {
            LogTools.LOGGER_DEBUG("Start on Update clipboard!" + message.ItemsLength);
            for (Int32 index = 0; index < message.ItemsLength; index++)
            {
                ConstDefine.ClipboardUpdate_IPC clipboard_item = (ConstDefine.ClipboardUpdate_IPC)System.Runtime.InteropServices.Marshal.PtrToStructure(message.Items[index], typeof(ConstDefine.ClipboardUpdate_IPC));
                // Add items get a new model filled with type, date and body. Remove items send
                // only the Date string.
                if (clipboard_item.IsAdd)
                {
                    var message_item = new ClipboardMessage();
                    if (message_item != null)
                    {
                        message_item.CopyFromClipboardUpdate_IPC(clipboard_item);

                        if (this.OnRecvAddClipboardEvent != null)
                        {
                            this.OnRecvAddClipboardEvent(message_item);
                        }
                    }
                }
                else
                {
                    if (this.OnRecvRemoveClipboardEvent != null)
                    {
                        // Date is the key that identifies the entry to delete, matching the key
                        // ClipboardVM stores entries under.
                        this.OnRecvRemoveClipboardEvent(clipboard_item.Date);
                    }
                }
            }
        }
    }
}
