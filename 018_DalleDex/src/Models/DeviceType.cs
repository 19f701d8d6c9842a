/*
 * Three device kinds, PC, phone and pad, valued 0 to 2 in that order.
 */
namespace TransferStation.Models
{
    public enum DeviceType
    {
        PC,
        PHONE,
        PAD
    }
}
