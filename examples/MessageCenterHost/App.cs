using System;
using System.Windows;
using DataStruct.BaseData;
using Prism;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;

namespace MessageCenterHost
{
    /// <summary>
    /// The message centre's part: a window with the regions "ContentRegionSynergy" and "ContentRegionMessage",
    /// the two modules in the catalog, the string resources they look up, "UIShow" once the window is up, and
    /// the answer to the snipping request.
    /// </summary>
    public class App : PrismApplication
    {
        [STAThread]
        public static void Main()
        {
            var app = new App();
            app.Resources.MergedDictionaries.Add((ResourceDictionary)LoadComponent(new Uri("Xaml/en_US.xaml", UriKind.Relative)));
            app.Run();
        }

        protected override DependencyObject CreateShell()
        {
            return new MainWindow();
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
            moduleCatalog.AddModule<QuickAccess.SynergyPrismModule>();
            moduleCatalog.AddModule("MessageCard", "MessageTips.MessageCard, MessageTips");
        }

        protected override void OnInitialized()
        {
            var eventAggregator = Container.Resolve<IEventAggregator>();
            eventAggregator.GetEvent<MessageSentEvent>().Subscribe(message => Console.WriteLine("MessageSentEvent: " + message), ThreadOption.PublisherThread, true);
            // Before a snip the quick tools (013) ask the shell to get out of the picture; it steps aside and
            // answers, and the tools then start the snipping tool.
            eventAggregator.GetEvent<MessageSentEvent>().Subscribe(message =>
            {
                MainWindow.WindowState = WindowState.Minimized;
                eventAggregator.GetEvent<MessageSentEvent>().Publish("SnipperUIHideFalseCompleted");
            }, ThreadOption.PublisherThread, true, message => message == "SnipperUIHideFalse");
            base.OnInitialized();
            eventAggregator.GetEvent<MessageSentEvent>().Publish("UIShow");
        }
    }
}
