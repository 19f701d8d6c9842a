// Stand-in for Prism (Prism.Unity's PrismApplication / PrismBootstrapper), which the package registry here does not serve.
using System.Windows;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Prism
{
    /// <summary>
    /// Start-up of a Prism shell, in this order: container with the Prism services, RegisterTypes,
    /// ConfigureModuleCatalog, CreateShell (it gets the region manager and its regions), the
    /// WhenAvailable modules, then OnInitialized.
    /// </summary>
    internal static class PrismStartup
    {
        public static IContainerExtension Run(
            System.Action<IContainerRegistry> registerTypes,
            System.Action<IModuleCatalog> configureModuleCatalog,
            System.Func<DependencyObject> createShell,
            System.Action<DependencyObject> initializeShell)
        {
            var container = new UnityContainerExtension();
            ContainerLocator.SetContainerExtension(container);
            // Only these five services are registered here, and always on a Unity-based container.
            // Prism's own start-up also registers region navigation, region adapters, region
            // behaviours and other services, and Prism lets CreateContainerExtension pick the
            // container.
            container.RegisterSingleton<IEventAggregator, EventAggregator>();
            container.RegisterSingleton<IRegionManager, RegionManager>();
            container.RegisterSingleton<IModuleCatalog, ModuleCatalog>();
            container.RegisterSingleton<IModuleManager, ModuleManager>();
            container.RegisterSingleton<IDialogService, DialogService>();
            registerTypes(container);
            configureModuleCatalog(container.Resolve<IModuleCatalog>());
            DependencyObject shell = createShell();
            if (shell != null)
            {
                RegionManager.SetRegionManager(shell, container.Resolve<IRegionManager>());
                RegionManager.UpdateRegions();
                initializeShell(shell);
            }
            container.Resolve<IModuleManager>().Run();
            return container;
        }
    }

    public abstract class PrismApplication : Application
    {
        public IContainerProvider Container { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Container = PrismStartup.Run(RegisterTypes, ConfigureModuleCatalog, CreateShell, InitializeShell);
            OnInitialized();
        }

        protected abstract DependencyObject CreateShell();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
        }

        protected virtual void InitializeShell(DependencyObject shell)
        {
            MainWindow = shell as Window;
        }

        protected virtual void OnInitialized()
        {
            MainWindow?.Show();
        }
    }

    /// <summary>
    /// The same start-up for an application that keeps its own Application class: call Run().
    /// </summary>
    public abstract class PrismBootstrapper
    {
        public IContainerProvider Container { get; private set; }

        public void Run()
        {
            Container = PrismStartup.Run(RegisterTypes, ConfigureModuleCatalog, CreateShell, InitializeShell);
            OnInitialized();
        }

        protected abstract DependencyObject CreateShell();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
        }

        protected virtual void InitializeShell(DependencyObject shell)
        {
            if (shell is Window window && Application.Current != null)
            {
                Application.Current.MainWindow = window;
            }
        }

        protected virtual void OnInitialized()
        {
            (Application.Current?.MainWindow)?.Show();
        }
    }
}
