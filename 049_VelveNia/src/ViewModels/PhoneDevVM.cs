/*
 * Phone device view model with three click commands, for default cast, hotspot and DFS, each bound
 * in the constructor to its handler. Support checks look for DEV_FEATURE_CAST, DEV_FEATURE_YOYO
 * and DEV_FEATURE_DFS in the model's supported-feature list. The state properties read stored
 * feature info and fall back to a stopped state. Each handler builds a target state and passes it
 * to OnUserFeatureClick on a thread-pool task. Only the hotspot handler returns its task, so
 * HotspotToolVM can await the result code.
 */
using HwMdcClientW;
using VelveNia.Utils;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VelveNia.ViewModels
{
    class PhoneDevVM : SuperDevVM
    {
        /// <summary>
        /// Values 35000 and 30000 are returned through ConnectMaxTime and FeatureMaxTime; the pad
        /// view model uses 45000 for connect.
        /// </summary>
        private const int MAX_CONN_TIME = 35000;
        private const int MAX_FEATURE_TIME = 30000;

        private FuncCommand defDevCmd = new FuncCommand();
        private FuncCommand hotspotCmd = new FuncCommand();
        private FuncCommand dfsCmd = new FuncCommand();

        public FuncCommand DefaultCmd
        {
            get { return defDevCmd; }
        }

        public FuncCommand HotspotCmd
        {
            get { return hotspotCmd; }
        }

        public FuncCommand DfsCmd
        {
            get { return dfsCmd; }
        }
        public PhoneDevVM()
        {
            defDevCmd.SetFunc(() => { OnDefaultFeatureClick(); });
            // The command drops the returned task, so a hotspot click through HotspotCmd is not
            // awaited and does not pass through HotspotToolVM's animation guard.
            hotspotCmd.SetFunc(() => { OnHopsotClick(); });
            dfsCmd.SetFunc(() => { OnDfsClick(); });
        }
        public override bool IsSupportCast
        {
            get
            {
                // A null model or feature list counts as unsupported, as in the two other support
                // checks below.
                if (model == null || model.GetSupportFeatures() == null)
                {
                    return false;
                }
                return model.GetSupportFeatures().Contains(DevFeatureW.DEV_FEATURE_CAST);
            }
        }

        public bool IsSupportHotSpot
        {
            get
            {
                if (model == null || model.GetSupportFeatures() == null)
                {
                    return false;
                }
                return model.GetSupportFeatures().Contains(DevFeatureW.DEV_FEATURE_YOYO);
            }
        }

        public override bool IsSupportDfs
        {
            get
            {
                if (model == null || model.GetSupportFeatures() == null)
                {
                    return false;
                }
                return model.GetSupportFeatures().Contains(DevFeatureW.DEV_FEATURE_DFS);
            }
        }

        // Cast存储信息
        public override DevFeatureStateInfoW CastState
        {
            get
            {

                Logger.Debug("enter CastState", "CastState");

                DevFeatureStateInfoW featureInfo = GetFeatureInfo(DevFeatureW.DEV_FEATURE_CAST);
                // A null info becomes a new stopped cast state, so ComputeCastFeatureState always
                // receives an object.
                if (featureInfo == null)
                {
                    Logger.Warn("featureInfo is null", "CastState");
                    return new DevFeatureStateInfoW(DevFeatureW.DEV_FEATURE_CAST, FeatureStateW.FEATURE_STATE_STOPPED, "");
                }
                else
                {
                    Logger.Debug($"[PhoneDevVM]featureInfo devFeature: {featureInfo.GetDevFeature()}, featureState: {featureInfo.GetFeatureState()}", "CastState");
                }
                return featureInfo;
            }
        }

        // HotSpot存储信息
        public DevFeatureStateInfoW PhoneHotSpotState
        {
            get
            {
                DevFeatureStateInfoW info = GetFeatureInfo(DevFeatureW.DEV_FEATURE_YOYO);
                if (info != null)
                    return info;
                return new DevFeatureStateInfoW(DevFeatureW.DEV_FEATURE_YOYO, FeatureStateW.FEATURE_STATE_STOPPED, "");
            }
        }

        // DFS存储信息
        public DevFeatureStateInfoW PhoneDfsState
        {
            get
            {
                DevFeatureStateInfoW info = GetFeatureInfo(DevFeatureW.DEV_FEATURE_DFS);
                if (info != null)
                    return info;
                return new DevFeatureStateInfoW(DevFeatureW.DEV_FEATURE_DFS, FeatureStateW.FEATURE_STATE_STOPPED, "");
            }
        }

        public override int ConnectMaxTime
        {
            get { return MAX_CONN_TIME; }
        }

        public override int FeatureMaxTime
        {
            get { return MAX_FEATURE_TIME; }
        }

        //默认展开子界面点击事件
        public override void OnDefaultFeatureClick()
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                // Cast uses ComputeCastFeatureState to derive the state to request from the
                // current one.
                DevFeatureStateInfoW curState = ComputeCastFeatureState(CastState);
                int ret = OnUserFeatureClick(curState);
                if (ret != 0)
                    Logger.Error("PhoneCastClick failed, errCode " + ret, "OnDefaultFeatureClick");
            });
        }

        public Task<int> OnHopsotClick()
        {
            return System.Threading.Tasks.Task.Run(() =>
            {
                // Hotspot uses ComputeClickFeatureState on the current DEV_FEATURE_YOYO state, not
                // the cast variant.
                DevFeatureStateInfoW curState = ComputeClickFeatureState(PhoneHotSpotState);
                int ret = OnUserFeatureClick(curState);
                if (ret != 0)
                    Logger.Error("PhoneCastClick failed, errCode " + ret, "OnHopsotClick");
                // The code goes back to the awaiting caller as well as being logged; the check
                // above treats 0 as success.
                return ret;
            });
        }

        public void OnDfsClick()
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                // Requests the started DFS state on every click; there is no toggle.
                DevFeatureStateInfoW curState = new DevFeatureStateInfoW(DevFeatureW.DEV_FEATURE_DFS, FeatureStateW.FEATURE_STATE_STARTED, "");
                int ret = OnUserFeatureClick(curState);
                if (ret != 0)
                    Logger.Error("PhoneCastClick failed, errCode " + ret, "OnDfsClick");
            });
        }
    }
}
