/*
 * Exercises the Unity container extension and the module manager. It covers constructor injection
 * of a singleton and of the container itself, replacement of a named instance, and the order in
 * which a module registers and initializes.
 */
using System.Collections.Generic;
using Prism.Ioc;
using Prism.Modularity;
using Xunit;

namespace Prism.Tests
{
    public class ContainerTests
    {
        public interface IGreeter { string Greet(); }

        public class Greeter : IGreeter { public string Greet() => "hello"; }

        /// <summary>
        /// Never registered, so Resolve has to build this concrete type and fill both parameters
        /// from the container.
        /// </summary>
        public class NeedsGreeter
        {
            public NeedsGreeter(IGreeter greeter, IContainerExtension container)
            {
                Greeter = greeter;
                Container = container;
            }

            public IGreeter Greeter { get; }

            public IContainerExtension Container { get; }
        }

        [Fact]
        public void ResolveBuildsTheRegisteredTypeWithItsConstructorParameters()
        {
            var container = new UnityContainerExtension();
            container.RegisterSingleton<IGreeter, Greeter>();

            var built = container.Resolve<NeedsGreeter>();

            Assert.IsType<Greeter>(built.Greeter);
            // A second Resolve returns the very instance that was injected, as a singleton
            // registration requires.
            Assert.Same(container.Resolve<IGreeter>(), built.Greeter);
            // The container hands itself out for IContainerExtension.
            Assert.Same(container, built.Container);
        }

        [Fact]
        public void NamedInstanceIsReplacedByTheNextOneUnderThatName()
        {
            var container = new UnityContainerExtension();
            container.RegisterInstance("first", "TOOL_INFO");
            container.RegisterInstance("second", "TOOL_INFO");

            Assert.Equal("second", container.Resolve<string>("TOOL_INFO"));
        }

        public class RecordingModule : IModule
        {
            /// <summary>
            /// Static because the manager creates the module instance itself and the test cannot
            /// reach it; the test clears the list before loading.
            /// </summary>
            public static readonly List<string> Calls = new List<string>();

            public void RegisterTypes(IContainerRegistry containerRegistry)
            {
                Calls.Add("RegisterTypes");
                containerRegistry.Register<IGreeter, Greeter>();
            }

            public void OnInitialized(IContainerProvider containerProvider)
            {
                // Resolving IGreeter here works only because RegisterTypes ran first on the same
                // container.
                Calls.Add("OnInitialized:" + containerProvider.Resolve<IGreeter>().Greet());
            }
        }

        [Fact]
        public void LoadModuleRegistersTypesThenInitializesOnce()
        {
            var container = new UnityContainerExtension();
            var catalog = new ModuleCatalog();
            catalog.AddModule<RecordingModule>(InitializationMode.OnDemand);
            var manager = new ModuleManager(catalog, container);
            RecordingModule.Calls.Clear();

            manager.LoadModule(nameof(RecordingModule));
            // The second load adds no calls, so a loaded module is not registered or initialized
            // again.
            manager.LoadModule(nameof(RecordingModule));

            Assert.Equal(new[] { "RegisterTypes", "OnInitialized:hello" }, RecordingModule.Calls);
            // An unknown module name throws rather than being ignored.
            Assert.Throws<System.InvalidOperationException>(() => manager.LoadModule("Missing"));
        }
    }
}
