using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using PenKit.Utils;
using PenKit.Views;
using PenUtils;
using Prism;
using Prism.Ioc;

namespace PenKit
{
    /// <summary>
    /// Started with -connect (pen service connected). The navigation bar is the shell. The
    /// installer sends "-connect" and "-disconnect" over the named pipe of this session;
    /// "-disconnect" lets the application shut down.
    /// </summary>
    public partial class App : PrismApplication
    {
        private const string PipeName = "2F4B70D9618044F1B64B3D25E5FD3AF1";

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
            new Thread(ListenPipe) { IsBackground = true }.Start();
        }

        protected override DependencyObject CreateShell()
        {
            return ContainerLocator.Container.Resolve<NavigationBar>();
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterDialog<DiagConfirm>();
        }

        private void ListenPipe()
        {
            string name = $"{PipeName}.{Process.GetCurrentProcess().SessionId}";
            try
            {
                while (true)
                {
                    using (var server = new NamedPipeServerStream(name, PipeDirection.InOut))
                    using (var reader = new StreamReader(server, Encoding.UTF8))
                    {
                        server.WaitForConnection();
                        string command = reader.ReadToEnd();
                        Dispatcher.Invoke(() => HandlePipeCommand(command));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LoggerError(ex.GetType().Name + " thrown while listening on pipe " + name + ", exception message:\n" + ex.Message);
            }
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
