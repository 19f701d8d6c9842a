/*
 * Models one tool device for the view side: its id, name, type, connection state, supported
 * features and a per-feature state map seeded with six features set to disabled. The constructor
 * fills these from the device on first discovery. SetToolDevVM refreshes everything except the id
 * and the feature map on rediscovery. The exchange handlers also change ConnectStatus and
 * FeatureInfoMap directly.
 */
using BelvaRel.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using HwMdcClientW;
using VelveNia.Core;

namespace ZalneLio
{
    /// <summary>
    /// 智能扳手设备对象，主要保存当前扳手的功能特性以及状态的改变
    /// </summary>
    public class ToolDevVM
    {
        /// <summary>
        /// 设备连接ID
        /// </summary>
        public string DevId { get; set; }
        /// <summary>
        /// 设备类型
        /// </summary>
        public DeviceTypeW DeviceTypeW { get; set; }
        /// <summary>
        /// 设备名称
        /// </summary>
        public string DeviceName { get; set; }
        /// <summary>
        /// 设备连接状态
        /// </summary>
        public DeviceStateW ConnectStatus { get; set; }
        /// <summary>
        /// 设备功能集合
        /// </summary>
        private List<DevFeatureW> devFeatureIds = new List<DevFeatureW>();
        /// <summary>
        /// The setter replaces the whole list reference, which is how both the constructor and
        /// SetToolDevVM refresh the supported features.
        /// </summary>
        public List<DevFeatureW> DevFeatureIds
        {
            get { return devFeatureIds; }
            set
            {
                devFeatureIds = value;
            }
        }
        public string GetExtInfo { get; set; }

        /// <summary>
        /// 保存每一个当前功能的状态信息，初始化时为保存六个功能停用情况
        /// </summary>
        private Dictionary<DevFeatureW, FeatureStateW> featureInfoMap = new Dictionary<DevFeatureW, FeatureStateW>()
        {
          {DevFeatureW.FEATURE_USER_LOGIN,FeatureStateW.STATE_FEATURE_DISABLED},
          {DevFeatureW.FEATURE_SET_AS_SINGLE_MODE,FeatureStateW.STATE_FEATURE_DISABLED},
          {DevFeatureW.FEATURE_RUN_SKILL,FeatureStateW.STATE_FEATURE_DISABLED},
          {DevFeatureW.FEATURE_RESET_TOOLING,FeatureStateW.STATE_FEATURE_DISABLED},
          {DevFeatureW.FEATURE_STOP_TOOLING,FeatureStateW.STATE_FEATURE_DISABLED},
          {DevFeatureW.FEATURE_DRAG_STAR_DISPLAY,FeatureStateW.STATE_FEATURE_DISABLED}
        };
        /// <summary>
        /// The exchange edits this dictionary in place through the getter, so changes made there
        /// are visible to anyone already holding it.
        /// </summary>
        public Dictionary<DevFeatureW, FeatureStateW> FeatureInfoMap
        {
            get { return featureInfoMap; }
            set
            {
                featureInfoMap = value;
            }
        }

        /// <summary>
        /// 首次发现设备时，保存设备信息，初始化所有对象
        /// </summary>
        /// <param name="mdcDeviceW"></param>
        public ToolDevVM(MdcDeviceW mdcDeviceW)
        {
            // A null device leaves DevId null and everything else at its defaults.
            if (mdcDeviceW == null)
            {
                Logger.Error("[ToolDevDataExchange]SuperDevInfo mdcDevice is null");
                return;
            }
            DevId = mdcDeviceW.GetDevBaseInfo().GetDevId();
            DeviceName = mdcDeviceW.GetDevBaseInfo().GetDevName();
            DeviceTypeW = mdcDeviceW.GetDevBaseInfo().GetDevType();
            ConnectStatus = mdcDeviceW.GetDevState();
            // For a disconnected device, construction stops here, so DevFeatureIds stays empty and
            // all six features stay disabled.
            if (ConnectStatus == DeviceStateW.STATE_DEV_DISCONNECTED)
            {
                //不是连接状态直接返回
                return;
            }
            DevFeatureIds = mdcDeviceW.GetSupportFeatures();

            // A missing feature map skips the refresh and the summary log below, leaving the
            // seeded defaults.
            if (mdcDeviceW.GetFeatureInfoMap() == null)
            {
                Logger.Debug("GetFeatureInfoMap is null");
                return;
            }
            // The keys are copied to a list so the loop can assign into the dictionary without
            // enumerating it at the same time.
            var keyList = FeatureInfoMap.Keys.ToList();
            var curFeatureInfoMap = featureInfoMap;
            // Only the six seeded features are looked up; the device may report others, but they
            // are not added here.
            for (int loop = 0; loop < keyList.Count; ++loop)
            {
                //更新 Ui Dev 的Feature
                var value = mdcDeviceW.GetFeatureInfoMap()
                    .FirstOrDefault(t => t.Key == keyList[loop]).Value;
                // A feature missing from the device's map keeps its seeded value; for example, if
                // FEATURE_RUN_SKILL is absent it stays DISABLED.
                if (value == null)
                {
                    Logger.Debug("feature is null");
                    continue;
                }
                curFeatureInfoMap[keyList[loop]] = value.GetFeatureState();
            }
            FeatureInfoMap = curFeatureInfoMap;


            Logger.Debug("[ToolDevDataExchange] Init DevId: " + DevId
                + " DeviceName: " + DeviceName
                + " DeviceTypeW: " + DeviceTypeW
                + " DevFeatureIds count: " + DevFeatureIds.Count);
        }
        /// <summary>
        /// 更新时，保存新的设备信息,更新对象中的值
        /// </summary>
        /// <param name="mdcDeviceW"></param>
        public void SetToolDevVM(MdcDeviceW mdcDeviceW)
        {
            if (mdcDeviceW == null)
            {
                Logger.Error("[ToolDevDataExchange]PlanetsSetVM SetPlanetInfo devInfo is null");
                return;
            }
            DeviceName = mdcDeviceW.GetDevBaseInfo().GetDevName();
            DeviceTypeW = mdcDeviceW.GetDevBaseInfo().GetDevType();
            ConnectStatus = mdcDeviceW.GetDevState();
            // Unlike the constructor, a disconnected update keeps the previously stored feature
            // list rather than leaving it empty; DevId and FeatureInfoMap are never touched here.
            if (ConnectStatus == DeviceStateW.STATE_DEV_DISCONNECTED)
            {
                //不是连接状态直接返回
                return;
            }
            DevFeatureIds = mdcDeviceW.GetSupportFeatures();

            Logger.Debug("[ToolDevDataExchange]update DeviceName: " + DeviceName + " DeviceTypeW: " + DeviceTypeW + " ConnectStatus: "
                    + ConnectStatus + " DevFeatureIds Count " + DevFeatureIds.Count);
        }
        /// <summary>
        /// 判断设备是否支持指定功能
        /// </summary>
        /// <param name="devFeatureId"></param>
        /// <returns></returns>
        public bool IsSupportFeature(DevFeatureW devFeatureId)
        {
            Logger.Debug("[ToolDevDataExchange]DevFeatureId: " + devFeatureId + " is: " + DevFeatureIds.Contains(devFeatureId).ToString());
            // This is a linear search over the supported-feature list, which stays empty for a
            // device first found while disconnected.
            return DevFeatureIds.Contains(devFeatureId);
        }


    }
}
