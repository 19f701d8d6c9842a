/*
 * Reads the saved main mode and noise-reduction sub-mode from the registry, settles them into one
 * microphone mode, sets the model's mode flags, writes that mode back to the registry and sends it
 * to the audio service.
 */
using PriteRa.Common;
using PriteRa.Models;

namespace PriteRa.ViewModels
{
    /// <summary>
    /// 麦克风界面ViewModel: restores the saved microphone mode into the model and the audio service.
    /// </summary>
    class MicrophoneViewModel
    {
        public MicrophoneModel Model { get; set; }

        public MicrophoneViewModel()
        {
            Model = new MicrophoneModel();
        }

        public void Init()
        {
            // These defaults, passed by ref, stay when the registry has no value: main mode
            // intelligent noise reduction, sub-mode silent space.
            int mainMode = (int)MicrophoneModel.MainMode.INTELLIGENT_NOISE_REDUCTION;
            Regist.GetCurrentBridaFenMicrophoneMainMode(ref mainMode);
            int mode = (int)MicrophoneModel.MicrophoneMode.HD_FIDELITY;
            // Any main mode other than HD fidelity counts as noise reduction, and its sub-mode is
            // clamped: a stored value outside SILENT_SPACE..PURE_VOCAL falls back to SILENT_SPACE.
            if (mainMode != (int)MicrophoneModel.MainMode.HD_FIDELITY)
            {
                mode = (int)MicrophoneModel.MicrophoneMode.SILENT_SPACE;
                Regist.GetCurrentBridaFenIntelligentNoiseReductionMode(ref mode);
                mode = (mode < (int)MicrophoneModel.MicrophoneMode.SILENT_SPACE || mode > (int)MicrophoneModel.MicrophoneMode.PURE_VOCAL)
                    ? (int)MicrophoneModel.MicrophoneMode.SILENT_SPACE : mode;
            }

            Model.MicrophoneModeSilentSpace = mode == (int)MicrophoneModel.MicrophoneMode.SILENT_SPACE;
            Model.MicrophoneModePureVocal = mode == (int)MicrophoneModel.MicrophoneMode.PURE_VOCAL;
            Model.MicrophoneModeHD = mode == (int)MicrophoneModel.MicrophoneMode.HD_FIDELITY;
            // NR is set for every mode except HD, including any in-range value that is neither
            // silent space nor pure vocal.
            Model.MicrophoneModeNR = !Model.MicrophoneModeHD;
            // The registry is written before the RPC call and is not rolled back if the call
            // fails.
            Regist.SetCurrentBridaFenMicrophoneMode(mode);
            if (!RpcClient.SetMicrophoneMode(mode))
            {
                Logger.Error("SetMicrophoneMode Failed!", "Init");
            }
        }

        public void Uninit()
        {
            Logger.Warn("Microphone Uninit", "Uninit");
        }

        public void NavigateToUseMachineSkills()
        {
            IPCHelper.GetInstance().NavigateUseMachineSkills();
        }
    }
}
