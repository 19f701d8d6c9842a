/*
 * Prism module that, once initialized, logs a warning and attaches the SuperDevManagerPage view to
 * the region named SuperDeviceRegion.
 */
using EltaVel.ViewModels;
using EltaVel.Views;
using BelvaRel.Util;
using Prism.Ioc;
using Prism.Modularity;
using System.Windows;

namespace EltaVel
{
    public class SuperDeviceModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
            Logger.Warn("SuperDeviceModule OnInitialized", "OnInitialized");
            // Prism's view discovery creates the view whenever that region appears, so
            // registration works even before the region exists.
            containerProvider.Resolve<Prism.Regions.IRegionManager>().RegisterViewWithRegion("SuperDeviceRegion", typeof(SuperDevManagerPage));
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }
    }
}
