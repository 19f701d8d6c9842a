/*
 * Configures the cast menu for the car device type and applies the choices made in it. The
 * constructor sets the device type, feature id and registry key that the base class works with,
 * and Init adds the menu entries. The two click overrides apply a display mode or audio channel
 * only when it differs from the current selection. When the menu opens, the selection state is
 * reset and reloaded from the registry, and the audio-switch entry is disabled with a warning text
 * if the car cannot switch audio right now or the pc mute registry value reads 1.
 */
using BelvaRel;
using BelvaRel.Util;
using Prism.Ioc;
using HwMdcClientW;
using CommonTools = BelvaRel.Util.CommonTools;

namespace WeltaVio.Common
{
    public class CarCastView : CastViewBase
    {
        public CarCastView(IContainerExtension container)
            : base(container)
        {
            Logger.Debug("Create padCastView", ".ctor");
            DevType = DeviceTypeW.SMART_CAR;
            FeatureId = DevFeatureW.DEV_FEATURE_WORD_COLLABORATION_ANDROID_CAR;
            RegKey = "Car";
        }

        /// <summary>
        /// 切换音频通道
        /// </summary>
        public override void AudioItemClick(string switchType)
        {
            // Clicking the channel that is already selected returns here, so neither the base
            // handler nor the CommonTools audio setting runs a second time.
            if (!IsAudioTypeChange(switchType))
            {
                return;
            }

            base.AudioItemClick(switchType);
            CommonTools.SetAudioPlayRadioByName(switchType);
        }

        /// <summary>
        /// 加载指定的界面元素
        /// </summary>
        public override void Init()
        {
            AddItem("ModelExchange");
            AddItem("Mirror");
            AddItem("Expand");
            AddItem("AudioExchange");
            AddItem("pc");
            AddItem("oppositeDevice");
        }

        /// <summary>
        /// 切换显示类型
        /// </summary>
        public override void ModelItemClick(string switchType)
        {
            // As with audio, re-selecting the current display mode is a no-op; only a real change
            // reaches the base handler and the stored mode content.
            if (!IsModelTypeChange(switchType))
            {
                return;
            }

            base.ModelItemClick(switchType);
            CommonTools.SetModeContentByName(switchType);
        }

        /// <summary>
        /// 显示菜单触发
        /// </summary>
        public override void OnMenuShow()
        {
            Logger.Warn($"show menu click, devType : {RegKey}",nameof(OnMenuShow));
            // RegKey names the registry area the state reads below rely on; without it nothing can
            // be loaded, so the menu is left as it was.
            if(string.IsNullOrEmpty(RegKey))
            {
                Logger.Error("regKey is empty",nameof(OnMenuShow));
                return;
            }
            ResetAllSelectState();

            GetModStateFromReg();

            // 因为手机在通话时不支持切换音频通道,
            // 弹出菜单时检查是否正在通话中，
            // 通话中的话则disable所有切换音频的按钮
            SetAudioSwitchEnable();

            //从注册表中读取当前手机音频通道
            GetAudioStateFromReg();

            // 因为扩展屏模式不支持切换音频通道
            // 弹出菜单时检查是否是扩展屏模式，
            // 扩展屏模式下不显示切换音频通道的按钮
            SetAutoAudioPlayVisible();
        }

        /// <summary>
        /// 检查是否正在通话中，如果是则disable切换音频通道按钮
        /// </summary>
        private void SetAudioSwitchEnable()
        {
            var titleItem = FindTitleItemById("AudioExchange");
            // When switching is unsupported, the entry gets the in-call tip and the method stops
            // early; otherwise the normal title text and color are written back, so the warning
            // from an earlier opening of the menu does not persist.
            if (!CommonTools.IsCarSupportAudioSwitch())
            {
                Logger.Debug("[CarModeAudioExchange] not support audio switch",nameof(SetAudioSwitchEnable));
                SetAudioEnableState(false);

                titleItem?.SetContentColor("#E84026");
                titleItem?.SetContent(LanguageHelper.GetNodeName("WeltaVio", "IDS_MCU_MDC_TIPS_DISABLE_AUDIO_SWITCH_IN_CALL"));

                return;
            }

            titleItem?.SetContentColor("#99000000");
            titleItem?.SetContent(LanguageHelper.GetNodeName("WeltaVio", "IDS_MCU_MULTISC_AUDIO_OUTPUT_EXCHANGE"));

            int value = 0;
            CommonTools.GetCurrentpcmuteRegValue(ref value);
            Logger.Debug($"[CarModeAudioExchange] GetCurrentpcmuteRegValue：{value}",
                nameof(SetAudioSwitchEnable));
            // Even when the car supports switching, a pc mute registry value of 1 disables the
            // audio entries, while the title keeps its normal text.
            if (value == 1)
            {
                SetAudioEnableState(false);
            }
        }

    }
}
