namespace Util.Tools {
  /// <summary>
  /// Default value is INTEL (0), not NONE; set NONE explicitly.
  /// </summary>
  public enum DISPLAY_TYPE {
    /// <summary>顯卡類型 -1: None</summary>
    DISPLAY_TYPE_NONE = -1,

    /// <summary>顯卡類型 0: INTEL</summary>
    DISPLAY_TYPE_INTEL = 0,

    /// <summary>顯卡類型 1: AMD</summary>
    DISPLAY_TYPE_AMD = 1,

    /// <summary>顯卡類型 2: QUALCOMM</summary>
    DISPLAY_TYPE_QUALCOMM = 2,
    /// <summary>
    /// Distinct from AMD, so AMD checks must test both.
    /// </summary>
    DISPLAY_TYPE_AMD_NEW = 3,

    DISPLAY_TYPE_NVIDIA = 4,

    DISPLAY_TYPE_INTEL_GAMUT = 5,
  }
}
