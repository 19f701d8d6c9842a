/*
 * A screen-recording toolbar button. Its label depends on whether smart recording is supported.
 * The button is disabled while a process named WeLook runs, which is checked by a background poll
 * started in the constructor and again on each main-window show event. Init creates the tool proxy
 * once, subscribes to its state events and asks for the current state. A click disables the button
 * and sends the start command. A later state event sets IsEnabled back to the inverse of the
 * selected flag. IsEnabled is written by all of these paths, so the last write wins.
 */
using HwMdcClientW;
using VelveNia.Core;
using BelvaRel;
using BelvaRel.Util;
using ZalneLio.Common;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;

namespace ZalneLio.ViewModels
{
    public class RecordViewModel : ToolViewModelBase, INotifyPropertyChanged
    {
        private static string dllName = "ZalneLio";
        private const string toolId = "SCREEN_RECORD_TOOL";
        /// <summary>
        /// Thirty polls 100 ms apart keep checking for about 3 seconds after each start.
        /// </summary>
        private const int queryCounts = 30;
        private const int queryInterval = 100;
        private bool isEnabled;
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        private bool isSupportSmartRecord = false;
        public bool IsSupportSmartRecord
        {
            get
            {
                return isSupportSmartRecord;
            }
            set
            {
                // No notification is raised here. Because ToolName's getter depends on this flag,
                // OnToolStateEvent raises ToolName's notification after updating it.
                Logger.Debug("set issupport smartrecord", "IsSupportSmartRecord");
                isSupportSmartRecord = value;
            }
        }

        //是否应用带灰色背景色
        private bool disableTag;

        private string toolName = string.Empty;

        public override string ToolName
        {
            get
            {
                // The label is chosen on every read, so it changes only once a ToolName
                // notification makes bindings read again.
                if (IsSupportSmartRecord)
                {
                    return LanguageHelper.GetNodeName(dllName, "IDS_MCU_SCREEN_RECORD");
                }
                else
                {
                    return LanguageHelper.GetNodeName(dllName, "IDS_MCU_SCREEN_VCR");
                }
            }
            set
            {
                OnPropertyChanged("ToolName");
            }
        }

        public RecordViewModel()
        {
            Logger.Warn("[Tool] RecordViewModel ctor", ".ctor");
            isEnabled = true;
            IsSupportSmartRecord = MDCUtilsW.IsSupportRecord();
            Logger.Warn("IsSupportSmartRecord: " + IsSupportSmartRecord.ToString(), ".ctor");
            // The poll runs before Init is called and may change IsEnabled while the constructor
            // is still finishing.
            WeLookStateQuery();
            // This assignment only raises a notification; the getter still picks the label from
            // IsSupportSmartRecord.
            ToolName = LanguageHelper.GetNodeName(dllName, "IDS_MCU_SCREEN_VCR");
            NormalImagePath = "/res/drawable/hwmdc/ic_screen-recording@2x.png";
            PressImagePath = "/res/drawable/hwmdc/ic_screen-recording@2x.png";
            HoverImagePath = "/res/drawable/hwmdc/ic_screen-recording@2x.png";
            DisableImagePath = "/res/drawable/hwmdc/ic_screen-recording@2x.png";
            DisableBkPath = "#1A000000";
            ButtonTempleStyle = ToolsItemStyle.Image;
        }


        public override void Init()
        {
            if (tool == null)
            {
                tool = Singleton<ClientMgr>.GetInstance.CreateToolProxy(toolId);
                tool.onToolStateEvent += OnToolStateEvent;
                // Requests the current state so OnToolStateEvent can set the initial DisableTag
                // and IsEnabled.
                tool.GetToolStateAsync(toolId);
            }
            // The subscription sits outside the null check, so each Init call adds another
            // subscription and another poll per show event.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<MainWindowShowEvent>().Subscribe(RecvMainWindowShowEvent);  
        }
        /// <summary>
        /// The bool argument is not used; every show event restarts the full 30-step poll.
        /// </summary>
        private void RecvMainWindowShowEvent(bool isWeLook)
        {
            //检测WeLook是否开启录制
            WeLookStateQuery();
        }

        public override void OnToolClick()
        {
            Logger.Debug("On click record screen", "OnToolClick");
            string param = "LOCAL_SCREEN_RECORD_START";
            if (tool != null)
            {
                // Disabled before the request is sent. Only a later state event or a running poll
                // turns it back on.
                IsEnabled = false;
                string info = "";
                if (IsSupportSmartRecord)
                {
					DataReporter.StartFunc("Smart record");
                    info = "Smart record";
                }
                else
                {
					DataReporter.StartFunc("Screen record");
                    info = "Screen record";
                }
                DataReporter.ReportRecord(info);
                tool.OnToolClick(toolId, param);
            }
        }

        public override void OnToolStateEvent(ToolStateW state)
        {
            Logger.Warn("On click record screen" + state.GetIsSelected().ToString(), "OnToolStateEvent");
            DisableTag = state.GetIsSelected();
            IsSupportSmartRecord = MDCUtilsW.IsSupportRecord();
            // Assigning ToolName refreshes the label after IsSupportSmartRecord may have changed;
            // the empty string itself is discarded.
            ToolName = "";
            // Selected means recording, so the button is enabled only when the tool reports not
            // selected.
            IsEnabled = !DisableTag;
        }
        /// <summary>
        /// 检测WeLook录制状态
        /// </summary>
        private void WeLookStateQuery()
        {
            // The loop sleeps on a pool thread. Each lookup is queued to the UI dispatcher with
            // BeginInvoke, so IsEnabled changes on the UI thread while the loop goes on without
            // waiting.
            Task myTask = new Task(() =>
            {
                for (int i = 0; i < queryCounts; i++)
                {
                    System.Threading.Thread.Sleep(queryInterval);
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Process[] process = Process.GetProcessesByName("WeLook");
                        // Any running instance, however many, disables the button. With none
                        // running, each poll re-enables it, even after a click.
                        if(process.Length > 0)
                        {
                            IsEnabled = false;
                        }
                        else
                        {
                            IsEnabled = true;
                        }
                    }));
                }
            });

            myTask.Start();
        }

        public override bool Uninit()
        {
            // Always reports success; neither the proxy nor the event subscriptions are released.
            return true;
        }
        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region 属性

        public override bool DisableTag
        {
            get { return disableTag; }
            set
            {
                disableTag = value;
                OnPropertyChanged("DisableTag");
            }
        }
        #endregion
    }
}
