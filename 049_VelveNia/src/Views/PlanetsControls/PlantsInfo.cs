/*
 * Holds the state of one planet in the planets view: identity, orbit geometry, device data,
 * animation handles, event delegates and interaction flags. The FeatureStatus, DevFeatureType,
 * ConnectStatus and DeviceName setters store into backing fields and copy the value to PlantObject
 * when one is attached. The FeatureStatus and ConnectStatus setters also choose Radius between
 * CoordinationRadius and this instance's trackRadius.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Animation;
using VelveNia.ViewModels;
using HwMdcClientW;

namespace VelveNia.Views.PlanetsControls
{
    public class PlantsInfo
    {
        #region private val

        // 残影时移动的半径的可能性
        private static readonly List<double> PlantTrackRadius = new List<double>() { 134, 152, 170 };

        // 残影的半径
        public double trackRadius = PlantTrackRadius[new Random().Next(0, PlantTrackRadius.Count - 1)];

        /// <summary>
        /// A fixed radius, smaller than any value in PlantTrackRadius, that the status setters
        /// below switch to.
        /// </summary>
        public const double CoordinationRadius = 61;

        /// <summary>
        /// Backing fields let the property setters run side effects and mirror each value onto the
        /// UI control.
        /// </summary>
        private FeatureStateW featureStatus;
        private DevFeatureW devFeatureType;
        private DevConnStateW connectStatus;
        private string deviceName;

        #endregion

        #region public val

        // 是否公转
        public bool IsRevolving { get; set; }

        // 行星的id
        public string PlantId { get; set; }

        public bool StatusIsIng { get; set; }

        // 行星功能的状态
        public FeatureStateW FeatureStatus
        {
            get => featureStatus;
            set
            {
                featureStatus = value;
                // PlantObject may be assigned later; values set before then stay only in the
                // field, because assigning PlantObject does not replay them.
                if (PlantObject != null)
                {
                    PlantObject.FeatureState = value;
                }

                // Connected and connecting feature states use CoordinationRadius (61); any other
                // state goes back to trackRadius, such as 134.
                if (FeatureStatus == FeatureStateW.FEATURE_STATE_CONNTED
                    || FeatureStatus == FeatureStateW.FEATURE_STATE_CONNTING)
                {
                    Radius = CoordinationRadius;
                }
                else
                {
                    Radius = trackRadius;
                }
            }
        }

        public FeatureStateW LastStatus { get; set; }

        public double Radius { get; set; } // 行星旋转半径

        public double PlantCurrentAngle { get; set; } // 行星在目前轨迹，位置的角度

        public double PlantPursueAngle { get; set; } // 行星在残影中的角度

        // 设备类型
        public DevFeatureW DevFeatureType
        {
            get => devFeatureType;
            set
            {
                devFeatureType = value;
                if (PlantObject != null)
                {
                    PlantObject.DevFeatureType = value;
                }
            }
        }

        // 设备连接状态
        public DevConnStateW ConnectStatus
        {
            get => connectStatus;
            set
            {
                connectStatus = value;
                if (PlantObject != null)
                {
                    PlantObject.ConnectStatus = value;
                }

                // Here connected and connecting use trackRadius, and disconnected uses
                // CoordinationRadius; any other connection state leaves Radius unchanged, so
                // whichever status setter ran last decides it.
                if (ConnectStatus == DevConnStateW.DEV_STATE_CONNED
                    || ConnectStatus == DevConnStateW.DEV_STATE_CONNING)
                {
                    Radius = trackRadius;
                }
                else if (ConnectStatus == DevConnStateW.DEV_STATE_DISCONN)
                {
                    Radius = CoordinationRadius;
                }
            }
        }

        // 设备名称
        public string DeviceName
        {
            get => deviceName;
            set
            {
                deviceName = value;
                if (PlantObject != null)
                {
                    PlantObject.DevName = value;
                }
            }
        }

        // 行星的UI控件
        public EquipmentPlanet PlantObject { get; set; }

        // 下拉框的设备详细数据
        public SuperDevVM SuperDevVM { get; set; }

        // 当前控制公转的动画
        public Storyboard CurrentRevolveStory { get; set; }

        // 接受的事件
        public Delegate MouseButtonDownDelegate { get; set; }
        public Delegate MouseMoveDelegate { get; set; }
        public Delegate MouseButtonUpDelegate { get; set; }

        #endregion

        #region event status 

        // 不允许操作，行星是否在改变变大或者变小
        public bool IsModifying { get; set; }

        // 不允许操作，行星状态变迁
        public bool IsPursuing { get; set; }

        // 允许操作 不允许进行吸入和吸出
        public bool IsOffConnecting { get; set; }

        // 允许操作，是否可以吸出
        public bool IsOutSiding { get; set; }

        // 允许吸入
        public bool IsAttracting { get; set; }

        // 是否在视线里
        public bool IsLoaded { get; set; }

        // 设备是否被拖拽 
        public bool IsDragging { get; set; }

        /// <summary>
        /// 当在移动的行星的过温中，此时所有行星的点击事件都不能被响应。
        /// </summary>
        public bool IsBackCentering { get; set; }

        #endregion

        /// <summary>
        /// 行星构造函数
        /// </summary>
        /// <param name="id">行星ID</param>
        /// <param name="radius">行星公转的半径</param>
        /// <param name="status">行星状态</param>
        public PlantsInfo(string id, double radius, FeatureStateW status)
        {
            // FeatureStatus is assigned through its setter, which also sets Radius; PlantObject is
            // still null at this point, so no control is updated.
            PlantId = id;
            Radius = radius;
            FeatureStatus = status;
        }
    }
}
