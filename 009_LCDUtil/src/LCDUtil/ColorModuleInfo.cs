/*
 * Plain data holders for display colour features: feature support flags, eye-protection settings
 * with RGB-and-temperature entries, colour field modes with ICC file, 3x3 PCC matrix, gamma and
 * temperature gains, and natural-colour algorithm parameters. Fields are public and mutable; list
 * fields start empty, never null.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace LCDUtil
{
    public class FeatureSupportInfo
    {
        public bool isSupport;
        public bool isMultiUser;
        public bool isCheckDisplayerChange;
        public bool isSupportControlCenter;

        public FeatureSupportInfo()
        {
        }

        /// <summary>
        /// isSupportControlCenter is not set by this constructor and stays false.
        /// </summary>
        public FeatureSupportInfo(bool isSupport, bool isMultiUser, bool isCheckDisplayerChange)
        {
            this.isSupport = isSupport;
            this.isMultiUser = isMultiUser;
            this.isCheckDisplayerChange = isCheckDisplayerChange;
        }
    }

    public struct EyeProtectParamInfo
    {
        public double r;
        public double g;
        public double b;
        public double temperatureValue;
    }

    public class EyeProtectInfo
    {
        public string vendor;
        /// <summary>
        /// Stays TYPE_INVALID until a type is assigned.
        /// </summary>
        public EyeProtectType type = EyeProtectType.TYPE_INVALID;
        public bool isPriority;
        public double protectValue;
        public List<EyeProtectParamInfo> eyeProtectParamInfos = new List<EyeProtectParamInfo>();
    }

    /// <summary>
    /// Sequential layout keeps the nine doubles in declaration order, row by row from x11 to x33,
    /// for marshalling.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ColorFieldPccMatrix
    {
        public double x11;
        public double x12;
        public double x13;
        public double x21;
        public double x22;
        public double x23;
        public double x31;
        public double x32;
        public double x33;

        public string GetDescription()
        {
            // Prints the rows separated by semicolons, e.g. an identity matrix gives "
            // pccMatrix:[1,0,0;0,1,0;0,0,1]"; the numbers use the current culture's format.
            return string.Format(" pccMatrix:[{0},{1},{2};{3},{4},{5};{6},{7},{8}]", x11, x12, x13, x21, x22, x23, x31, x32, x33);
        }
    }

    public class ColorFieldModeInfo
    {
        public ColorFieldMode mode;
        public bool controlCenter;
        public bool menuShow;
        public string iccFile = "";
        public ColorFieldPccMatrix pccMatrix;
        public double gamma;
        public ColorFieldMode gamut;
        public double temper_r;
        public double temper_g;
        public double temper_b;
    }

    public class ColorFieldInfo
    {
        public List<ColorFieldModeInfo> colorFieldModeInfoList = new List<ColorFieldModeInfo>();
        /// <summary>
        /// SET_TYPE_BUTT and DEFAULT_MODE are the starting values until a configuration fills them;
        /// the path fields start as empty strings.
        /// </summary>
        public ColorFieldSetType colorFieldSetType = ColorFieldSetType.SET_TYPE_BUTT;
        public ColorFieldMode colorFieldDefaultMode = ColorFieldMode.DEFAULT_MODE;
        public ColorFieldMode colorFieldResetMode = ColorFieldMode.DEFAULT_MODE;
        public string iccCheckFilePath = "";
        public string threeLutBinFilePath = "";
        public string goldenFilePath = "";
        public bool usrDesignMode;
    }

    public struct AlgoParamInfo
    {
        public double r;
        public double g;
        public double b;
        public float lumaValue;
    }

    public class NatureColorInfo
    {
        public NATURECOLOR_MONITOR_TYPE MonitorType;
        public NATURECOLOR_EXECUTION_TYPE executionType;
        public int frameCount;
        public int frameTime;
        public int methodVersion;
        public float dimmingThreshold;
        public float minLuma;
        public float luminanceThreshold;
        public List<AlgoParamInfo> algParamList = new List<AlgoParamInfo>();
    }

    public class ResultCheck
    {
    }
}
