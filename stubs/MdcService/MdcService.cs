// Stand-in for the multi-device (MDC) service and its client library: the service on this PC that finds, connects and commands other devices (phones, pads, screens, accessory cards) and runs the PC tools. Compiled into HwMdcClientW; its settings are environment variables (see MDC_SERVICE_* below).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using HwMdcClientW;

namespace MdcCore
{
    /// <summary>
    /// One service for the machine. Settings: MDC_SERVICE_CLAUSE_AGREED ("1" once the user agreed to
    /// the terms; unset means not agreed), MDC_SERVICE_DEVICES
    /// ("devId,name,type[,feature|feature[,versionCapability]];..." with DeviceTypeW, DevFeatureW and
    /// VersionCapabilityInfoW names or numbers), MDC_SERVICE_CARDS
    /// ("serialNumber,modelId,name,status,imagePath;..."), MDC_SERVICE_TOOLS
    /// ("toolId,name,position,normalImagePath,enabledImagePath;..."), MDC_SERVICE_SUPPORT (comma list
    /// of Record, Acrylic, DistributedCommunication, ChinaPC, PcHotSpot) and MDC_SERVICE_PC_TYPE (a byte).
    /// Notices reach the wrappers in order on the service's own thread.
    /// </summary>
    internal sealed class MdcService : IMdcClient
    {
        private const int MDC_OK = 0;
        private const int MDC_COMMON_ERR_INPUT_NULL = 1;
        private const int MDC_COMMON_ERR_OBJ_NOT_EXIST = 3;

        private static readonly object instanceLock = new object();
        private static MdcService instance;

        private readonly object stateLock = new object();
        private readonly List<KeyValuePair<object, string>> listeners = new List<KeyValuePair<object, string>>();
        private readonly Dictionary<string, MdcDeviceW> devices = new Dictionary<string, MdcDeviceW>();
        private readonly Dictionary<string, bool> toolSelected = new Dictionary<string, bool>();
        private readonly HashSet<string> clickedCards = new HashSet<string>();
        private readonly Dictionary<string, string[]> knownCards = new Dictionary<string, string[]>();
        private readonly BlockingCollection<Action> notices = new BlockingCollection<Action>();
        private readonly string clickStartTime;
        private bool hwMdcCenterOpen;

        private MdcService()
        {
            clickStartTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            Entries("CARDS").ForEach(fields => knownCards[fields[0]] = fields);
            Thread thread = new Thread(() =>
            {
                foreach (Action notice in notices.GetConsumingEnumerable())
                {
                    try
                    {
                        notice();
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine("[MdcService] listener failed: " + e);
                    }
                }
            });
            thread.IsBackground = true;
            thread.Name = "MdcService";
            thread.Start();
        }

        internal static IMdcClient Connect(IntPtr owner)
        {
            lock (instanceLock)
            {
                if (instance == null)
                {
                    instance = new MdcService();
                }
                return instance;
            }
        }

        public void AddListener(object wraper, string toolId)
        {
            lock (stateLock)
            {
                listeners.Add(new KeyValuePair<object, string>(wraper, toolId));
                if (toolId != null && !toolSelected.ContainsKey(toolId))
                {
                    toolSelected[toolId] = false;
                }
            }
        }

        public void RemoveListener(object wraper)
        {
            lock (stateLock)
            {
                listeners.RemoveAll(l => l.Key == wraper);
            }
        }

        public bool GetMdcServiceState()
        {
            return true;
        }

        public bool GetHwMdcCenterState()
        {
            lock (stateLock)
            {
                return hwMdcCenterOpen;
            }
        }

        public bool GetClauseStatus()
        {
            string agreed = Setting("CLAUSE_AGREED");
            return agreed == "1" || string.Equals(agreed, "true", StringComparison.OrdinalIgnoreCase);
        }

        public bool GetPcHotSpotStatus()
        {
            return GetCapability("PcHotSpot");
        }

        public string GetClickStartTime()
        {
            return clickStartTime;
        }

        public void Launch(string action, params string[] args)
        {
            Trace.WriteLine("[MdcService] launch " + action + " " + string.Join(" ", args));
            if (action == "HwMdcCenter")
            {
                lock (stateLock)
                {
                    hwMdcCenterOpen = true;
                }
            }
        }

