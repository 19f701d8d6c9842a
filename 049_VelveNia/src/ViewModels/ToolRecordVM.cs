/*
 * Drives the screen-record button for SCREEN_RECORD_TOOL. Init reads whether smart recording is
 * supported, creates the proxy, subscribes to state events and requests the current state. A click
 * disables the button, reports the start under a name chosen by that support flag, and sends the
 * start action to the tool. State events set IsRecording from the tool's selected flag, re-read
 * support, raise a ButtonName change so the label is looked up again, and enable the button only
 * while not recording. CheckToolStatus separately polls for two named processes on a background
 * task and sets IsEnabled on the UI thread.
 */
using HwMdcClientW;
using VelveNia.ViewModels;

using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using VelveNia.Utils; 
using System.Runtime.ConstrainedExecution;

namespace VelveNia.ViewModels
{
    class ToolRecordVM : LocalToolVMBase,System.ComponentModel.INotifyPropertyChanged
    {
        private const string toolId = "SCREEN_RECORD_TOOL";
        private bool isSupportSmartRecord = false;

        /// <summary>
        /// With queryInterval, CheckToolStatus makes 30 checks about 100 ms apart, roughly 3
        /// seconds in all.
        /// </summary>
        private static readonly int queryCounts = 30;

        private static readonly int queryInterval = 100;

        public override bool Init()
        {
            if (client == null)
            {
                Logger.Error("Tool is null.", "Init");
                return false; 
            }

            isEnabled = true;
            // Read before the proxy exists, so ButtonName already picks the right label before any
            // state event.
            IsSupportSmartRecord = MDCUtilsW.IsSupportRecord();
            Logger.Warn("IsSupportSmartRecord: " + IsSupportSmartRecord.ToString(), "Init");
            tool = client.CreateToolProxy(toolId);
            tool.onToolStateEvent += this.OnToolStateEvent;
            tool.GetToolStateAsync(toolId);
            return true;
        }

        private bool isRecording;
        private bool isEnabled = true;

        public override void OnToolClick()
        {
            Logger.Debug("On click record screen", "OnToolClick");
            String action = "LOCAL_SCREEN_RECORD_START";
            if (tool != null)
            {
                // The button stays disabled until a state event reports the tool not selected, or
                // CheckToolStatus finds neither process running.
                IsEnabled = false;
                string reportFuncId = "";
                if(IsSupportSmartRecord)
                {
                    Common.DataReporter.StartFunc("Smart record");
                    reportFuncId = "Smart record";
                }
                else
                {
                    Common.DataReporter.StartFunc("Screen record");
                    reportFuncId = "Screen record";
                }
                // The same name is used for StartFunc and ReportRecord, so both reports match.
                Common.DataReporter.ReportRecord(reportFuncId);
                tool.OnToolClick(toolId, action);
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void CheckToolStatus() {
            // Does nothing when smart recording is unsupported.
            if (isSupportSmartRecord)
            {
                // The task is started but not awaited. Each pass sleeps on the worker thread, then
                // queues the process check to the dispatcher, so IsEnabled is always written on
                // the UI thread.
                Task recordTask = new Task(() =>
                {
                    for (int i = 0; i < queryCounts; i++)
                    {
                        System.Threading.Thread.Sleep(queryInterval);
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            System.Diagnostics.Process[] count = System.Diagnostics.Process.GetProcessesByName("WeLook");
                            System.Diagnostics.Process[] hwVCR = System.Diagnostics.Process.GetProcessesByName("HWVCR");
                            // Either process running disables the button, otherwise it is enabled.
                            // This overrides whatever a click or state event set, and the last
                            // queued check decides the final value.
                            if (count.Count() > 0 || hwVCR.Count() > 0)
                            {
                                IsEnabled = false;
                                return;
                            }
                            else
                            {
                                IsEnabled = true;
                                return;
                            }
                        }));
                    }
                    return;
                });
                recordTask.Start();
            }
        }

        public String ButtonName
        {
            get
            {
                // The label comes from the Lan XmlDataProvider resource on every read, and the key
                // depends on IsSupportSmartRecord.
                XmlDataProvider lanProvider = Application.Current.TryFindResource("Lan") as XmlDataProvider;
                if(IsSupportSmartRecord)
                {
                    return lanProvider.Document.SelectSingleNode("resources/string[@name='IDS_MCU_SCREEN_RECORD']").InnerText;
                }
                else
                {
                    return lanProvider.Document.SelectSingleNode("resources/string[@name='IDS_MCU_SCREEN_VCR']").InnerText;
                }
            }
            // The assigned value is ignored; setting any string only raises PropertyChanged so
            // bound views re-read the getter.
            set
            {
                OnPropertyChanged("ButtonName");
            }
        }

            /// <summary>
        /// 当参数改变时需要调用该方法, 通知UI层刷新参数值
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

        }

        public override string ToolId { get { return toolId; } }

        public override void OnToolStateEvent(ToolStateW state)
        {
            Logger.Warn("On click record screen" + state.GetIsSelected().ToString(), "OnToolStateEvent");
            // Selected in the tool's state means recording is in progress.
            IsRecording = state.GetIsSelected();
            IsSupportSmartRecord = MDCUtilsW.IsSupportRecord();
            // Raised after support is re-read, so the refreshed label matches the current support
            // flag.
            ButtonName = "";
            // For example, a selected state gives IsRecording true and IsEnabled false, so the
            // start button cannot be clicked again mid-recording.
            IsEnabled = !IsRecording;
        }

        public bool IsSupportSmartRecord 
        {
            get { return isSupportSmartRecord; }
            // No PropertyChanged is raised here; views see a support change only through the
            // ButtonName notification.
            set
            {
                Logger.Debug("set issupport smartrecord", "IsSupportSmartRecord");
                isSupportSmartRecord = value; 
            }
        }

        public bool IsRecording {
            get { return isRecording; }
            set {
                isRecording = value;
                OnPropertyChanged("IsRecording");
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
    }
}
