/*
 * A Prism module that adds the eye-protection view to its region only when the display library
 * reports control-center support. The support check runs on a thread-pool task, off the UI thread.
 * The registration is then posted to the application dispatcher so the view is created there.
 */
namespace EyeProtect {
    using GarvoDor;
    using Prism.Ioc;
    using Prism.Modularity;
    using Prism.Regions;
    using System.Threading.Tasks;
    using System.Windows;
    
    
    /// <summary>
    /// EyeProtectModule
    /// </summary>
    public class EyeProtectModule : IModule {
        
        public void RegisterTypes(IContainerRegistry containerRegistry) {
        }
        
        /// <summary>
        /// 初始化模块
        /// </summary>
        /// <param name="containerProvider">依赖注入ContainerProvider</param>
        public void OnInitialized(IContainerProvider containerProvider) {
                Task.Run(() =>
                {
                    // 如果不支持联动中心接口直接返回
                    if (!LCDInterface.CallLCDEyeProtection.IsSupportControlCenter())
                    {
                        return;
                    }

                    // If there is no current dispatcher, the null check skips the call and the
                    // view is never registered.
                    Application.Current.Dispatcher?.InvokeAsync(() =>
                    {
                        var regionMa = containerProvider.Resolve<Prism.Regions.IRegionManager>();
                        regionMa.RegisterViewWithRegion(EyeProtect.Common.Constant.REGION_NAME, typeof(Views.EyeProtectView));
                    });
                });
        }
    }
}