        /// <summary>
        /// Every device of the setting is reported found; a known device that left the setting is
        /// reported lost.
        /// </summary>
        public int StartFindDev(string findType)
        {
            List<MdcDeviceW> found = new List<MdcDeviceW>();
            List<string> lost;
            lock (stateLock)
            {
                foreach (string[] fields in Entries("DEVICES"))
                {
                    MdcDeviceW dev;
                    if (!devices.TryGetValue(fields[0], out dev))
                    {
                        dev = NewDevice(fields);
                        devices[fields[0]] = dev;
                    }
                    found.Add(dev);
                }
                lost = devices.Keys.Where(id => !found.Any(d => d.GetDevBaseInfo().GetDevId() == id)).ToList();
                lost.ForEach(id => devices.Remove(id));
            }
            Notify<HwMdcDevMgrWraper>(w =>
            {
                lost.ForEach(w.raise_OnDevLostEvent);
                found.ForEach(w.raise_OnDevFindEvent);
            });
            return MDC_OK;
        }

        public int StopFindDev(string findType)
        {
            return MDC_OK;
        }

        public int ConnectDev(string devId)
        {
            MdcDeviceW dev = FindDevice(devId);
            if (dev == null)
            {
                Notify<HwMdcDevMgrWraper>(w => w.raise_OnDevConnFailed(devId));
                return MDC_COMMON_ERR_OBJ_NOT_EXIST;
            }
            ChangeConnState(dev, DevConnStateW.CONN_STATE_CONNECTING, DeviceStateW.DEVICE_CONNECTING);
            ChangeConnState(dev, DevConnStateW.CONN_STATE_CONNECTED, DeviceStateW.DEVICE_CONNECTED);
            return MDC_OK;
        }

        public int DisconnectDev(string devId)
        {
            MdcDeviceW dev = FindDevice(devId);
            if (dev == null)
            {
                return MDC_COMMON_ERR_OBJ_NOT_EXIST;
            }
            ChangeConnState(dev, DevConnStateW.CONN_STATE_DISCONNECTING, DeviceStateW.DEVICE_DISCONNECTING);
            ChangeConnState(dev, DevConnStateW.CONN_STATE_DISCONNECTED, DeviceStateW.DEV_STATE_DISCONNECTED);
            return MDC_OK;
        }

        /// <summary>
        /// The feature takes the state the request names, and that state is reported back.
        /// </summary>
        public int SetFeature(string devId, DevFeatureStateInfoW info, bool enable)
        {
            if (info == null)
            {
                return MDC_COMMON_ERR_INPUT_NULL;
            }
            MdcDeviceW dev = FindDevice(devId);
            if (dev == null)
            {
                return MDC_COMMON_ERR_OBJ_NOT_EXIST;
            }
            DevFeatureStateInfoW state = new DevFeatureStateInfoW(info.GetDevFeature(), info.GetFeatureState(), info.GetExtInfo());
            ChangeDevState(dev, enable ? DeviceStateW.DEVICE_ENABLING : DeviceStateW.DEVICE_DISABLING);
            lock (stateLock)
            {
                dev.GetFeatureInfoMap()[state.GetDevFeature()] = state;
            }
            Notify<HwMdcDevMgrWraper>(w => w.raise_OnFeatureStateChanged(devId, state));
            ChangeDevState(dev, enable ? DeviceStateW.DEVICE_ENABLED : DeviceStateW.DEVICE_CONNECTED);
            return MDC_OK;
        }

        public int GetAllDeviceCard(List<MdcAccessoriesCardDataInfoW> cards)
        {
            if (cards == null)
            {
                return MDC_COMMON_ERR_INPUT_NULL;
            }
            List<string[]> current = ReadCards();
            lock (stateLock)
            {
                cards.AddRange(current.Select(NewCard));
            }
            return MDC_OK;
        }

        /// <summary>
        /// Any operation on a card marks it clicked.
        /// </summary>
        public int HandleDevCardOperation(string modelId, string cardId, CardActCodeW actCode)
        {
            if (!ReadCards().Any(fields => fields[0] == cardId && Field(fields, 1) == modelId))
            {
                return MDC_COMMON_ERR_OBJ_NOT_EXIST;
            }
            Trace.WriteLine("[MdcService] card " + cardId + " " + actCode);
            lock (stateLock)
            {
                clickedCards.Add(cardId);
            }
            return MDC_OK;
        }

