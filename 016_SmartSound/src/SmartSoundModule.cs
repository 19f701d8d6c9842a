/*
 * Prism module that, once initialized, resolves the region manager and attaches SmartSoundView to
 * the region named SmartSoundRegion; it registers no types of its own.
 */
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using SmartSound.Views;

namespace SmartSound
{
    public class SmartSoundModule : IModule

    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
            IRegionManager regionManager = containerProvider.Resolve<IRegionManager>();
            regionManager.RegisterViewWithRegion("SmartSoundRegion", typeof(SmartSoundView));
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }
    }
}
