/*
 * Gives managed callers access to the MDC service. MDCUtilsW offers static capability queries and
 * data reports, and each one reaches the service through its own Connect(IntPtr.Zero) call. The
 * plain data classes carry device, feature and tool state through getters and setters that store
 * whatever they are given. The three wrapper classes each hold an IMdcClient and register
 * themselves with AddListener in their constructor. They expose events whose raise_ methods
 * deliver callbacks to subscribers, and they call their teardown helper only from Dispose(true).
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace HwMdcClientW
{
    /// <summary>
    /// Keeps no state of its own. Because nothing is cached here, two calls to the same query can
    /// return different values if the service's answer changes between them.
    /// </summary>
    public class MDCUtilsW
    {
        public static bool IsSupportRecord()
        {
            // Forwards to the service; the result depends entirely on the service side.
            return MdcCore.MdcService.Connect(IntPtr.Zero).GetCapability("Record");
        }

        /// <summary>
        /// Returns the service's device type code unchanged as a byte; nothing in this class
        /// interprets the value.
        /// </summary>
        public static byte GetDeviceType()
        {
            return MdcCore.MdcService.Connect(IntPtr.Zero).GetDeviceType();
        }

        public static bool IsSupportAcrylic()
        {
            // Each capability check passes a fixed name string to GetCapability, so changing a
            // string changes which capability is queried.
            return MdcCore.MdcService.Connect(IntPtr.Zero).GetCapability("Acrylic");
        }

        public static bool IsSupportDistributedCommunication()
        {
            return MdcCore.MdcService.Connect(IntPtr.Zero).GetCapability("DistributedCommunication");
        }

        public static bool IsChinaPC()
        {
            return MdcCore.MdcService.Connect(IntPtr.Zero).GetCapability("ChinaPC");
        }

        /// <summary>
        /// The user interface language of this machine, as "xx-YY".
        /// </summary>
        public static string GetCurrentLanguage()
        {
            // Read on every call from the current thread's UI culture, so a change to that culture
            // on the thread shows up the next time this is called.
            return System.Globalization.CultureInfo.CurrentUICulture.Name;
        }

        public static void DataReport(string id, string key, string value)
        {
            // Sends a single key and value under the report id.
            MdcCore.MdcService.Connect(IntPtr.Zero).DataReport(id, key, value);
        }

        public static void DataReportTwoValues(string id, string key, string value, string key2, string value2)
        {
            // Keys and values are paired in argument order, key with value and key2 with value2,
            // and passed to the five-argument DataReport overload.
            MdcCore.MdcService.Connect(IntPtr.Zero).DataReport(id, key, value, key2, value2);
        }

        public static void DataReportThreeValues(string id, string key, string value, string key2, string value2, string key3, string value3)
        {
            // The id comes first, followed by three key and value pairs, all forwarded in the same
            // order to the seven-argument overload.
            MdcCore.MdcService.Connect(IntPtr.Zero).DataReport(id, key, value, key2, value2, key3, value3);
        }
    }
    /// <summary>
    /// Mutable record of one feature, its state and an extension string. MdcDeviceW's feature map
    /// holds instances of it as values, keyed by the feature.
    /// </summary>
    public class DevFeatureStateInfoW : IDisposable
    {
        private DevFeatureW feature;
        private FeatureStateW state;
        private string featureExtInfo;

        public DevFeatureW GetDevFeature() { return feature; }
        public FeatureStateW GetFeatureState() { return state; }
        public string GetExtInfo() { return featureExtInfo; }
        public void SetDevFeature(DevFeatureW featureId) { feature = featureId; }
        public void SetFeatureState(FeatureStateW feaState) { state = feaState; }
        public void SetExtInfo(string value) { featureExtInfo = value; }

        /// <summary>
        /// Stores the arguments as given, so a null extension string stays null.
        /// </summary>
        public DevFeatureStateInfoW(DevFeatureW featureId, FeatureStateW feaState, string value)
        {
            featureExtInfo = value;
            state = feaState;
            feature = featureId;
        }

        /// <summary>
        /// The body is empty, so Dispose here only suppresses finalization. A subclass can override
        /// this method to release resources of its own.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    public class DeviceInfoW : IDisposable
    {
        private string devId;

        private string modelId;

        private string subModelId;

        private string hwAccountHash;

        private DeviceTypeW devType;

        private string devName;

        private string bluetoothAddr;

        private string bleAddr;

        private string pictureId;

        public string GetDevId() { return devId; }

        public string GethwAccountHash() { return hwAccountHash; }

        public DeviceTypeW GetDevType() { return devType; }

        public string GetDevName() { return devName; }

        public string GetBluetoothAddr() { return bluetoothAddr; }

        public string GetBleAddr() { return bleAddr; }

        public string GetPictureId() { return pictureId; }

        public void SetDevId(string id) { devId = id; }

        public void SethwAccountHash(string accHash) { hwAccountHash = accHash; }

        public void SetDevType(DeviceTypeW devTy) { devType = devTy; }

        public void SetDevName(string deviceName) { devName = deviceName; }

        public void SetBluetoothAddr(string btAddr) { bluetoothAddr = btAddr; }

        public void SetBleAddr(string bleAdr) { bleAddr = bleAdr; }

        public void SetPictureId(string picId) { pictureId = picId; }

        /// <summary>
        /// Leaves every field at its default. All strings read as null and devType reads as the
        /// enum default until the setters are called.
        /// </summary>
        public DeviceInfoW() { }

        /// <summary>
        /// Empty like the other data classes, so disposing an instance releases nothing beyond
        /// suppressing finalization.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    public class MdcDeviceW : IDisposable
    {
        /// <summary>
        /// devBaseInfo holds the identity fields. The remaining fields track the connection, trust,
        /// version and feature state recorded for that device.
        /// </summary>
        private DeviceInfoW devBaseInfo;
        private DeviceStateW devState;
        private DevTrustStateW trustState;
        private VersionCapabilityInfoW versionCapability;
        private List<DevFeatureW> supportFeatures;
        private Dictionary<DevFeatureW, DevFeatureStateInfoW> featureInfoMap;
        private string mdcDevExtInfo;
        /// <summary>
        /// Typed as ValueType, so any struct is stored boxed, and callers must cast it back to the
        /// exact struct type they expect. It is not set in the constructor and reads null until
        /// SetPeerVersion is called.
        /// </summary>
        private ValueType peerVersion;
        private DevConnStateW connState;

        public DeviceInfoW GetDevBaseInfo() { return devBaseInfo; }

        public DevConnStateW GetConnState() { return connState; }

        public void SetConnState(DevConnStateW state) { connState = state; }

        public DeviceStateW GetDevState() { return devState; }

        public DevTrustStateW GetTrustState() { return trustState; }

        public VersionCapabilityInfoW GetVersionCapability() { return versionCapability; }

        /// <summary>
        /// Returns the stored list itself rather than a copy. Edits a caller makes to it change
        /// this device's list, and the result is null until SetSupportFeatures is called.
        /// </summary>
        public List<DevFeatureW> GetSupportFeatures() { return supportFeatures; }

        public Dictionary<DevFeatureW, DevFeatureStateInfoW> GetFeatureInfoMap() { return featureInfoMap; }

        public string GetExtInfo() { return mdcDevExtInfo; }

        public ValueType GetPeerVersion() { return peerVersion; }

        public void SetDevBaseInfo(DeviceInfoW devInfo) { devBaseInfo = devInfo; }

        public void SetDevState(DeviceStateW conSta) { devState = conSta; }

        public void SetTrustState(DevTrustStateW trustSta) { trustState = trustSta; }

        public void SetVersionCapability(VersionCapabilityInfoW versionCap) { versionCapability = versionCap; }

        public void SetSupportFeatures(List<DevFeatureW> devFeatureList) { supportFeatures = devFeatureList; }

        public void SetFeatureInfoMap(Dictionary<DevFeatureW, DevFeatureStateInfoW> feaMap) { featureInfoMap = feaMap; }

        public void SetExtInfo(string extInfo) { mdcDevExtInfo = extInfo; }

        public void SetPeerVersion(ValueType peerVersion) { this.peerVersion = peerVersion; }

        public MdcDeviceW()
        {
            // A new device starts disconnected in both state fields, untrusted and with default
            // capability. Both collections are null and the extension string is empty rather than
            // null, so callers must check the list and the map for null before iterating them.
            devBaseInfo = null;
            devState = DeviceStateW.DEV_STATE_DISCONNECTED;
            connState = DevConnStateW.CONN_STATE_DISCONNECTED;
            trustState = DevTrustStateW.DEV_TRUST_STATE_NO;
            versionCapability = VersionCapabilityInfoW.CAPABILITY_DEFAULT;
            supportFeatures = null;
            featureInfoMap = null;
            mdcDevExtInfo = "";
        }

        /// <summary>
        /// No resources are released here, so Dispose has nothing to do beyond suppressing
        /// finalization.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    public class ToolStateW : IDisposable
    {
        private bool isSelected;
        private bool isEnable;
        private bool isVisible;
        private int extState;
        private string featureId;

        public bool GetIsSelected() { return isSelected; }

        public bool GetIsEnable() { return isEnable; }

        public bool GetIsVisible() { return isVisible; }

        public int GetExtState() { return extState; }

        public string GetFeatureId() { return featureId; }

        public void SetIsSelected(bool selectState) { isSelected = selectState; }

        public void SetIsEnable(bool enableState) { isEnable = enableState; }

        public void SetIsVisible(bool visibleState) { isVisible = visibleState; }

        public void SetExtState(int extSta) { extState = extSta; }

        public void SetFeatureId(string toolId) { featureId = toolId; }

        /// <summary>
        /// A fresh tool state is enabled and visible but not selected, with extState 0. featureId
        /// is not set here, so it stays null until SetFeatureId is called.
        /// </summary>
        public ToolStateW()
        {
            isSelected = false;
            isEnable = true;
            isVisible = true;
            extState = 0;
        }

        /// <summary>
        /// Empty, so disposing a tool state has no effect beyond suppressing finalization.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    public partial class ZalneLioWraper : IDisposable
    {
        /// <summary>
        /// The client comes from the constructor's caller. toolfFeatureId is the same tool id that
        /// is passed to AddListener.
        /// </summary>
        private MdcCore.IMdcClient mdcClient;
        private string toolfFeatureId;
        private OnToolStateChangedEvent onToolStateChangedEvent;

        public event OnToolStateChangedEvent onToolStateEvent
        {
            add
            {
                // Delegate.Combine appends to the invocation list, so adding the same handler
                // twice makes it run twice on each raise. Delegate.Remove drops the last
                // occurrence of a handler and leaves the list unchanged if the handler is not in
                // it.
                onToolStateChangedEvent = (OnToolStateChangedEvent)Delegate.Combine(onToolStateChangedEvent, value);
            }
            remove
            {
                onToolStateChangedEvent = (OnToolStateChangedEvent)Delegate.Remove(onToolStateChangedEvent, value);
            }
        }

        [SpecialName]
        public void raise_onToolStateEvent(ToolStateW state)
        {
            // With no subscribers the field is null and the call does nothing. Otherwise handlers
            // run synchronously in the order they were added, and an exception thrown by one of
            // them skips the rest and propagates to the caller.
            if (onToolStateChangedEvent != null)
            {
                onToolStateChangedEvent(state);
            }
        }

        /// <summary>
        /// Takes the service client and registers itself as its listener for this tool.
        /// </summary>
        internal ZalneLioWraper(string toolId, MdcCore.IMdcClient client)
        {
            mdcClient = null;
            toolfFeatureId = null;
            onToolStateChangedEvent = null;
            toolfFeatureId = toolId;
            mdcClient = client;
            // Registration comes last, after the tool id and client are stored, so a callback
            // arriving through the listener finds both fields set. A null client throws at this
            // call after the fields have already been assigned.
            mdcClient.AddListener(this, toolId);
        }

        /// <summary>
        /// Release runs only on an explicit Dispose. No finalizer is declared, so an instance that
        /// is never disposed stays registered with the service.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                crv();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    public partial class HwMdcDevMgrWraper : IDisposable
    {
        /// <summary>
        /// Each of these five handler fields backs one device event below, and the constructor sets
        /// all of them to null.
        /// </summary>
        private MdcCore.IMdcClient mdcClient;
        private OnDeviceFindEvent onDevFindEvent;
        private OnDeviveLostEvent onDevLostEvent;
        private OnDevStateChangedEvent onDevStateChanged;
        private OnDevConnFailedEvent onDevConnFailedEvent;
        private OnFeatureStateChangedEvent onFeatureStateChanged;

        public int QueryDevByType(DeviceTypeW type, List<MdcDeviceW> outDevs)
        {
            return 0;
        }

        public int GetAllDevs(List<MdcDeviceW> outDevs)
        {
            return 0;
        }

        public int QueryDevInfo(string devId, MdcDeviceW devInfo)
        {
            return 0;
        }

        public event OnDeviceFindEvent OnDevFindEvent
        {
            add
            {
                onDevFindEvent = (OnDeviceFindEvent)Delegate.Combine(onDevFindEvent, value);
            }
            remove
            {
                onDevFindEvent = (OnDeviceFindEvent)Delegate.Remove(onDevFindEvent, value);
            }
        }

        [SpecialName]
        public void raise_OnDevFindEvent(MdcDeviceW dev)
        {
            if (onDevFindEvent != null)
            {
                // Every subscriber receives the same device instance, so a change made by one
                // handler is visible to the handlers that run after it.
                onDevFindEvent(dev);
            }
        }

        public event OnDeviveLostEvent OnDevLostEvent
        {
            add
            {
                onDevLostEvent = (OnDeviveLostEvent)Delegate.Combine(onDevLostEvent, value);
            }
            remove
            {
                onDevLostEvent = (OnDeviveLostEvent)Delegate.Remove(onDevLostEvent, value);
            }
        }

        [SpecialName]
        public void raise_OnDevLostEvent(string id)
        {
            // Subscribers receive only the device id here, not a device object.
            if (onDevLostEvent != null)
            {
                onDevLostEvent(id);
            }
        }

        public event OnDevStateChangedEvent OnDevStateChanged
        {
            add
            {
                onDevStateChanged = (OnDevStateChangedEvent)Delegate.Combine(onDevStateChanged, value);
            }
            remove
            {
                onDevStateChanged = (OnDevStateChangedEvent)Delegate.Remove(onDevStateChanged, value);
            }
        }

        [SpecialName]
        public void raise_OnDevStateChanged(string devId, DeviceStateW state)
        {
            if (onDevStateChanged != null)
            {
                onDevStateChanged(devId, state);
            }
        }

        public event OnDevConnFailedEvent OnDevConnFailed
        {
            add
            {
                onDevConnFailedEvent = (OnDevConnFailedEvent)Delegate.Combine(onDevConnFailedEvent, value);
            }
            remove
            {
                onDevConnFailedEvent = (OnDevConnFailedEvent)Delegate.Remove(onDevConnFailedEvent, value);
            }
        }

        [SpecialName]
        public void raise_OnDevConnFailed(string devId)
        {
            if (onDevConnFailedEvent != null)
            {
                onDevConnFailedEvent(devId);
            }
        }

        public event OnFeatureStateChangedEvent OnFeatureStateChanged
        {
            add
            {
                onFeatureStateChanged = (OnFeatureStateChangedEvent)Delegate.Combine(onFeatureStateChanged, value);
            }
            remove
            {
                onFeatureStateChanged = (OnFeatureStateChangedEvent)Delegate.Remove(onFeatureStateChanged, value);
            }
        }

        [SpecialName]
        public void raise_OnFeatureStateChanged(string devId, DevFeatureStateInfoW info)
        {
            if (onFeatureStateChanged != null)
            {
                // Passes the device id together with the feature state object as given, so all
                // handlers share that one instance.
                onFeatureStateChanged(devId, info);
            }
        }

        /// <summary>
        /// Stores the service client as given and registers itself as its device listener.
        /// </summary>
        internal HwMdcDevMgrWraper(MdcCore.IMdcClient client)
        {
            // Every handler field is reset before the client is stored. Registration passes null
            // as the id, unlike the tool wrapper, which passes its tool id.
            mdcClient = null;
            onDevFindEvent = null;
            onDevLostEvent = null;
            onDevStateChanged = null;
            onDevConnFailedEvent = null;
            onFeatureStateChanged = null;
            onDevConnStateChanged = null;
            mdcClient = client;
            mdcClient.AddListener(this, null);
        }

        /// <summary>
        /// Releases the service registration only when disposing is true; repeated Dispose calls
        /// pass straight through to crw.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                crw();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    public partial class HwMdcClientWraper : IDisposable
    {

        /// <summary>
        /// Each private delegate backs one public event below, and all of them are set to null in
        /// the constructor.
        /// </summary>
        private MdcCore.IMdcClient mdcClient;
        private OnMdcServerStateChanged onMdcServerChanged;
        private OnMdcUIShowEvent onMdcUiShowEvent;
        private OnMdcUIExitEvent onMdcUIExitEvent;
        private OnMdcUIPosChangedEvent onMdcUIPosChangedEvent;
        private OnMdcUISoftBusOccupiedEvent onMdcUISoftBusOccupiedEvent;
        private OnRecvSuspendEvent onRecvSuspendEvent;
        private OnOpenSuperDeviceEvent onOpenSuperDeviceEvent;

        public event OnMdcServerStateChanged OnMdcServiceStateChanged
        {
            add
            {
                onMdcServerChanged = (OnMdcServerStateChanged)Delegate.Combine(onMdcServerChanged, value);
            }
            remove
            {
                onMdcServerChanged = (OnMdcServerStateChanged)Delegate.Remove(onMdcServerChanged, value);
            }
        }

        /// <summary>
        /// The bool parameter is marshaled as a single byte when this method is called through
        /// interop, where zero means false and any other value means true.
        /// </summary>
        [SpecialName]
        public void raise_OnMdcServiceStateChanged([MarshalAs(UnmanagedType.U1)] bool isWork)
        {
            if (onMdcServerChanged != null)
            {
                onMdcServerChanged(isWork);
            }
        }

        public event OnMdcUIShowEvent OnMdcUIShowEventNotify
        {
            add
            {
                onMdcUiShowEvent = (OnMdcUIShowEvent)Delegate.Combine(onMdcUiShowEvent, value);
            }
            remove
            {
                onMdcUiShowEvent = (OnMdcUIShowEvent)Delegate.Remove(onMdcUiShowEvent, value);
            }
        }

        [SpecialName]
        public void raise_OnMdcUIShowEventNotify(string position, [MarshalAs(UnmanagedType.U1)] bool uiVisible)
        {
            // Handlers get the position string and the visibility flag together in a single call.
            if (onMdcUiShowEvent != null)
            {
                onMdcUiShowEvent(position, uiVisible);
            }
        }

        public event OnMdcUIPosChangedEvent OnMdcUIPosChangedEventNotify
        {
            add
            {
                onMdcUIPosChangedEvent = (OnMdcUIPosChangedEvent)Delegate.Combine(onMdcUIPosChangedEvent, value);
            }
            remove
            {
                onMdcUIPosChangedEvent = (OnMdcUIPosChangedEvent)Delegate.Remove(onMdcUIPosChangedEvent, value);
            }
        }

        [SpecialName]
        public void raise_OnMdcUIPosChangedEventNotify(string position)
        {
            if (onMdcUIPosChangedEvent != null)
            {
                onMdcUIPosChangedEvent(position);
            }
        }

        public event OnMdcUIExitEvent OnMdcUIExitEventNotify
        {
            add
            {
                onMdcUIExitEvent = (OnMdcUIExitEvent)Delegate.Combine(onMdcUIExitEvent, value);
            }
            remove
            {
                onMdcUIExitEvent = (OnMdcUIExitEvent)Delegate.Remove(onMdcUIExitEvent, value);
            }
        }

        [SpecialName]
        public void raise_OnMdcUIExitEventNotify()
        {
            // Takes no arguments, so subscribers learn only that the UI exited and nothing more.
            if (onMdcUIExitEvent != null)
            {
                onMdcUIExitEvent();
            }
        }

        public event OnMdcUISoftBusOccupiedEvent OnMdcUISoftBusOccupiedEventNotify
        {
            add
            {
                onMdcUISoftBusOccupiedEvent = (OnMdcUISoftBusOccupiedEvent)Delegate.Combine(onMdcUISoftBusOccupiedEvent, value);
            }
            remove
            {
                onMdcUISoftBusOccupiedEvent = (OnMdcUISoftBusOccupiedEvent)Delegate.Remove(onMdcUISoftBusOccupiedEvent, value);
            }
        }

        [SpecialName]
        public void raise_OnMdcUISoftBusOccupiedEventNotify()
        {
            if (onMdcUISoftBusOccupiedEvent != null)
            {
                onMdcUISoftBusOccupiedEvent();
            }
        }

        public event OnRecvSuspendEvent OnRecvSuspendEventNotify
        {
            add
            {
                onRecvSuspendEvent = (OnRecvSuspendEvent)Delegate.Combine(onRecvSuspendEvent, value);
            }
            remove
            {
                onRecvSuspendEvent = (OnRecvSuspendEvent)Delegate.Remove(onRecvSuspendEvent, value);
            }
        }

        [SpecialName]
        public void raise_OnRecvSuspendEventNotify(string suspendEvent)
        {
            // The suspend event arrives as a string and is handed to subscribers without being
            // parsed.
            if (onRecvSuspendEvent != null)
            {
                onRecvSuspendEvent(suspendEvent);
            }
        }

        public event OnOpenSuperDeviceEvent OnOpenSuperDeviceEventNotify
        {
            add
            {
                onOpenSuperDeviceEvent = (OnOpenSuperDeviceEvent)Delegate.Combine(onOpenSuperDeviceEvent, value);
            }
            remove
            {
                onOpenSuperDeviceEvent = (OnOpenSuperDeviceEvent)Delegate.Remove(onOpenSuperDeviceEvent, value);
            }
        }

        [SpecialName]
        public void raise_OnOpenSuperDeviceEventNotify()
        {
            if (onOpenSuperDeviceEvent != null)
            {
                onOpenSuperDeviceEvent();
            }
        }

        /// <summary>
        /// Holds the service client, which every proxy created here shares, and registers itself
        /// as its service listener until Dispose.
        /// </summary>
        internal HwMdcClientWraper(MdcCore.IMdcClient client)
        {
            // Clears every handler field, then stores the client and registers with a null id,
            // following the same order as the device manager wrapper. This way, callbacks that
            // arrive after registration find the client already set.
            mdcClient = null;
            onMdcServerChanged = null;
            onMdcUiShowEvent = null;
            onMdcUIExitEvent = null;
            onMdcUIPosChangedEvent = null;
            onMdcUISoftBusOccupiedEvent = null;
            onRecvSuspendEvent = null;
            onOpenSuperDeviceEvent = null;
            onOpenUIEvent = null;
            mdcClient = client;
            mdcClient.AddListener(this, null);
        }

        /// <summary>
        /// Teardown runs only on an explicit Dispose, and no finalizer backs it up.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                cry();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
