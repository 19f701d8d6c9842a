/*
 * Groups the app's tool view models behind one object and connects them all to a shared client
 * wrapper. The constructor builds the snipping tool with an optional hide callback and subscribes
 * to the device-set singleton's current-device event. Init then hands every tool the same client
 * and initializes it, and Uninit tears down eight of the tools. A current-device change refreshes
 * the DFS, cast and hotspot tools.
 */
using VelveNia.Utils;
using VelveNia.Views;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace VelveNia.ViewModels
{
    class ToolSetVM
    {
        public SnipasteToolVM SnipperTool { get; set; }

        public DfsToolVM DfsTool { get; } = new DfsToolVM();

        public CastToolVM CastTool { get; } = new CastToolVM();

        public HotspotToolVM HotspotTool { get; } = new HotspotToolVM();

        public ToolRecordVM RecordTool { get; } = new ToolRecordVM();

        public SmartAudioVM SmartAudioTool { get; } = new SmartAudioVM();

        public DradaTiaVM ShareTool { get; } = new DradaTiaVM();

        public DfsSearchToolVM SearchTool { get; } = new DfsSearchToolVM();

        public HWAccountToolVM HWAccountVMTool { get; } = new HWAccountToolVM();

        public BluetoothToolVM BlueToothVMTool { get; } = new BluetoothToolVM();

        public WifiToolVM WifiVMTool { get; } = new WifiToolVM();

        /// <summary>
        /// The wrapper given to the constructor; it is kept here until Init hands it to each tool.
        /// </summary>
        private HwMdcClientW.HwMdcClientWraper client;

        public ToolSetVM(HwMdcClientW.HwMdcClientWraper clientWraper, Action hideAction = null)
        {
            // Built here rather than at its declaration because it needs hideAction, which may be
            // null.
            SnipperTool = new SnipasteToolVM(hideAction);
            client = clientWraper;
            // Because the subscription is made in the constructor, refreshes can run before Init
            // has given the tools their client.
            SuperDevSetVM.GetInstance().CurrentDevChanged += UpdateSuperDevTool;
        }

        /// <summary>
        /// A tool that fails to initialize is only logged, so the tools after it are still set up
        /// and the method still returns true.
        /// </summary>
        public bool Init()
        {
            HWAccountVMTool.SetClientWraper(client);
            if (!HWAccountVMTool.Init())
            {
                Logger.Warn("HWAccountVMTool init failed.");
            }
            BlueToothVMTool.SetClientWraper(client);
            if (!BlueToothVMTool.Init())
            {
                Logger.Warn("BlueToothVMTool init failed.");
            }
            WifiVMTool.SetClientWraper(client);
            if (!WifiVMTool.Init())
            {
                Logger.Warn("WifiVMTool init failed.");
            }
            // Cast
            CastTool.Init();
            // For cast, DFS and hotspot, Init runs before the wrapper is set, the reverse of the
            // order used for the other tools.
            CastTool.SetWraper(client);
            // DFS
            DfsTool.Init();
            DfsTool.SetWraper(client);
            // Snipper
            SnipperTool.SetClientWraper(client);
            if (!SnipperTool.Init())
            {
                Logger.Warn("SnipperTool init failed.");
            }
            // MdcRecod tool
            RecordTool.SetClientWraper(client);
            if (!RecordTool.Init())
            {
                Logger.Warn("RecordTool init failed.");
            }
            // Share tool
            ShareTool.SetClientWraper(client);
            if (!ShareTool.Init())
            {
                Logger.Warn("ShareTool init failed.");
            }
            // Search Tool
            SearchTool.SetClientWraper(client);
            if (!SearchTool.Init())
            {
                Logger.Warn("SearchTool init failed.");
            }
            // smart audio
            SmartAudioTool.SetClientWraper(client);
            if (!SmartAudioTool.Init())
            {
                Logger.Warn("SmartAudioTool init failed.");
            }
            // hotspot
            HotspotTool.Init();
            // This has to follow the smart audio setup because it passes
            // SmartAudioTool.IsSupportSmartAudio as it stands at this point.
            HotspotTool.SetWraper(client, SmartAudioTool.IsSupportSmartAudio);

            return true;
        }

        /// <summary>
        /// Calls Uninit on eight tools in turn and logs each failure without stopping. It returns
        /// false whatever they report, and the cast, DFS and hotspot tools are not uninitialized
        /// here.
        /// </summary>
        public bool Uninit()
        {
            if (!HWAccountVMTool.Uninit())
            {
                Logger.Warn("HWAccountVMTool init failed.");
            }
            if (!BlueToothVMTool.Uninit())
            {
                Logger.Warn("BlueToothVMTool init failed.");
            }
            if (!WifiVMTool.Uninit())
            {
                Logger.Warn("WifiVMTool init failed.");
            }
            if (!SnipperTool.Uninit())
            {
                Logger.Warn("SnipperTool init failed.");
            }
            if (!RecordTool.Uninit())
            {
                Logger.Warn("SmartAudioTool uninit failed.");
            }
            if (!ShareTool.Uninit())
            {
                Logger.Warn("SmartAudioTool uninit failed.");
            }
            if (!SearchTool.Uninit())
            {
                Logger.Warn("SmartAudioTool uninit failed.");
            }
            if (!SmartAudioTool.Uninit())
            {
                Logger.Warn("SmartAudioTool uninit failed.");
            }
            return false;
        }

        /// <summary>
        /// Runs on each current-device change and refreshes only the DFS, cast and hotspot tools,
        /// with debug logs around the work.
        /// </summary>
        private void UpdateSuperDevTool()
        {
            Logger.Debug("Connect or feature state changed start refresh");
            DfsTool.RefreshState();
            CastTool.RefreshState();
            HotspotTool.RefreshState();
            Logger.Debug("Connect or feature state changed end refresh");
        }
    }
}
