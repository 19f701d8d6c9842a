/*
 * Delegate types for the notices of the multi-device client: tool state, accessory cards added,
 * removed, changed in status or switched, devices found, lost, changing state or failing to
 * connect, feature state, service state, and UI show, exit, position, soft-bus and suspend events.
 */
namespace HwMdcClientW
{
    public delegate void OnToolStateChangedEvent(ToolStateW state);

    public delegate void DeviceCardAddEvent(MdcAccessoriesCardDataInfoW newCardInfo);

    public delegate void DeviceCardRemoveEvent(string cardId);

    public delegate void DeviceCardStatusEvent(MdcCardStatusW cardStatus);

    public delegate void DeviceCardSwitchEvent(MdcCardSwitchW cardSwitch);

    public delegate void OnDeviceFindEvent(MdcDeviceW dev);

    public delegate void OnDeviveLostEvent(string devId);

    /// <summary>
    /// Gets the device id and its new state, not a device object as OnDeviceFindEvent does.
    /// </summary>
    public delegate void OnDevStateChangedEvent(string devId, DeviceStateW state);

    public delegate void OnDevConnFailedEvent(string devId);

    public delegate void OnFeatureStateChangedEvent(string devId, DevFeatureStateInfoW info);

    public delegate void OnMdcServerStateChanged(bool isWork);

    public delegate void OnMdcUIShowEvent(string position, bool uiVisible);

    public delegate void OnMdcUIExitEvent();

    public delegate void OnMdcUIPosChangedEvent(string position);

    public delegate void OnMdcUISoftBusOccupiedEvent();

    public delegate void OnRecvSuspendEvent(string suspendEvent);

    public delegate void OnOpenSuperDeviceEvent();
}
