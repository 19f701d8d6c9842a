using System.Linq;
using System.Threading;
using System.Windows;
using PenKit.Utils;
using PenKit.Views;
using PenUtils;
using Prism;
using Prism.Events;
using Prism.Ioc;

namespace PenKit
{
    /// <summary>
    /// Started with -connect (pen service connected). The navigation bar is the shell. The
    /// installer sends "-connect" and "-disconnect" over the named pipe of this session;
    /// "-disconnect" lets the application shut down. The pen service sends its pen events over
    /// the same pipe (SessionPipe).
    /// </summary>
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Set while the view models switch between snippet and annotate.
        /// </summary>
        internal static bool functionSwitching;

        internal bool isPenConnected;

        protected override void OnStartup(StartupEventArgs e)
        {
            Logger.LoggerInfo("PenKit start: " + string.Join(" ", e.Args));
            isPenConnected = e.Args.Contains("-connect");
            base.OnStartup(e);
            var aggregator = Container.Resolve<IEventAggregator>();
            new Thread(() => SessionPipe.Listen(SessionPipe.Name, aggregator, command => Dispatcher.Invoke(() => HandlePipeCommand(command))))
            {
                IsBackground = true
            }.Start();
        }

        protected override DependencyObject CreateShell()
        {
            return ContainerLocator.Container.Resolve<NavigationBar>();
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterDialog<DiagConfirm>();
        }

        private void HandlePipeCommand(string command)
        {
            Logger.LoggerInfo("Pipe command: " + command);
            switch (command)
            {
                case "-connect":
                    isPenConnected = true;
                    break;
                case "-disconnect":
                    isPenConnected = false;
                    this.SoftShutdown();
                    break;
            }
        }
    }
}
