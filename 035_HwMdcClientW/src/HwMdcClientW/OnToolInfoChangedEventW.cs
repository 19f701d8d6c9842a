/*
 * Callback signature pairing a change kind with the MdcToolInfoW it describes.
 */
namespace HwMdcClientW
{
    public delegate void OnToolInfoChangedEvent(MdcToolNotifyTypeW notifyType, MdcToolInfoW toolInfo);
}
