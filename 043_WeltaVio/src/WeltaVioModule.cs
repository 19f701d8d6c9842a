/*
 * Defines a Prism module that registers no types. When initialized, it first initializes the
 * CastViewDataExchange singleton and then registers CastView with the "CAST_VIEW_REGION" region.
 */
using WeltaVio.Common;
using WeltaVio.Views;
using BelvaRel.Util;
using Prism.Ioc;
using Prism.Modularity;

namespace WeltaVio
{
    public class WeltaVioModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            Singleton<CastViewDataExchange>.GetInstance.Init();
            Logger.Warn("Init CastView.", "OnInitialized");
            var regionManager = containerProvider.Resolve<Prism.Regions.IRegionManager>();
            regionManager.RegisterViewWithRegion("CAST_VIEW_REGION", typeof(CastView));
        }
    }
}
