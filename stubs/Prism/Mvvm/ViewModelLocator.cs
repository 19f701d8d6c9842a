// Stand-in for Prism (Prism.Mvvm), which the package registry here does not serve; written from its callers in this tree.
using System;
using System.Collections.Concurrent;
using System.Windows;
using Prism.Ioc;

namespace Prism.Mvvm
{
    /// <summary>
    /// AutoWireViewModel="True" sets a view's DataContext to its view model: the one registered
    /// with the view (RegisterDialog), else found by name: X.Views.Name → X.ViewModels.NameViewModel (a name ending in "View" gets "Model"), built by
    /// the container so its constructor parameters are filled.
    /// </summary>
    public static class ViewModelLocator
    {
        private static readonly ConcurrentDictionary<Type, Type> registered = new ConcurrentDictionary<Type, Type>();

        public static readonly DependencyProperty AutoWireViewModelProperty =
            DependencyProperty.RegisterAttached("AutoWireViewModel", typeof(bool), typeof(ViewModelLocator),
                new PropertyMetadata(false, OnAutoWireViewModelChanged));

        public static bool GetAutoWireViewModel(DependencyObject obj)
        {
            return (bool)obj.GetValue(AutoWireViewModelProperty);
        }

        public static void SetAutoWireViewModel(DependencyObject obj, bool value)
        {
            obj.SetValue(AutoWireViewModelProperty, value);
        }

        private static void OnAutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue || !(d is FrameworkElement view) || System.ComponentModel.DesignerProperties.GetIsInDesignMode(d))
            {
                return;
            }
            Type viewModelType = ViewModelTypeFor(view.GetType());
            if (viewModelType != null)
            {
                view.DataContext = ContainerLocator.Container != null
                    ? ContainerLocator.Container.Resolve(viewModelType)
                    : Activator.CreateInstance(viewModelType);
            }
        }

        internal static void Register(Type viewType, Type viewModelType)
        {
            registered[viewType] = viewModelType;
        }

        internal static Type ViewModelTypeFor(Type viewType)
        {
            if (registered.TryGetValue(viewType, out Type viewModelType))
            {
                return viewModelType;
            }
            string ns = viewType.Namespace ?? string.Empty;
            string viewModelNamespace = ns.EndsWith(".Views") ? ns.Substring(0, ns.Length - ".Views".Length) + ".ViewModels" : ns;
            string suffix = viewType.Name.EndsWith("View") ? "Model" : "ViewModel";
            return viewType.Assembly.GetType(viewModelNamespace + "." + viewType.Name + suffix);
        }
    }
}
