/*
 * A toolbar button that opens the smart audio tool by sending a fixed click parameter to a tool
 * proxy. The proxy is created in the constructor, and Init creates it again only if that left it
 * null. There is no state-event subscription, so the button's appearance never changes. Usage is
 * reported only after a click has actually been sent.
 */
using HwMdcClientW;
using VelveNia.Core;
using BelvaRel;
using BelvaRel.Util;
using ZalneLio.Common;
using System.ComponentModel;

namespace ZalneLio.ViewModels
{
    /// <summary>
    /// Smart Audio 工具条Model。
    /// </summary>
    public class SmartAudioViewModel : ToolViewModelBase, INotifyPropertyChanged
    {
        private static string dllName = "ZalneLio";
        /// <summary>
        /// Smart Audio的smart tool id。
        /// </summary>
        private const string toolId = "SMARTAUDIO_TOOL_ID";
        /// <summary>
        /// 点击时参数。
        /// </summary>
        private const string paraId = "OPEN_SMARTAUDIO";
        /// <summary>
        /// fire 属性改变事件
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual internal void OnPropertyChanged(string propertyName)
        {
            // Raising with no subscribers would throw, so it is skipped when the handler is null.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region  INotifyPropertyChanged 成员
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Smart tool id。
        /// </summary>
        public override string ToolId
        {
            // Returns the constant used for both creating the proxy and sending clicks, keeping
            // the two identical.
            get
            {
                return toolId;
            }
        }

        /// <summary>
        /// Smart Audio 图标点击时工具传参。
        /// </summary>
        public override string ClickParams
        {
            // Always returns the open parameter; this button has no close command.
            get
            {
                return paraId;
            }
        }

        /// <summary>
        /// 工具名称。
        /// </summary>
        public override string ToolName
        {
            get
            {
                return LanguageHelper.GetNodeName(dllName, "IDS_MCU_HW_SMARTAUDIO");
            }
            // The assigned value is ignored; only a change notification is raised so bindings
            // re-read the localized name.
            set
            {
                OnPropertyChanged("ToolName");
            }
        }

        public SmartAudioViewModel()
        {
            Logger.Warn("[Tool] SmartAudioViewModel ctor", ".ctor");
            Logger.Debug("Init SmartAudio ToolId: " + toolId, ".ctor");
            // Because the proxy is created here, Init normally finds it set and does nothing.
            tool = Singleton<ClientMgr>.GetInstance.CreateToolProxy(toolId);
            NormalImagePath = "/res/drawable/hwmdc/ic_sidemenu@2x.png";
            PressImagePath = "/res/drawable/hwmdc/ic_sidemenu@2x.png";
            HoverImagePath = "/res/drawable/hwmdc/ic_sidemenu@2x.png";
            DisableImagePath = "/res/drawable/hwmdc/ic_sidemenu@2x.png";
            ButtonTempleStyle = ToolsItemStyle.Image;
        }

        public override void Init()
        {
            if (tool == null)
            {
                tool = Singleton<ClientMgr>.GetInstance.CreateToolProxy(toolId);
            }
        }

        /// <summary>
        /// OnTool点击。
        /// </summary>
        public override void OnToolClick()
        {
            Logger.Debug("[SmartAudioViewModel] OnTool", "OnToolClick");
            // Returning here also skips the usage report, so clicks made without a proxy leave no
            // record.
            if (tool == null)
            {
                Logger.Error("Tool is null.", "OnToolClick");
                return;
            }
            Logger.Debug("SupportSmartAudio, Click OPEN_SMARTAUDIO", "OnToolClick");
            // Uses the ToolId and ClickParams properties rather than the constants, so a derived
            // class overriding them changes what is sent.
            tool.OnToolClick(ToolId, ClickParams);
            DataReporter.StartFunc("GALVORIO FreeVoice");
        }
        /// <summary>
        /// 析构函数。
        /// </summary>
        /// <returns></returns>
        public override bool Uninit()
        {
            // Always reports success; the proxy is left in place.
            return true;
        }
    }
}
