/*
 * Casts BasicApi's DisplayType number straight to the DISPLAY_TYPE enum, so an unknown number
 * passes through as an unnamed enum value.
 */
using LCDUtil.CSharpAdapter;
using DISPLAY_TYPE = Util.Tools.DISPLAY_TYPE;

namespace LCDUtil.TriggerTask
{
    public class DisplayQuery
    {
        public static DISPLAY_TYPE GetDisplayType()
        {
            return (DISPLAY_TYPE)BasicApi.DisplayType;
        }
    }
}
