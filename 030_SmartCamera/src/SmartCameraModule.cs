/*
 * Prism module that, once initialized, resolves the region manager from the container and
 * registers SmartCameraView in the "SmartCameraRegion" region; it registers no types of its own.
 */
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using SmartCamera.Views;

namespace SmartCamera;

public class SmartCameraModule : IModule
{
    public void OnInitialized(IContainerProvider containerProvider)
	{
		IRegionManager regionManager = IContainerProviderExtensions.Resolve<IRegionManager>(containerProvider);
		regionManager.RegisterViewWithRegion("SmartCameraRegion", typeof(SmartCameraView));
	}

	public void RegisterTypes(IContainerRegistry containerRegistry)
	{
	}
}
