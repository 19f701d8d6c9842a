/*
 * Smart-screen card that uses HMW_FEATURE_CAST_TV as its cast feature, has a 45-second connect
 * limit and a 30-second feature limit, and exposes a command whose click toggles casting on a
 * worker thread.
 */
using HwMdcClientW;
using System.Linq;

namespace VelveNia.ViewModels
{
    /// <summary>
    /// Smart screen device: casting uses HMW_FEATURE_CAST_TV; it has no DFS or hotspot.
    /// </summary>
    class TVDevVM : SuperDevVM
    {
        /// <summary>
        /// Milliseconds; handed to the connected-event wait through ConnectMaxTime.
        /// </summary>
        private const int MAX_CONN_TIME = 45000;
        private const int MAX_FEATURE_TIME = 30000;

        private FuncCommand defDevCmd = new FuncCommand();

        public FuncCommand DefaultCmd
        {
            get { return defDevCmd; }
        }

        public TVDevVM()
        {
            defDevCmd.SetFunc(() => { OnDefaultFeatureClick(); });
        }

        public override bool IsSupportCast
        {
            get
            {
                // No model or no feature list means no cast support.
                if (model == null || model.GetSupportFeatures() == null)
                {
                    return false;
                }
                return model.GetSupportFeatures().Contains(DevFeatureW.HMW_FEATURE_CAST_TV);
            }
        }

        public override DevFeatureStateInfoW CastState
        {
            get
            {
                DevFeatureStateInfoW info = GetFeatureInfo(DevFeatureW.HMW_FEATURE_CAST_TV);
                if (info != null)
                    return info;
                // With no map entry the cast counts as stopped with empty extra info, so the first
                // click requests STARTED.
                return new DevFeatureStateInfoW(DevFeatureW.HMW_FEATURE_CAST_TV, FeatureStateW.FEATURE_STATE_STOPPED, "");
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

        public override void OnDefaultFeatureClick()
        {
            // Runs off the calling thread because OnUserFeatureClick can block for up to 45
            // seconds while it waits for the connection.
            System.Threading.Tasks.Task.Run(() =>
            {
                DevFeatureStateInfoW curState = ComputeCastFeatureState(CastState);
                int ret = OnUserFeatureClick(curState);
                if (ret != 0)
                    Logger.Error("TVCastClick failed, errCode:" + ret, "OnDefaultFeatureClick");
            });
        }
    }
}
