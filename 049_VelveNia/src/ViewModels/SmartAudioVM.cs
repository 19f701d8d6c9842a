/*
 * Drives one button that acts as the smart-audio tool when the tool reports it enabled, and
 * otherwise opens Notepad. Init creates the proxy, subscribes to state events and requests the
 * current state asynchronously. Each state event stores the enable flag, then assigns empty
 * strings to ButtonName and PicPath. Their setters only raise PropertyChanged, so bindings re-read
 * getters that pick text and image from the flag. OnToolClick branches on the same flag.
 */
using System;
using System.Windows;
using System.Windows.Data;
using HwMdcClientW;
using VelveNia.Common;
using VelveNia.Utils;

namespace VelveNia.ViewModels
{
    class SmartAudioVM : LocalToolVMBase, System.ComponentModel.INotifyPropertyChanged
    {
        private const string toolId = "SMARTAUDIO_TOOL_ID";
        private const string paraId = "OPEN_SMARTAUDIO";
        private bool isSupportSmartAudio;

        public override string ToolId
        {
            get
            {
                return toolId;
            }
        }

        public override string ClickParams
        {
            get { return paraId; }
        }

        /// <summary>
        /// The getter derives the image from IsSupportSmartAudio; the setter ignores its value and
        /// only raises the change notification.
        /// </summary>
        public string PicPath
        {
            get
            {
                if (IsSupportSmartAudio)
                {
                    return "/res/drawable/hwmdc/ic_sidemenu@2x.png";
                }
                else
                {
                    return "/res/drawable/hwmdc/ic_notebook_Click.png";
                }

            }
            set
            {
                this.OnPropertyChanged("PicPath");
            }
        }
        public bool IsSupportSmartAudio
        {
            get
            {
                return isSupportSmartAudio;
            }
            // No notification is raised here; the UI sees the change only when OnToolStateEvent
            // assigns ButtonName and PicPath.
            set
            {
                Logger.Debug("set issupport smartaudio");
                isSupportSmartAudio = value;
            }
        }
        public new event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            //Notify the UI
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        public string ButtonName
        {
            get
            {
                // Label text comes from the "Lan" XmlDataProvider resource, picking the string
                // entry whose name attribute the flag selects.
                XmlDataProvider xdp = Application.Current.TryFindResource("Lan") as XmlDataProvider;
                if (IsSupportSmartAudio)
                {
                    return xdp.Document.SelectSingleNode("resources/string[@name='IDS_MCU_HW_SMARTAUDIO']").InnerText;
                }
                else
                {
                    return xdp.Document.SelectSingleNode("resources/string[@name='IDS_MCU_OPEN_NOTEBOOK']").InnerText;
                }
            }
            set
            {
                this.OnPropertyChanged("ButtonName");
            }
        }
        public override void OnToolClick()
        {
            // A click before a successful Init does nothing, neither the tool call nor the Notepad
            // fallback.
            if (tool == null)
            {
                Logger.Error("Tool is null.");
                return;
            }
            if (IsSupportSmartAudio)
            {
                this.tool.OnToolClick(ToolId, ClickParams);
                DataReporter.StartFunc("GALVORIO FreeVoice");
            }
            else
            {
                System.Diagnostics.Process.Start("notepad");
                DataReporter.StartFunc("notepad");
            }
        }

        public override void OnToolStateEvent(ToolStateW state)
        {
            Logger.Debug("Smartaudio state change");
            // Support is decided by the tool's enable state, not its selection state.
            IsSupportSmartAudio = state.GetIsEnable();
            // The flag must be set first, so the getters re-read after these notifications reflect
            // the new state.
            ButtonName = "";
            PicPath = "";
        }

        public override Boolean Init()
        {
            if (client == null)
            {
                Logger.Error("Tool is null.");
                return false;
            }

            this.tool = client.CreateToolProxy(ToolId);
            this.tool.onToolStateEvent += this.OnToolStateEvent;
            // The reply arrives later through OnToolStateEvent, which sets the initial label and
            // image.
            this.tool.GetToolStateAsync(ToolId);
            return true;
        }

    }


}
