/*
 * Defines the color-mode vocabulary: choices of gamut, gamma and white point, the color field
 * modes, an x/y point, UsrDesignInfoAll, which gathers one user design's settings and its ICC, 3D
 * LUT and gamma LUT file paths, and the ways a color field is set. Most of these enums use -1 as a
 * BUTT marker outside their real values.
 */
namespace LCDUtil
{
    public enum GamutMode
    {
        GAMUT_DEFAULT = 0,
        GAMUT_SRGB,
        GAMUT_P3,
        GAMUT_ADOBE,
        GAMUT_BT2020,
        GAMUT_EBU,
        GAMUT_SMPTEC,

        GAMUT_BUTT = -1,

        /// <summary>
        /// GAMUT_USER equals GAMUT_SMPTEC + 1 = 7, the next value after the built-in gamuts 0 to 6.
        /// </summary>
        GAMUT_USER = GAMUT_SMPTEC + 1,

    }

    public enum GammaMode
    {
        GAMMA_DEFAULT = 0,
        GAMMA_BT,
        GAMMA_PURE,

        GAMMA_BUTT = -1,
    }

    public enum WhitePointMode
    {
        WHITEPOINT_DEFAULT = 0,
        WHITEPOINT_D50,
        WHITEPOINT_D65,
        WHITEPOINT_DCI,
        WHITEPOINT_DESIGN,
       
        WHITEPOINT_BUTT = -1,
    }

    public enum ColorFieldMode
    {
        DEFAULT_MODE = 0,       // original data
        SRGB_MODE,
        P3_MODE,
        WEB_MODE,
        DIGITAL_MODE,
        PHOTO_MODE,
        DESIGN_MODE,
        EBOOK_MODE,
        HDTV_MODE,
        DIGITAL_D65_MODE,
        ADOBE_MODE,
        // for user customize
        USRDESIGN_MODE,

        MODE_BUTT = -1,

        /// <summary>
        /// INVALID shares -1 with MODE_BUTT, and USRDESIGN_MODE takes the value 11.
        /// </summary>
        INVALID = MODE_BUTT,
    }

    public struct ColorPoint
    {
        public double x;
        public double y;
    }

    /// <summary>
    /// White point and gamma are each held both as numbers (whitePoint, gamma) and as strings
    /// (whitePointXStr/YStr, gammaStr); nothing here keeps the two forms in step.
    /// </summary>
    public struct UsrDesignInfoAll
    {
        /* for ini file */
        public double SerialNum;              /* serial number (in CreateNewUsrDesignName) */
        public ColorFieldMode mode;
        public string description;

        /* for register */
        public string id;                     /* UUID */
        public string modeName;

        public GamutMode gamut;

        public WhitePointMode whitePointMode;
        public ColorPoint whitePoint;
        public string whitePointXStr;
        public string whitePointYStr;

        public GammaMode gammaMode;
        public double gamma;
        public string gammaStr;

        /* path to save icc(included 3dlut) */
        public string iccFilePath;
        public string threeDLUTFilePath;    /* path to save 3dlut inside icc */
        public string gammaLUTFilePath;     /* path to save gammalut inside icc */
    }
    public enum ColorFieldSetType
    {
        SET_TYPE_DDCCI = 0,
        SET_TYPE_3DLUT,
        SET_TYPE_PCC,
        SET_TYPE_3DLUT_GAMMA,
        /// <summary>
        /// This BUTT is 4, one past the last real kind, unlike the -1 BUTT values elsewhere in this
        /// file.
        /// </summary>
        SET_TYPE_BUTT
    }

}
