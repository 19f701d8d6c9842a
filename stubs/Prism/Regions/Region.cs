// Stand-in for Prism (Prism.Regions), which the package registry here does not serve; written from its callers in this tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;

namespace Prism.Regions
{
    public interface IRegion
    {
        string Name { get; }

        IEnumerable<object> Views { get; }

        object ActiveView { get; }

        void Add(object view);

        void Activate(object view);

        void RemoveAll();

        void RequestNavigate(string source);
    }

    public interface IRegionCollection : IEnumerable<IRegion>
    {
        IRegion this[string regionName] { get; }

        bool ContainsRegionWithName(string regionName);

        void Add(IRegion region);
    }

    /// <summary>
    /// A named place in the UI. A ContentControl host shows the active view (the first view added
    /// becomes active); an ItemsControl host shows all views.
    /// </summary>
    public class Region : IRegion
    {
        private readonly ObservableCollection<object> views = new ObservableCollection<object>();
        private readonly DependencyObject host;
        private readonly IContainerProvider container;
        private object activeView;

        public Region(string name, DependencyObject host, IContainerProvider container)
        {
            if (!(host is ContentControl) && !(host is ItemsControl))
            {
                throw new InvalidOperationException($"Region '{name}' needs a ContentControl or ItemsControl host, not {host.GetType().Name}.");
            }
            Name = name;
            this.host = host;
            this.container = container;
            if (host is ItemsControl items)
            {
                items.ItemsSource = views;
            }
        }

        public string Name { get; }

        public IEnumerable<object> Views => views;

        public object ActiveView => activeView;

        public void Add(object view)
        {
            // A view that is already in the region is skipped silently here. Prism's Region.Add
            // throws InvalidOperationException for a view added a second time.
            if (!views.Contains(view))
            {
                views.Add(view);
            }
            if (activeView == null)
            {
                Activate(view);
            }
        }

        public void Activate(object view)
        {
            if (!views.Contains(view))
            {
                throw new ArgumentException($"The view is not in region '{Name}'.", nameof(view));
            }
            activeView = view;
            if (host is ContentControl content)
            {
                content.Content = view;
            }
        }

        public void RemoveAll()
        {
            views.Clear();
            activeView = null;
            if (host is ContentControl content)
            {
                content.Content = null;
            }
        }

        /// <summary>
        /// Shows the view registered for navigation under the name: an existing view of that
        /// type is activated again, otherwise the container builds a new one.
        /// </summary>
        public void RequestNavigate(string source)
        {
            // An existing view is matched only by its type name, and no INavigationAware member is
            // called on the views (IsNavigationTarget, OnNavigatedFrom, OnNavigatedTo). Prism's
            // RequestNavigate goes through the region navigation service, which makes those calls.
            object view = views.FirstOrDefault(v => v.GetType().Name == source) ?? container.Resolve(typeof(object), source);
            Add(view);
            Activate(view);
        }
    }

    internal class RegionCollection : IRegionCollection
    {
        private readonly Dictionary<string, IRegion> regions = new Dictionary<string, IRegion>();

        public IRegion this[string regionName]
        {
            get
            {
                lock (regions)
                {
                    if (!regions.TryGetValue(regionName, out IRegion region))
                    {
                        throw new KeyNotFoundException($"The region manager does not contain the region '{regionName}'.");
                    }
                    return region;
                }
            }
        }

        public bool ContainsRegionWithName(string regionName)
        {
            lock (regions)
            {
                return regions.ContainsKey(regionName);
            }
        }

        public void Add(IRegion region)
        {
            lock (regions)
            {
                if (regions.ContainsKey(region.Name))
                {
                    throw new ArgumentException($"Region '{region.Name}' is already registered.");
                }
                regions[region.Name] = region;
            }
        }

        public IEnumerator<IRegion> GetEnumerator()
        {
            lock (regions)
            {
                return regions.Values.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
