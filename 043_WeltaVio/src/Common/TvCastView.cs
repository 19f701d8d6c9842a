/*
 * Configures the shared cast view for screen-casting devices. The constructor sets DevType,
 * FeatureId and RegKey for the base class, and Init lists the menu items. The click overrides
 * report and apply mode and audio switches.
 */
using HwMdcClientW;
using BelvaRel.Util;
using Prism.Ioc;

namespace WeltaVio.Common
{
    public class TvCastView : CastViewBase
    {
        public TvCastView(IContainerExtension container) : base(container)
        {
            Logger.Debug("Create tvCastView");
            DevType = DeviceTypeW.DEVICE_TYPE_CASTSCREEN;
            FeatureId = DevFeatureW.DEVFEATURE_SCREEN;
            RegKey = "Screen";
        }

        /// <summary>
        /// Ignores a click that does not change the audio choice. Otherwise it lets the base class
        /// handle the click, reports the numeric values of AudioPlayDeviceCur and the chosen
        /// device, then applies the choice.
        /// </summary>
        public override void AudioItemClick(string switchType)
        {
            if (!IsAudioTypeChange(switchType))
            {
                return;
            }

            base.AudioItemClick(switchType);

            CommonTools.AUDIO_PLAY_DEVICE audioType = CommonTools.GetAudioPlayDeviceByName(switchType);

            // Reported before SetAudioPlayRadioByName runs, so the first value is read before the
            // new choice is applied.
            DataReporter.ReportDisplayDeivceAudioSwitch(((int)CommonTools.AudioPlayDeviceCur).ToString(), ((int)audioType).ToString());
            CommonTools.SetAudioPlayRadioByName(switchType);
            return;
        }

        public override void Init()
        {
            AddItem("ModelExchange");
            AddItem("Mirror");
            AddItem("Expand");
            AddItem("AudioExchange");
            AddItem("pc");
            AddItem("oppositeDevice");
        }

        public override void ModelItemClick(string switchType)
        {
            if (!IsModelTypeChange(switchType))
            {
                return;
            }

            base.ModelItemClick(switchType);

            // Same order as the audio click: the mode read from ModeTypeDeviceCur is reported
            // before SetModeContentByName applies the new one.
            CommonTools.MODE_TYPE modeType = CommonTools.GetModeContentByName(switchType);
            DataReporter.ReportDisplayDeivceModeSwitch(((int)CommonTools.ModeTypeDeviceCur).ToString(), ((int)modeType).ToString());
            CommonTools.SetModeContentByName(switchType);
        }

        /// <summary>
        /// After the base class fills both flags, the screen quick-connect summary is refreshed
        /// only while the feature is active.
        /// </summary>
        public override void RefreshState(ToolDevVM curDev, ref bool isSuportFeature, ref bool isActive)
        {
            base.RefreshState(curDev, ref isSuportFeature, ref isActive);
            if (isActive)
            {
                RefreshQuickConnSummary(CommonTools.SetScreenQuickConnSummary);
            }
        }
    }
}
