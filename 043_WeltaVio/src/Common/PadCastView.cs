/*
 * Pad version of the cast menu: it sets the pad device type, the mirror feature and the "Pad"
 * settings key, and builds a mode section and an audio section. It acts only on clicks that change
 * the current choice.
 */
using WeltaVio.Common;
using HwMdcClientW;
using BelvaRel.Util;
using Prism.Ioc;

namespace WeltaVio.Common
{
    public class PadCastView : CastViewBase
    {
        public PadCastView(IContainerExtension container) : base(container)
        {
            Logger.Debug("Create padCastView");
            DevType = DeviceTypeW.DeviceType_Pad;
            FeatureId = DevFeatureW.Kind_Mirror;
            RegKey = "Pad";
        }

        /// <summary>
        /// Positions run from 0 to 6 in this order, with each title before its items.
        /// </summary>
        public override void Init()
        {
            AddItem(CastViweUtil.TITLE_ID_MODEL);
            AddItem(CastViweUtil.ITEM_ID_MODEL_MIRROR);
            AddItem(CastViweUtil.ITEM_ID_MODEL_EXPAND);
            AddItem(CastViweUtil.ITEM_ID_MODEL_SHARE);

            AddItem(CastViweUtil.TITLE_ID_AUDIO);
            AddItem(CastViweUtil.ITEM_ID_AUDIO_PC);
            AddItem(CastViweUtil.ITEM_ID_AUDIO_DEV);
        }

        /// <summary>
        /// Ignores a click on the mode already recorded. Otherwise the base publishes the command,
        /// and then CommonTools records the new mode.
        /// </summary>
        public override void ModelItemClick(string switchType)
        {
            if (!IsModelTypeChange(switchType))
            {
                return;
            }
            base.ModelItemClick(switchType);
            CommonTools.SetModeContentByName(switchType);
        }

        public override void AudioItemClick(string switchType)
        {
            if (!IsAudioTypeChange(switchType))
            {
                return;
            }
            base.AudioItemClick(switchType);
            CommonTools.SetAudioPlayRadioByName(switchType);
        }

        /// <summary>
        /// The quick-connect summary is refreshed only when the base found the feature enabled.
        /// </summary>
        public override void RefreshState(ToolDevVM curDev, ref bool isSuportFeature, ref bool isActive)
        {
            base.RefreshState(curDev, ref isSuportFeature, ref isActive);
            if(isActive)
            {
                RefreshQuickConnSummary(CommonTools.SetPadQuickConnSummary);
            }
        }
    }
}
