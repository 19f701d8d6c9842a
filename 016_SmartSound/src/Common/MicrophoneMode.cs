namespace SmartSound.Common
{
    /// <summary>
    /// Stored microphone mode: 1 SILENT_SPACE, 2 PURE_VOCAL, 3 HD_FIDELITY.
    /// </summary>
    public enum MicrophoneMode
    {
        DEFAULT = 0,
        SILENT_SPACE,
        PURE_VOCAL,
        HD_FIDELITY
    }

    /// <summary>
    /// Stored microphone main mode: 0 INTELLIGENT_NOISE_REDUCTION, 1 HD_FIDELITY.
    /// </summary>
    public enum MicrophoneMainMode
    {
        INTELLIGENT_NOISE_REDUCTION = 0,
        HD_FIDELITY
    }
}
