// Stand-in for Prism (Prism.Modularity), which the package registry here does not serve; written from its callers in this tree.
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Ioc;

namespace Prism.Modularity
{
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);

        void OnInitialized(IContainerProvider containerProvider);
    }

    public enum InitializationMode
    {
        WhenAvailable,
        OnDemand,
    }

    /// <summary>
    /// One catalog entry: the module's name (by default its type name) and its type, as an
    /// assembly-qualified name so a plug-in assembly is only loaded when the module is.
    /// </summary>
    public class ModuleInfo
    {
        public ModuleInfo(string moduleName, string moduleType, InitializationMode initializationMode = InitializationMode.WhenAvailable)
        {
            ModuleName = moduleName;
            ModuleType = moduleType;
            InitializationMode = initializationMode;
        }

        public ModuleInfo(Type moduleType, InitializationMode initializationMode = InitializationMode.WhenAvailable)
            : this(moduleType.Name, moduleType.AssemblyQualifiedName, initializationMode)
        {
        }

        public string ModuleName { get; }

        public string ModuleType { get; }

        public InitializationMode InitializationMode { get; }

        public bool IsLoaded { get; internal set; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }

        IModuleCatalog AddModule(ModuleInfo moduleInfo);
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<ModuleInfo> modules = new List<ModuleInfo>();

        public IEnumerable<ModuleInfo> Modules
        {
            get
            {
                lock (modules)
                {
                    return modules.ToList();
                }
            }
        }

        public IModuleCatalog AddModule(ModuleInfo moduleInfo)
        {
            lock (modules)
            {
                // Duplicate names are kept and LoadModule takes the first of them, whereas Prism
                // rejects them with DuplicateModuleException when the catalog is initialized.
                modules.Add(moduleInfo);
            }
            return this;
        }
    }

    public static class ModuleCatalogExtensions
    {
        public static IModuleCatalog AddModule<T>(this IModuleCatalog catalog, InitializationMode mode = InitializationMode.WhenAvailable)
            where T : IModule
        {
            return catalog.AddModule(new ModuleInfo(typeof(T), mode));
        }

        public static IModuleCatalog AddModule(this IModuleCatalog catalog, string moduleName, string moduleType, InitializationMode mode = InitializationMode.WhenAvailable)
        {
            return catalog.AddModule(new ModuleInfo(moduleName, moduleType, mode));
        }
    }

    public interface IModuleManager
    {
        void Run();

        void LoadModule(string moduleName);
    }

    /// <summary>
    /// Loads a catalog entry once: builds the module by the container, then calls RegisterTypes
    /// and OnInitialized with that container.
    /// </summary>
    public class ModuleManager : IModuleManager
    {
        private readonly IModuleCatalog catalog;
        private readonly IContainerExtension container;

        public ModuleManager(IModuleCatalog catalog, IContainerExtension container)
        {
            this.catalog = catalog;
            this.container = container;
        }

        public void Run()
        {
            foreach (ModuleInfo info in catalog.Modules.Where(m => m.InitializationMode == InitializationMode.WhenAvailable))
            {
                Load(info);
            }
        }

        public void LoadModule(string moduleName)
        {
            ModuleInfo info = catalog.Modules.FirstOrDefault(m => m.ModuleName == moduleName);
            if (info == null)
            {
                // Prism throws ModuleNotFoundException here, not InvalidOperationException.
                throw new InvalidOperationException($"Module '{moduleName}' is not in the module catalog.");
            }
            Load(info);
        }

        private void Load(ModuleInfo info)
        {
            lock (info)
            {
                if (info.IsLoaded)
                {
                    return;
                }
                // A type that fails to load, or a module that throws, passes its own exception on
                // and leaves IsLoaded false, whereas Prism wraps such failures in
                // ModuleInitializeException.
                Type type = Type.GetType(info.ModuleType, true);
                var module = (IModule)container.Resolve(type);
                module.RegisterTypes(container);
                module.OnInitialized(container);
                info.IsLoaded = true;
            }
        }
    }
}