        /// <summary>
        /// Every tool of the setting is reported with its current state.
        /// </summary>
        public void GetToolInfo(object wraper)
        {
            List<KeyValuePair<string, bool>> tools = new List<KeyValuePair<string, bool>>();
            lock (stateLock)
            {
                foreach (string[] fields in Entries("TOOLS"))
                {
                    bool selected;
                    toolSelected.TryGetValue(fields[0], out selected);
                    tools.Add(new KeyValuePair<string, bool>(fields[0], selected));
                }
            }
            Post(() => tools.ForEach(tool => RaiseToolInfo(wraper, MdcToolNotifyTypeW.TOOL_INIT, tool.Key, tool.Value)));
        }

        public void GetToolState(object wraper, string toolId)
        {
            bool selected;
            lock (stateLock)
            {
                toolSelected.TryGetValue(toolId, out selected);
                toolSelected[toolId] = selected;
            }
            Post(() => RaiseToolState(wraper, toolId, selected));
        }

        /// <summary>
        /// A click toggles the tool; proxies of that tool get its new state, proxies of every tool
        /// get a state-change notice.
        /// </summary>
        public void ToolClick(string toolId, string param)
        {
            bool selected;
            List<KeyValuePair<object, string>> targets;
            lock (stateLock)
            {
                toolSelected.TryGetValue(toolId, out selected);
                selected = !selected;
                toolSelected[toolId] = selected;
                targets = listeners.ToList();
            }
            Post(() =>
            {
                foreach (KeyValuePair<object, string> target in targets)
                {
                    if (target.Value == toolId)
                    {
                        RaiseToolState(target.Key, toolId, selected);
                    }
                    else if (target.Value == null)
                    {
                        RaiseToolInfo(target.Key, MdcToolNotifyTypeW.TOOL_STATE_CHANGE, toolId, selected);
                    }
                }
            });
        }

        public bool GetCapability(string name)
        {
            return Setting("SUPPORT").Split(',').Any(s => string.Equals(s.Trim(), name, StringComparison.OrdinalIgnoreCase));
        }

        public byte GetDeviceType()
        {
            byte type;
            byte.TryParse(Setting("PC_TYPE"), out type);
            return type;
        }

        public void DataReport(string id, params string[] keyValues)
        {
            Trace.WriteLine("[MdcService] report " + id + " " + string.Join(" ", keyValues));
        }

        private static string Setting(string name)
        {
            return Environment.GetEnvironmentVariable("MDC_SERVICE_" + name) ?? "";
        }

        private static List<string[]> Entries(string name)
        {
            return Setting(name).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(entry => entry.Split(',').Select(field => field.Trim()).ToArray())
                .Where(fields => fields[0].Length > 0)
                .ToList();
        }

        private static string Field(string[] fields, int index)
        {
            return index < fields.Length ? fields[index] : "";
        }

        private static MdcDeviceW NewDevice(string[] fields)
        {
            DeviceTypeW type;
            Enum.TryParse(Field(fields, 2), out type);
            DeviceInfoW info = new DeviceInfoW();
            info.SetDevId(fields[0]);
            info.SetDevName(Field(fields, 1));
            info.SetDevType(type);

            List<DevFeatureW> features = new List<DevFeatureW>();
            foreach (string name in Field(fields, 3).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                DevFeatureW feature;
                if (Enum.TryParse(name, out feature))
                {
                    features.Add(feature);
                }
            }

            VersionCapabilityInfoW version;
            Enum.TryParse(Field(fields, 4), out version);

            MdcDeviceW dev = new MdcDeviceW();
            dev.SetDevBaseInfo(info);
            dev.SetTrustState(DevTrustStateW.DEV_TRUST_STATE_TRUSTED);
            dev.SetVersionCapability(version);
            dev.SetSupportFeatures(features);
            dev.SetFeatureInfoMap(features.Distinct().ToDictionary(f => f, f => new DevFeatureStateInfoW(f, FeatureStateW.STATE_FEATURE_DISABLED, "")));
            return dev;
        }

        private MdcAccessoriesCardDataInfoW NewCard(string[] fields)
        {
            List<string> contents = new List<string> { Field(fields, 2), Field(fields, 3), Field(fields, 4) };
            return new MdcAccessoriesCardDataInfoW(fields[0], Field(fields, 1), Field(fields, 2), clickedCards.Contains(fields[0]), contents);
        }

