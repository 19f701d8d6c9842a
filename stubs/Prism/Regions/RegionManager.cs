// Stand-in for Prism (Prism.Regions), which the package registry here does not serve; written from its callers in this tree.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Prism.Ioc;

namespace Prism.Regions
{
    /// <summary>
    /// Only Regions and RegisterViewWithRegion are declared here. Prism's IRegionManager also has
    /// CreateRegionManager.
    /// </summary>
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
    }

    /// <summary>
    /// Holds the regions. An element gets its region once RegionName is set and a region manager is
    /// known: its own RegionManager property, the nearest ancestor's, or the application's.
    /// Views registered for a region name are built by the container when the region exists.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager),
                new PropertyMetadata(null, OnRegionNameChanged));

        public static readonly DependencyProperty RegionManagerProperty =
            DependencyProperty.RegisterAttached("RegionManager", typeof(IRegionManager), typeof(RegionManager),
                new PropertyMetadata(null, OnRegionManagerChanged));

        private static readonly DependencyProperty HostedRegionProperty =
            DependencyProperty.RegisterAttached("HostedRegion", typeof(IRegion), typeof(RegionManager));

        private static readonly List<WeakReference> pendingHosts = new List<WeakReference>();

        private readonly IContainerProvider container;
        private readonly Dictionary<string, List<Type>> registeredViews = new Dictionary<string, List<Type>>();

        public RegionManager(IContainerExtension container)
        {
            this.container = container;
        }

        public IRegionCollection Regions { get; } = new RegionCollection();

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            lock (registeredViews)
            {
                if (!registeredViews.TryGetValue(regionName, out List<Type> types))
                {
                    registeredViews[regionName] = types = new List<Type>();
                }
                types.Add(viewType);
            }
            if (Regions.ContainsRegionWithName(regionName))
            {
                Regions[regionName].Add(container.Resolve(viewType));
            }
            return this;
        }

        public static string GetRegionName(DependencyObject obj)
        {
            return (string)obj.GetValue(RegionNameProperty);
        }

        public static void SetRegionName(DependencyObject obj, string value)
        {
            obj.SetValue(RegionNameProperty, value);
        }

        public static IRegionManager GetRegionManager(DependencyObject obj)
        {
            return (IRegionManager)obj.GetValue(RegionManagerProperty);
        }

        public static void SetRegionManager(DependencyObject obj, IRegionManager value)
        {
            obj.SetValue(RegionManagerProperty, value);
        }

        /// <summary>
        /// Creates the regions of the elements still waiting for a region manager, e.g. after the
        /// shell got its RegionManager and before modules look their regions up.
        /// </summary>
        public static void UpdateRegions()
        {
            List<WeakReference> hosts;
            lock (pendingHosts)
            {
                hosts = new List<WeakReference>(pendingHosts);
            }
            foreach (WeakReference reference in hosts)
            {
                if (reference.Target is DependencyObject host)
                {
                    TryCreateRegion(host, false);
                }
            }
        }

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null || System.ComponentModel.DesignerProperties.GetIsInDesignMode(d))
            {
                return;
            }
            if (TryCreateRegion(d, false))
            {
                return;
            }
            lock (pendingHosts)
            {
                pendingHosts.Add(new WeakReference(d));
            }
            if (d is FrameworkElement element)
            {
                element.Loaded += OnHostLoaded;
            }
        }

        private static void OnRegionManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (GetRegionName(d) != null)
            {
                TryCreateRegion(d, false);
            }
        }

        private static void OnHostLoaded(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement)sender;
            element.Loaded -= OnHostLoaded;
            TryCreateRegion(element, true);
        }

        private static bool TryCreateRegion(DependencyObject host, bool useApplicationManager)
        {
            if (host.GetValue(HostedRegionProperty) != null)
            {
                return true;
            }
            var manager = FindRegionManager(host) as RegionManager;
            if (manager == null && useApplicationManager && ContainerLocator.Container != null)
            {
                manager = ContainerLocator.Container.Resolve(typeof(IRegionManager)) as RegionManager;
            }
            if (manager == null)
            {
                return false;
            }
            IRegion region = manager.CreateRegion(GetRegionName(host), host);
            host.SetValue(HostedRegionProperty, region);
            lock (pendingHosts)
            {
                pendingHosts.RemoveAll(r => !r.IsAlive || r.Target == host);
            }
            return true;
        }

        private static IRegionManager FindRegionManager(DependencyObject element)
        {
            for (DependencyObject current = element; current != null; current = ParentOf(current))
            {
                if (GetRegionManager(current) is IRegionManager manager)
                {
                    return manager;
                }
            }
            return null;
        }

        private static DependencyObject ParentOf(DependencyObject element)
        {
            DependencyObject parent = LogicalTreeHelper.GetParent(element);
            if (parent == null && (element is Visual || element is System.Windows.Media.Media3D.Visual3D))
            {
                parent = VisualTreeHelper.GetParent(element);
            }
            return parent;
        }

        private IRegion CreateRegion(string regionName, DependencyObject host)
        {
            var region = new Region(regionName, host, container);
            Regions.Add(region);
            List<Type> types;
            lock (registeredViews)
            {
                types = registeredViews.TryGetValue(regionName, out List<Type> registered) ? new List<Type>(registered) : new List<Type>();
            }
            foreach (Type type in types)
            {
                region.Add(container.Resolve(type));
            }
            return region;
        }
    }
}
