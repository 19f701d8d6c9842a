/*
 * Reuses the I2C tuning-mode switching unchanged and adds no members of its own.
 */
namespace DevInterface
{
    public class TuningTool_V6_HID : TuningTool_V6_I2C
    {
    }
}
