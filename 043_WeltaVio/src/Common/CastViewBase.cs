/*
 * Base for the per-device cast menus: a subclass fills MenuItems through AddItem in Init, and the
 * shared methods then find items by id and drive their active, enabled and visible state. When the
 * menu opens, OnMenuShow rebuilds the selection from stored settings read under RegKey. Clicks on
 * mode or audio items move the selection and publish a CastMode control command for the first
 * connected device of DevType. RegKey, DevType and FeatureId are set by the subclass constructor
 * before these methods run. Some visibility changes are queued to the UI dispatcher rather than
 * applied at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WeltaVio.Views;
using HwMdcClientW;
using VelveNia.Core;
using BelvaRel;
using BelvaRel.Util;
using Prism.Events;
using Prism.Ioc;

namespace WeltaVio.Common
{
    public abstract class CastViewBase
    {
        /// <summary>
        /// Container handed to MenuItemFactory so that each menu control is resolved through it.
        /// </summary>
        private IContainerExtension _container;
        public abstract void Init();
        public string RegKey { get; set; }
        public DeviceTypeW DevType { get; set; } = DeviceTypeW.DeviceType_None;
        public DevFeatureW FeatureId { get; set; } = DevFeatureW.Kind_None;

        /// <summary>
        /// Ordered list of title and select controls; id lookups return the first control whose Id
        /// matches.
        /// </summary>
        public List<UserControl> MenuItems { get; set; } = new List<UserControl>();
        /// <summary>
        /// Next position given to AddItem. It advances even when the factory returns no control, so
        /// a skipped id leaves a gap in the positions.
        /// </summary>
        private int index = 0;
        public CastViewBase(IContainerExtension container)
        {
            _container = container;
        }
        /// <summary>
        /// False for a view whose Init adds nothing, which hides the menu button for that device.
        /// </summary>
        public bool MenuButtonShow => MenuItems.Count > 0;

        public virtual void OnMenuShow()
        {
            Logger.Warn("show menu click, devType : " + RegKey);
            // Every settings read below uses RegKey as its key, so without it nothing can be
            // restored.
            if (string.IsNullOrEmpty(RegKey))
            {
                Logger.Error("regKey is empty");
                return;
            }

            // The order matters. Clearing first means no stale selection survives. Reading the
            // mode re-enables or disables the audio items, and the mute read runs after it, so a
            // stored mute value of 1 disables them even when the mode enabled them. The audio
            // choice and visibility come last. Example: mode "1" with mute 1 leaves Expand active
            // and both audio items disabled.
            ResetAllSelectState();
            GetModStateFromReg();
            GetIsSupportShareModeFromReg();
            GetAudioMuteFromReg();
            GetAudioStateFromReg();
            SetAutoAudioPlayVisible();
        }
        
        /// <summary>
        /// Pad and car devices ask CommonTools whether they can switch audio; every other device
        /// type counts as supported.
        /// </summary>
        protected bool IsSupportAudioSwitch()
        {
            if (DevType == DeviceTypeW.DeviceType_Pad)
            {
                return CommonTools.IsPadSupportAudioSwitch();
            }
            else if (DevType == DeviceTypeW.DeviceType_Car)
            {
                return CommonTools.IsCarSupportAudioSwitch();
            }

            return true;
        }

        /// <summary>
        /// Audio items are shown only when both the PC side and this device type support switching;
        /// otherwise the audio title and both audio items collapse.
        /// </summary>
        protected void SetAutoAudioPlayVisible()
        {
            if (CommonTools.IsPcSupportAudioSwitch() && IsSupportAudioSwitch())
            {
                SetAudioVisible(Visibility.Visible);
            }
            else
            {
                SetAudioVisible(Visibility.Collapsed);
            }
        }
        /// <summary>
        /// Puts the connected device's name on the device audio item, whose control is created with
        /// no name of its own.
        /// </summary>
        public void SetDevName(string devName)
        {
            Logger.Debug("set devName " + devName);
            if (MenuItems.Count == 0)
            {
                return;
            }

            var item = FindSelectItemById(CastViweUtil.ITEM_ID_AUDIO_DEV);
            item?.SetContent(devName);
        }

        /// <summary>
        /// Changes visibility at once on the calling thread, unlike SetTitleItemVisible, so it must
        /// be called on the UI thread. Any of the three controls that is missing is skipped.
        /// </summary>
        private void SetAudioVisible(Visibility visibility)
        {
            var tItem = FindTitleItemById(CastViweUtil.TITLE_ID_AUDIO);
            if (tItem != null)
            {
                tItem.Visibility = visibility;
            }
            var pcItem = FindSelectItemById(CastViweUtil.ITEM_ID_AUDIO_PC);
            if (pcItem != null)
            {
                pcItem.Visibility = visibility;
            }
            var oppositeDev = FindSelectItemById(CastViweUtil.ITEM_ID_AUDIO_DEV);
            if (oppositeDev != null)
            {
                oppositeDev.Visibility = visibility;
            }
        }

        /// <summary>
        /// Returns the first menu control that is a TitleItem with this id, or null when none
        /// matches.
        /// </summary>
        protected TitleItem FindTitleItemById(string id)
        {
            Logger.Warn("FindTitleItemById : " + id);
            if (MenuItems.FirstOrDefault(item => (item as TitleItem) is TitleItem temp && temp.Id == id) is TitleItem titleItem)
            {
                return titleItem;
            }
            return null;
        }
        /// <summary>
        /// Reports through the ref arguments. When the device lacks FeatureId, isSuportFeature
        /// becomes false and isActive is left untouched. Otherwise isActive is true only when the
        /// device reports the feature as enabled.
        /// </summary>
        public virtual void RefreshState(
            ToolDevVM curDev, ref bool isSuportFeature, ref bool isActive)
        {
            isSuportFeature = true;
            if (!curDev.IsSupportFeature(FeatureId))
            {
                Logger.Debug(string.Format("DevName: {0}  is not Support {1}",
                    curDev.DeviceName, FeatureId));
                isSuportFeature = false;
                return;
            }
            FeatureStateW currentFeatureState = curDev.FeatureInfoMap[FeatureId];
            Logger.Debug(string.Format("{0} state is : {1}", RegKey, currentFeatureState));
            isActive = IsCastStatusChange(currentFeatureState);
        }

        private bool IsCastStatusChange(FeatureStateW currentFeatureState)
        {
            return currentFeatureState == FeatureStateW.FeatureState_Enable;
        }

        /// <summary>
        /// Passes the connected-device summary to setQuickSummary only when it is non-empty and
        /// passes the CommonTools trust check. A null callback is tolerated.
        /// </summary>
        protected void RefreshQuickConnSummary(Action<string> setQuickSummary)
        {
            string summary = string.Empty;
            CommonTools.GetConnectDeviceSummary(ref summary);
            Logger.Debug("pairphone2 summary: " + summary);
            if (summary == string.Empty)
            {
                return;
            }

            if (!CommonTools.CheckHiPlayTrustDeviceSummary(summary))
            {
                return;
            }

            setQuickSummary?.Invoke(summary);
        }
        /// <summary>
        /// A stored audio value of "0" selects the PC item and "1" selects the device item, also
        /// recording the choice in CommonTools.AudioPlayDeviceCur. Any other value, including a
        /// missing one, changes nothing.
        /// </summary>
        protected void GetAudioStateFromReg()
        {
            string strAudioOutput;
            CommonTools.ReadReg(RegKey, "setting", "audio", out strAudioOutput);
            Logger.Debug("[ModeAudioExchange] ReadPadReg audio:" + strAudioOutput + ", devType : " + RegKey);
            SelectItem item = null;
            switch (strAudioOutput)
            {
                case "0":
                    item = FindSelectItemById(CastViweUtil.ITEM_ID_AUDIO_PC);
                    CommonTools.AudioPlayDeviceCur = CommonTools.AUDIO_PLAY_DEVICE.AUDIO_PC_PLAY;
                    break;
                case "1":
                    item = FindSelectItemById(CastViweUtil.ITEM_ID_AUDIO_DEV);
                    CommonTools.AudioPlayDeviceCur = CommonTools.AUDIO_PLAY_DEVICE.AUDIO_DEV_PLAY;
                    break;
                default:
                    return;
            }

            item?.SetActive(true);
        }
        /// <summary>
        /// A mute value of 1 disables both audio items; any other value leaves their enabled state
        /// as the mode read set it.
        /// </summary>
        protected void GetAudioMuteFromReg()
        {
            int ret = 0;
            CommonTools.GetCurrentpcmuteRegValue(ref ret);
            Logger.Debug(string.Format("[ModeAudioExchange] GetCurrentpcmuteRegValue：{0}, DevType : {1}", ret, DevType));
            if(ret == 1)
            {
                SetAudioEnableState(false);
            }
        }
        /// <summary>
        /// The visibility change is queued on the UI dispatcher, so it takes effect after this
        /// method returns.
        /// </summary>
        protected void SetTitleItemVisible(string id, Visibility visibility)
        {
            var title = FindTitleItemById(id);
            if (title == null)
            {
                Logger.Warn(id + " title item is null");
                return;
            }

            Logger.Warn(id + " start set title item visibility");
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                title.Visibility = visibility;
            });
        }
        /// <summary>
        /// Same as SetTitleItemVisible but for select items; a missing item is only logged.
        /// </summary>
        protected void SetSelectItemVisible(string id, Visibility visibility)
        {
            var selectItem = FindSelectItemById(id);
            if (selectItem == null)
            {
                Logger.Warn(id + " select item is null");
                return;
            }

            Logger.Warn(id + " start set select item visibility");
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                selectItem.Visibility = visibility;
            });
        }

        /// <summary>
        /// A stored "0" hides the share-mode item and "1" shows it; any other value returns without
        /// touching it.
        /// </summary>
        protected void GetIsSupportShareModeFromReg()
        {
            Visibility visibility = Visibility.Visible;
            string strShareModeSwitchState;
            CommonTools.ReadPadReg(RegKey, "setting", "shareModeSupport", out strShareModeSwitchState);
            Logger.Warn("[ModeAudioExchange] ReadPadReg shareModeSupport:" + strShareModeSwitchState + ", devType : " + RegKey);
            switch (strShareModeSwitchState)
            {
                case "0":
                    visibility = Visibility.Collapsed;
                    break;
                case "1":
                    visibility = Visibility.Visible;
                    break;
                default:
                    return;
            }

            SelectItem selectItem = FindSelectItemById(CastViweUtil.ITEM_ID_MODEL_SHARE);
            if (selectItem == null)
            {
                Logger.Error("selectItem is null");
                return;
            }
            Logger.Warn("Start hide share mode");
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                selectItem.Visibility = visibility;
            });
        }
        /// <summary>
        /// Maps stored mode "0", "1" and "2" to mirror, expand and share, records it in
        /// CommonTools.ModeTypeDeviceCur, and marks that item enabled and active. Share mode
        /// disables both audio items, while the other two enable them. Other values leave the menu
        /// as reset.
        /// </summary>
        protected void GetModStateFromReg()
        {
            string strMode;
            CommonTools.ReadReg(RegKey, "setting", "mode", out strMode);
            Logger.Debug("[CarModeAudioExchange] ReadModeReg mode：" + strMode + ", type : " + RegKey);
            SelectItem item = null;
            switch (strMode)
            {
                case "0":
                    item = FindSelectItemById(CastViweUtil.ITEM_ID_MODEL_MIRROR);
                    CommonTools.ModeTypeDeviceCur = CommonTools.MODE_TYPE.MIRROR;
                    SetAudioEnableState(true);
                    break;
                case "1":
                    item = FindSelectItemById(CastViweUtil.ITEM_ID_MODEL_EXPAND);
                    CommonTools.ModeTypeDeviceCur = CommonTools.MODE_TYPE.EXPAND;
                    SetAudioEnableState(true);
                    break;
                case "2":
                    item = FindSelectItemById(CastViweUtil.ITEM_ID_MODEL_SHARE);
                    CommonTools.ModeTypeDeviceCur = CommonTools.MODE_TYPE.SHARE;
                    SetAudioEnableState(false);
                    break;
            }
            if (item == null)
            {
                return;
            }
            item.SetIsEnable(true);
            item.SetActive(true);
        }

        protected void SetAudioEnableState(bool isEnable)
        {
            var pcItem = FindSelectItemById(CastViweUtil.ITEM_ID_AUDIO_PC);
            if (pcItem != null)
            {
                pcItem.SetIsEnable(isEnable);
            }
            var oppositeDev = FindSelectItemById(CastViweUtil.ITEM_ID_AUDIO_DEV);
            if (oppositeDev != null)
            {
                oppositeDev.SetIsEnable(isEnable);
            }
        }
        /// <summary>
        /// Every select item ends up inactive and enabled; title items are not touched.
        /// </summary>
        protected void ResetAllSelectState()
        {
            MenuItems.ForEach(item =>
            {
                if (item is SelectItem select)
                {
                    select.SetActive(false);
                    select.SetIsEnable(true);
                }
            });
        }

        /// <summary>
        /// Clears all three mode items before activating the clicked one, so at most one mode stays
        /// selected, then publishes the item's parameter. For example, a click on "Mirror" sends
        /// "optModeDup".
        /// </summary>
        public virtual void ModelItemClick(string switchType)
        {
            Logger.Warn("model item click, id: " + switchType);
            SetModelItemActive(false);
            var selectItem = FindSelectItemById(switchType);
            selectItem.SetActive(true);
            selectItem.SetIsEnable(true);
            OnPushDevFeatureStateChangedEvent(CastViweUtil.GetItemPara(switchType));
        }
        
        /// <summary>
        /// Compares the mode named by the item id with the one last recorded in
        /// CommonTools.ModeTypeDeviceCur.
        /// </summary>
        protected bool IsModelTypeChange(string switchType)
        {
            CommonTools.MODE_TYPE modeType = CommonTools.GetModeContentByName(switchType);
            return modeType != CommonTools.ModeTypeDeviceCur;
        }

        /// <summary>
        /// Works like ModelItemClick for the two audio items; a click on "pc" publishes
        /// "optAudioPC".
        /// </summary>
        public virtual void AudioItemClick(string switchType)
        {
            Logger.Warn("audio item click, id: " + switchType);
            SetAudioItemActive(false);
            var selectItem = FindSelectItemById(switchType);
            selectItem.SetActive(true);
            selectItem.SetIsEnable(true);
            OnPushDevFeatureStateChangedEvent(CastViweUtil.GetItemPara(switchType));
        }
        /// <summary>
        /// Compares the audio target named by the item id with CommonTools.AudioPlayDeviceCur.
        /// </summary>
        protected bool IsAudioTypeChange(string switchType)
        {
            CommonTools.AUDIO_PLAY_DEVICE audioPlayDevice = CommonTools.GetAudioPlayDeviceByName(switchType);
            return audioPlayDevice != CommonTools.AudioPlayDeviceCur;
        }

        /// <summary>
        /// switchType here is already the parameter value from CastViweUtil.GetItemPara, not the
        /// item id.
        /// </summary>
        protected void OnPushDevFeatureStateChangedEvent(string switchType)
        {
            Logger.Debug("In OnPushDevFeatureStateChangedEvent:" + switchType);
            ToolDevVM curDev = null;
            // The device list is shared, so it is read under its owner's lock. The command goes to
            // the first device of this type that is not disconnected.
            lock (Singleton<CastViewDataExchange>.GetInstance.Locker)
            {
                curDev = Singleton<CastViewDataExchange>.GetInstance.toolDevList.Where
                    (s => s.DeviceTypeW == DevType && s.ConnectStatus != DeviceStateW.Disconnnect).FirstOrDefault();
            }
            if (curDev == null)
            {
                Logger.Warn("[CarModeAudioExchange] curDev is null");
                return;
            }
            Logger.Debug(string.Format("[CarModeAudioExchange] Current DeviceName:{0},DeviceType:{1},", curDev.DeviceName, curDev.DeviceTypeW) +
                string.Format("ConnectStatus:{0}", curDev.ConnectStatus));
            DevFeatureStateInfoW featureStateInfo = null;
            FeatureStateW stateFlag = FeatureStateW.FeatureState_Disable;

            // A view without a feature id cannot build a command, so nothing is published.
            if (FeatureId == DevFeatureW.Kind_None)
            {
                Logger.Error(string.Format("current devType is error, type : {0}", DevType));
                return;
            }
            // The state flag is always Disable here; the chosen option travels in the extra-info
            // string.
            featureStateInfo = new DevFeatureStateInfoW(FeatureId, stateFlag, switchType);
            Logger.Debug("Push CurCarDev DevFeatureId:" + featureStateInfo.GetDevFeature()
                + " FeatureStateW:" + stateFlag + " switchType:" + featureStateInfo.GetExtInfo());

            // Published through the shared Prism event aggregator as a CastMode command addressed
            // to the device's id.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<
                DevControlEvent>().Publish(new DevControlCmd(
                DevControlCmdW.CastMode, curDev.DevId, featureStateInfo));
            Logger.Debug("[" + switchType + "] Publish ToolDevFeatureStateChangedEvent");
        }

        /// <summary>
        /// Missing mode items are skipped, so views with only some of them still work.
        /// </summary>
        private void SetModelItemActive(bool active)
        {
            Logger.Debug($"SetModelItemActive : {active}");
            var mirror = FindSelectItemById(CastViweUtil.ITEM_ID_MODEL_MIRROR);
            if (mirror != null)
            {
                mirror.SetActive(active);
            }
            var expand = FindSelectItemById(CastViweUtil.ITEM_ID_MODEL_EXPAND);
            if (expand != null)
            {
                expand.SetActive(active);
            }
            var share = FindSelectItemById(CastViweUtil.ITEM_ID_MODEL_SHARE);
            if (share != null)
            {
                share.SetActive(active);
            }
        }

        private void SetAudioItemActive(bool active)
        {
            var pcItem = FindSelectItemById(CastViweUtil.ITEM_ID_AUDIO_PC);
            if (pcItem != null)
            {
                pcItem.SetActive(active);
            }
            var oppositeDev = FindSelectItemById(CastViweUtil.ITEM_ID_AUDIO_DEV);
            if (oppositeDev != null)
            {
                oppositeDev.SetActive(active);
            }
        }
        /// <summary>
        /// Same lookup as FindTitleItemById but for SelectItem controls; returns null when no
        /// select item has the id.
        /// </summary>
        private SelectItem FindSelectItemById(string id)
        {
            Logger.Warn("FindSelectItemById : " + id);
            if (MenuItems.FirstOrDefault(item => (item as SelectItem) is SelectItem temp && temp.Id == id) is SelectItem selectItem)
            {
                return selectItem;
            }
            return null;
        }

        /// <summary>
        /// The factory returns null for an unknown id, in which case nothing is added.
        /// </summary>
        protected void AddItem(string id)
        {
            var item = MenuItemFactory.CreateItem(id, index++, _container);
            if (item != null)
            {
                MenuItems.Add(item);
            }
        }
    }
}
