/*
 * Pad device view model. It answers feature support from the model's supported-feature list and
 * exposes cast and pad DFS state, falling back to a stopped state when none is stored. Each click
 * runs on a thread-pool task, hands a target state to OnUserFeatureClick and logs any non-zero
 * return. The constructor binds the default command to the cast click.
 */
using HwMdcClientW;
using VelveNia.Common;
using VelveNia.Utils;
using System;
using System.Linq;

namespace VelveNia.ViewModels
{
    class PadDevVM : SuperDevVM
    {
        /// <summary>
        /// Values 45000 and 30000 are returned through ConnectMaxTime and FeatureMaxTime; the phone
        /// view model uses 35000 for connect.
        /// </summary>
        private const int MAX_CONN_TIME = 45000; 
        private const int MAX_FEATURE_TIME = 30000;

        // 设备是否支持Cast
        public override bool IsSupportCast
        {
            get
            {
                // A missing model and a null feature list both mean unsupported. The list is
                // fetched again for the Contains check.
                if (model == null || model.GetSupportFeatures() == null)
                {
                    return false;
                }
                return model.GetSupportFeatures().Contains(DevFeatureW.DEV_FEATURE_DISPLAY_STREAM);
            }
        }

        // 设备是否支持DFS
        public override bool IsSupportDfs
        {
            get
            {
                if (model == null || model.GetSupportFeatures() == null)
                {
                    return false;
                }
                return model.GetSupportFeatures().Contains(DevFeatureW.DEV_FEATURE_PAD_DFS);
            }
        }

        // Cast存储信息
        public override DevFeatureStateInfoW CastState
        {
            get
            {
                DevFeatureStateInfoW info = GetFeatureInfo(DevFeatureW.DEV_FEATURE_DISPLAY_STREAM);
                Logger.Debug($"[PadDevVM]featureInfo devFeature: {info?.GetDevFeature()}, featureState: {info?.GetFeatureState()}", "CastState");
                if (info != null)
                    return info;
                // When nothing is stored, a new stopped info with empty extension text is
                // returned, so callers never receive null.
                return new DevFeatureStateInfoW(DevFeatureW.DEV_FEATURE_DISPLAY_STREAM, FeatureStateW.FEATURE_STATE_STOPPED, "");
            }
        }

        // DFS存储信息
        public DevFeatureStateInfoW PadDfsState
        {
            get
            {
                DevFeatureStateInfoW info = GetFeatureInfo(DevFeatureW.DEV_FEATURE_PAD_DFS);
                if (info != null)
                    return info;
                return new DevFeatureStateInfoW(DevFeatureW.DEV_FEATURE_PAD_DFS, FeatureStateW.FEATURE_STATE_STOPPED, "");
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

        private FuncCommand defDevCmd = new FuncCommand();
        public FuncCommand DefaultCmd
        {
            get { return defDevCmd; }
        }

        public PadDevVM()
        {
            // The lambda defers to the virtual OnDefaultFeatureClick, so an override of it is what
            // DefaultCmd runs.
            defDevCmd.SetFunc(() => { OnDefaultFeatureClick(); });
        }

        //默认展开子界面点击事件
        public override void OnDefaultFeatureClick()
        {
            // ComputeCastFeatureState turns the current cast state into the state to request.
            // Running on Task.Run keeps the caller's thread free, and a failure is only logged.
            System.Threading.Tasks.Task.Run(() =>
            {
                DevFeatureStateInfoW curState = ComputeCastFeatureState(CastState);
                int ret = OnUserFeatureClick(curState);
                if (ret != 0)
                    Logger.Error("PadCastClick failed, errCode:" + ret, "OnDefaultFeatureClick");
            });
        }

        public void OnDfsClick()
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                // DFS requests the started state on every click; there is no toggle.
                DevFeatureStateInfoW curState = new DevFeatureStateInfoW(DevFeatureW.DEV_FEATURE_PAD_DFS, FeatureStateW.FEATURE_STATE_STARTED, "");
                int ret = OnUserFeatureClick(curState);
                if (ret != 0)
                    Logger.Error("PadCastClick failed, errCode:" + ret, "OnDfsClick");
            });
        }
    }
}
