/*
 * Converts an x, y point and a radius to RGB gains: it builds a ColorTemperatureConfig and lets
 * ConfigApi fill a fresh RGBInfo passed by ref, then returns whatever the call left in it.
 */
using LCDUtil.CSharpAdapter;

namespace Util.Tools
{
    public class CoordinateChange
    {
        public static RGBInfo GetRGBGain(float x, float y, float radius)
        {
            ColorTemperatureConfig config = new ColorTemperatureConfig(x, y);
            RGBInfo rgb = new RGBInfo();
            ConfigApi.TransColorTemperatureConfigToRGB(ref config, radius, ref rgb);
            return rgb;
        }
    }
}
