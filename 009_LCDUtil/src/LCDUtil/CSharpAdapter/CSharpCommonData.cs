/*
 * Plain data shapes shared across the adapter: a feature's switch status with its fusion info, RGB
 * triples, a cct-tagged RGB item, and the color-type and display-type enums.
 */
namespace LCDUtil.CSharpAdapter
{
    public struct FeatureInfo
    {
        public SwitchT status;
        public ColorTemperature3DInfo fusionInfo;
    }

    public struct RGBInfo
    {
        public double r;
        public double g;
        public double b;
    }

    public enum EColorType
    {
        COLOR_TYPE_DEFAULT = 0,
        COLOR_TYPE_WARM,
        COLOR_TYPE_COLD,

        /// <summary>
        /// INVALID sits at 255, apart from the sequential values 0 to 2, so it still fits in a
        /// byte.
        /// </summary>
        COLOR_TYPE_INVALID = 255,
    };

    public struct AlgoItem
    {
        public float cct;
        public double r;
        public double g;
        public double b;
    };
    public enum DISPLAY_TYPE
    {
        DISPLAY_TYPE_NONE = -1,
        DISPLAY_TYPE_INTEL = 0,
        DISPLAY_TYPE_AMD,
        DISPLAY_TYPE_QUALCOMM,
        DISPLAY_TYPE_AMD_NEW,
    };
}
