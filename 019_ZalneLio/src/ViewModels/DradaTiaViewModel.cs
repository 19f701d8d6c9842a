/*
 * A toolbar switch whose on/off state is kept in two registry-backed values, one for the device
 * and one for the user, read and written through CommonTools. The constructor reads both values,
 * and the switch shows as on only when both are 1. Each click reads them again, writes the
 * opposite state to both, and sends an open or close command to the tool proxy. Init creates that
 * proxy and subscribes to its state events. Those events overwrite the displayed state, so what
 * the tool reports last is what the button shows.
 */
using HwMdcClientW;
using VelveNia.Core;
using BelvaRel;
using BelvaRel.Util;
using ZalneLio.Common;
using Microsoft.Win32;
using System.ComponentModel;

namespace ZalneLio.ViewModels
{
    public class DradaTiaViewModel : ToolViewModelBase, INotifyPropertyChanged
    {
        public static readonly string CURRENT_DRADATIA_SWITCH_KEY = "CurrentDradatiaSwitchValue";
        public static readonly string DRADATIA_KEY = "DradatiaSwitchValue";
        private static string dllName = "ZalneLio";
        private const string toolId = "HW_SHARE_TOOL";

        //是否应用带灰色背景色
        private bool disableTag;

        public DradaTiaViewModel()
        {
            // Both statuses start at 0, so if a registry read does not set its value, the button
            // starts in the off state.
            Logger.Warn("[Tool] DradaTiaViewModel ctor", ".ctor");
            int curHSStatus = 0;  //当前设备开启状态
            int curUseHSStatus = 0;  // 当前用户开启状态 

            CommonTools.GetCurrentDradatiaRegValue(ref curHSStatus);
            CommonTools.GetUserDradatiaRegValue(ref curUseHSStatus);

            // On only when both values equal 1. For example, device 1 and user 0 give false.
            DisableTag = ((curHSStatus == 1) && (curUseHSStatus == 1));
            NormalImagePath = "/res/drawable/hwmdc/ic_huaweishare_off@2x.png";
            PressImagePath = "/res/drawable/hwmdc/ic_huaweishare_off@2x.png";
            HoverImagePath = "/res/drawable/hwmdc/ic_huaweishare_off@2x.png";
            DisableImagePath = "/res/drawable/hwmdc/ic_huaweishare_on@2x.png";
            DisableBkPath ="#0A59F7";
            ButtonTempleStyle = ToolsItemStyle.Image;
        }


        /// <summary>
        /// The null check means repeated Init calls neither create a second proxy nor attach
        /// OnToolStateEvent twice.
        /// </summary>
        public override void Init()
        {
            if (tool == null)
            {
                tool = Singleton<ClientMgr>.GetInstance.CreateToolProxy(toolId);
                tool.onToolStateEvent += OnToolStateEvent;
            }
        }


        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region 属性

        public override string ToolId
        {
            get
            {
                return toolId;
            }
        }


        public override string ToolName
        {
            get
            {
                return LanguageHelper.GetNodeName(dllName, "IDS_MCU_DRADATIA_ICON");
            }
            // The assigned value is ignored. Raising the notification only makes bindings re-read
            // the localized name from the getter.
            set
            {
                OnPropertyChanged("ToolName");
            }
        }

        /// <summary>
        /// Set by the constructor, by the click toggle and by tool state events; whichever runs
        /// last decides what the button shows.
        /// </summary>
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

        /// <summary>
        /// Hws Action.
        /// </summary>
        public override void OnToolClick()
        {
            // Both statuses are re-read here instead of trusting DisableTag, so the toggle follows
            // the registry even after a state event has changed the flag.
            Logger.Debug("DradaTia OnToolClick", "OnToolClick");
            DataReporter.StartFunc("Galvorio Share");
            string param = "";
            int curHSStatus = 0;  //当前设备开启状态
            int curUseHSStatus = 0;  // 当前用户开启状态
            // 获取协作状态和个人开启状态  
            CommonTools.GetCurrentDradatiaRegValue(ref curHSStatus);
            CommonTools.GetUserDradatiaRegValue(ref curUseHSStatus);
            Logger.Debug("click DradaTia userSw_currentSw: "+ curUseHSStatus + "_" + curHSStatus, "OnToolClick");
            // Any 0 counts as off, so the click turns the switch on. Device 1 and user 0 lead to
            // OPEN_DRADATIA, with 1 written to both values. Every other pair, such as 1 and 1 or 2
            // and 1, takes the close branch.
            if ((curHSStatus == 0) || (curUseHSStatus == 0))
            {
                DisableTag = true;
                param = "OPEN_DRADATIA";
                CommonTools.SetDradatiaSwitchValue(1);
                CommonTools.SetDradatiaRegValue(1);
                DataReporter.DradaTiaSwitch("true");
            }
            else
            {
                DisableTag = false;
                param = "CLOSE_DRADATIA";
                CommonTools.SetDradatiaSwitchValue(0);
                CommonTools.SetDradatiaRegValue(0);
                DataReporter.DradaTiaSwitch("false");  
            }
            // Without Init the registry and DisableTag are still updated; only the command to the
            // tool is skipped.
            if (tool != null)
            {
                Logger.Debug("dradaTia OnToolClick to", "OnToolClick");
                tool.OnToolClick(toolId, param);
            }
        }

        public override void OnToolStateEvent(ToolStateW state)
        {
            Logger.Warn("On click DradaTia switch" + state.GetIsSelected().ToString(), "OnToolStateEvent");
            // The tool's selection flag replaces whatever the click set.
            DisableTag = state.GetIsSelected();
        }

        public override bool Uninit()
        {
            // Always reports success; nothing is released here.
            return true;
        }
    }
}
