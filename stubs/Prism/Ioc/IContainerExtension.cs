// Stand-in for Prism (Prism.Ioc), which the package registry here does not serve; written from its callers in this tree.
using System;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);

        object Resolve(Type type, string name);
    }

    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);

        IContainerRegistry RegisterInstance(Type type, object instance, string name);

        IContainerRegistry RegisterSingleton(Type from, Type to);

        IContainerRegistry Register(Type from, Type to);

        IContainerRegistry Register(Type from, Type to, string name);
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
    }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider)
        {
            return (T)provider.Resolve(typeof(T));
        }

        public static T Resolve<T>(this IContainerProvider provider, string name)
        {
            return (T)provider.Resolve(typeof(T), name);
        }
    }

    public static class IContainerRegistryExtensions
    {
        public static IContainerRegistry RegisterInstance<TInterface>(this IContainerRegistry registry, TInterface instance)
        {
            return registry.RegisterInstance(typeof(TInterface), instance);
        }

        public static IContainerRegistry RegisterInstance<TInterface>(this IContainerRegistry registry, TInterface instance, string name)
        {
            return registry.RegisterInstance(typeof(TInterface), instance, name);
        }

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
        {
            return registry.RegisterSingleton(typeof(TFrom), typeof(TTo));
        }

        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry)
        {
            return registry.RegisterSingleton(typeof(T), typeof(T));
        }

        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
        {
            return registry.Register(typeof(TFrom), typeof(TTo));
        }

        public static IContainerRegistry Register<T>(this IContainerRegistry registry)
        {
            return registry.Register(typeof(T), typeof(T));
        }

        /// <summary>
        /// Makes the view reachable by IRegion.RequestNavigate under the name, by default its type name.
        /// </summary>
        public static void RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null)
        {
            registry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);
        }

        /// <summary>
        /// Makes the view reachable by IDialogService.ShowDialog under the name, by default its type name.
        /// </summary>
        public static void RegisterDialog<TView>(this IContainerRegistry registry, string name = null)
        {
            registry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);
        }

        public static void RegisterDialog<TView, TViewModel>(this IContainerRegistry registry, string name = null)
            where TViewModel : Services.Dialogs.IDialogAware
        {
            Mvvm.ViewModelLocator.Register(typeof(TView), typeof(TViewModel));
            registry.RegisterDialog<TView>(name);
        }
    }

    /// <summary>
    /// The application's container, for the parts of this library that build views outside a constructor
    /// (AutoWireViewModel, regions found in XAML).
    /// </summary>
    public static class ContainerLocator
    {
        public static IContainerExtension Current { get; private set; }

        public static IContainerProvider Container => Current;

        public static void SetContainerExtension(IContainerExtension container)
        {
            Current = container;
        }
    }
}