        /// <summary>
        /// The cards of the setting as they are now; a card that came, went or changed its status
        /// since the service last read them is reported to the card proxies.
        /// </summary>
        private List<string[]> ReadCards()
        {
            List<string[]> current = Entries("CARDS");
            List<MdcAccessoriesCardDataInfoW> added;
            List<MdcCardStatusW> changed;
            List<string> removed;
            lock (stateLock)
            {
                added = current.Where(fields => !knownCards.ContainsKey(fields[0])).Select(NewCard).ToList();
                changed = current.Where(fields => knownCards.ContainsKey(fields[0]) && Field(knownCards[fields[0]], 3) != Field(fields, 3))
                    .Select(fields => new MdcCardStatusW(fields[0], CardStatus(fields), false)).ToList();
                removed = knownCards.Keys.Where(id => !current.Any(fields => fields[0] == id)).ToList();
                knownCards.Clear();
                current.ForEach(fields => knownCards[fields[0]] = fields);
            }
            Notify<HwMdcDevCardWraper>(w =>
            {
                removed.ForEach(w.raise_OnDevCardRemoveEvent);
                added.ForEach(w.raise_OnDevCardAddEvent);
                changed.ForEach(w.raise_OnDevCardStatusNotify);
            });
            return current;
        }

        private static MdcAccessoryStatusW CardStatus(string[] fields)
        {
            int status;
            int.TryParse(Field(fields, 3), out status);
            return (MdcAccessoryStatusW)status;
        }

        private MdcDeviceW FindDevice(string devId)
        {
            lock (stateLock)
            {
                MdcDeviceW dev;
                devices.TryGetValue(devId ?? "", out dev);
                return dev;
            }
        }

        private void ChangeConnState(MdcDeviceW dev, DevConnStateW connState, DeviceStateW devState)
        {
            string devId = dev.GetDevBaseInfo().GetDevId();
            lock (stateLock)
            {
                dev.SetConnState(connState);
            }
            Notify<HwMdcDevMgrWraper>(w => w.raise_OnDevConnStateChanged(devId, connState));
            ChangeDevState(dev, devState);
        }

        private void ChangeDevState(MdcDeviceW dev, DeviceStateW devState)
        {
            string devId = dev.GetDevBaseInfo().GetDevId();
            lock (stateLock)
            {
                dev.SetDevState(devState);
            }
            Notify<HwMdcDevMgrWraper>(w => w.raise_OnDevStateChanged(devId, devState));
        }

        private static void RaiseToolState(object wraper, string toolId, bool selected)
        {
            ToolStateW state = new ToolStateW();
            state.SetFeatureId(toolId);
            state.SetIsSelected(selected);
            state.SetExtState(selected ? 1 : 0);
            (wraper as ZalneLioWraper)?.raise_onToolStateEvent(state);
            (wraper as ZalneLioMgrWraper)?.raise_onToolStateEvent(state);
        }

        /// <summary>
        /// A tool of the setting carries its name, position and images; every tool carries its
        /// state.
        /// </summary>
        private static void RaiseToolInfo(object wraper, MdcToolNotifyTypeW notifyType, string toolId, bool selected)
        {
            MdcToolInfoW info = new MdcToolInfoW();
            info.SetToolId(toolId);
            info.SetToolState(selected ? MdcToolStateW.TOOL_STATE_OPENED : MdcToolStateW.TOOL_STATE_CLOSED);
            string[] fields = Entries("TOOLS").FirstOrDefault(tool => tool[0] == toolId);
            if (fields != null)
            {
                int position;
                int.TryParse(Field(fields, 2), out position);
                info.SetToolName(Field(fields, 1));
                info.SetPosition(position);
                info.SetToolImagePathMap(new Dictionary<string, string> { { "NormalImagePath", Field(fields, 3) }, { "EnabledImagePath", Field(fields, 4) } });
            }
            (wraper as ZalneLioWraper)?.raise_onToolInfoEvent(notifyType, info);
        }

        private void Notify<T>(Action<T> notice)
        {
            List<T> targets;
            lock (stateLock)
            {
                targets = listeners.Select(l => l.Key).OfType<T>().ToList();
            }
            Post(() => targets.ForEach(notice));
        }

        private void Post(Action notice)
        {
            notices.Add(notice);
        }
    }
}
