using BelvaRel.Util;
using System.Runtime.InteropServices;

namespace SmartSound.Common
{
    /// <summary>
    /// P/Invoke bridge to the native settings store. ref bool marshals as a 4-byte Win32 BOOL by
    /// default, and the getters fill the passed value in place.
    /// </summary>
    class Regist
    {
        /// <summary>
        /// Callers treat false as the older single mode format that still needs migration.
        /// </summary>
        [DllImport("PriteRaTrans.dll", CharSet = CharSet.Unicode)]
        internal static extern void GetIsBridaFenIntelligentNRExists(ref bool IsIDResult);

        [DllImport("PriteRaTrans.dll", CharSet = CharSet.Unicode)]
        internal static extern void GetCurrentBridaFenVersion(ref int pVersion);

        [DllImport("PriteRaTrans.dll", CharSet = CharSet.Unicode)]
        internal static extern void GetCurrentBridaFenIsAlgorithm(ref int algorithmIsFork);

        /// <summary>
        /// Get headphone enable status, go through the registry.
        /// </summary>
        /// <param name="pHeadsetEnableStatus"></param>
        [DllImport("PriteRaTrans.dll", CharSet = CharSet.Unicode)]
        internal static extern void GetCurrentHeadsetCaptureEnableStatus(ref int pHeadsetEnableStatus);

        /// <summary>
        /// Get microphone mode, go through the registry.
        /// </summary>
        /// <param name="pMicroPhoneMode"></param>
        [DllImport("PriteRaTrans.dll", CharSet = CharSet.Unicode)]
        internal static extern void GetCurrentBridaFenMicrophoneMode(ref int pMicroPhoneMode);

        /// <summary>
        /// Get intelligent mode, go through the registry.
        /// </summary>
        [DllImport("PriteRaTrans.dll", CharSet = CharSet.Unicode)]
        internal static extern void GetCurrentBridaFenIntelligentNoiseReductionMode(ref int pIntelligentMode);

        /// <summary>
        /// Get microphone main mode, go through the registry.
        /// </summary>
        [DllImport("PriteRaTrans.dll", CharSet = CharSet.Unicode)]
        internal static extern void GetCurrentBridaFenMicrophoneMainMode(ref int pMainMode);

        /// <summary>
        /// Get peer noise reduction mode, go through the registry.
        /// </summary>
        [DllImport("PriteRaTrans.dll", CharSet = CharSet.Unicode)]
        internal static extern void GetCurrentBridaFenPeerNR(ref int pPeerNRMode);

        /// <summary>
        /// Set microphone mode, go through the registry.
        /// pMicrophoneMode: 1 : SILENT_SPACE, 2 : PURE_VOCAL, 3 : HD_FIDELITY
        /// </summary> 
        [DllImport("PriteRaTrans.dll", CharSet = CharSet.Unicode)]
        internal static extern void SetCurrentBridaFenMicrophoneMode(int pMicrophoneMode);

        /// <summary>
        /// Set intelligent mode, go through the registry.
        /// pIntelligentModeStatus: 1 : SILENT_SPACE, 2 : PURE_VOCAL
        /// </summary> 
        [DllImport("PriteRaTrans.dll", CharSet = CharSet.Unicode)]
        internal static extern void SetCurrentBridaFenIntelligentNoiseReductionMode(int pIntelligentModeStatus);

        /// <summary>
        /// Set microphone main mode, go through the registry.
        /// pMicrophoneMainMode: 0 : INTELLIGENT_NOISE_REDUCTION, 1 : HD_FIDELITY
        /// </summary> 
        [DllImport("PriteRaTrans.dll", CharSet = CharSet.Unicode)]
        internal static extern void SetCurrentBridaFenMicrophoneMainMode(int pMicrophoneMainMode);

        /// <summary>
        /// Set peer noise reduction mode, go through the registry.
        /// pPeerNRMode: 0 : Closed, 1 : Opened
        /// </summary> 
        [DllImport("PriteRaTrans.dll", CharSet = CharSet.Unicode)]
        internal static extern void SetCurrentBridaFenPeerNR(int pPeerNRMode);

        /// <summary>
        /// When false, the first peer NR state is derived from GetCurrentPeerNREnableStatus.
        /// </summary>
        [DllImport("PriteRaTrans.dll", CharSet = CharSet.Unicode)]
        internal static extern void GetIsBridaFenPeerNRExists(ref bool IsIDResult);

        /// <summary>
        /// When false, headset changes are ignored.
        /// </summary>
        [DllImport("PriteRaTrans.dll", CharSet = CharSet.Unicode)]
        internal static extern void GetIsHeadsetCaptureExists(ref bool IsIDResult);

        /// <summary>
        /// Expected to contain "PreTime:&lt;value&gt;," for GetIsCapture.
        /// </summary>
        [DllImport("PriteRaTrans.dll", CharSet = CharSet.Unicode)]
        internal static extern void GetCurrentPhoneCallingStatus(ref string pPhoneCallingStatus);

        /// <summary>
        /// 0 hides peer NR. When no peer value is saved, 1 starts it off and any other nonzero
        /// value starts it on.
        /// </summary>
        [DllImport("PriteRaTrans.dll", CharSet = CharSet.Unicode)]
        internal static extern void GetCurrentPeerNREnableStatus(ref int pPeerNREnableStatus);

        /// <summary>
        /// Get Power Save Mode Support Status
        /// 0--not supported, 1--supported
        /// </summary>
        /// <param name="flag"></param>
        [DllImport("PriteRaTrans.dll")]
        internal static extern void GetPowerSaveModeSupportStatus(ref int flag);

        /// <summary>
        /// Get power saving mode status.
        /// </summary>
        /// <param name="status"></param>
        [DllImport("PriteRaTrans.dll")]
        internal static extern void GetPowerSaveModeStatus(ref int status);

        /// <summary>
        /// The value is stored in the register for open BridaFen every time.
        /// </summary>
        /// <param name="pSilentSpaceStatus"></param>
        [DllImport("PriteRaTrans.dll", CharSet = CharSet.Unicode)]
        internal static extern void SetCurrentSilentSpaceStatus(int pSilentSpaceStatus);
    }
}
