/*
 * Prism module that registers DllMessageView for navigation and, once initialized, navigates the
 * ContentRegionMessage region to it and then publishes a MessageInitCompleted notification. Prism
 * calls RegisterTypes before OnInitialized, so the view is registered when navigation asks for it.
 */
using DataStruct.BaseData;
using Prism.Regions;
using UIControl.Common;
using Prism.Ioc;
using Prism.Modularity;
using MessageTips.Views;

namespace MessageTips
{
    internal class MessageCard : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
            LogTools.LOGGER_DEBUG("MessageCard=>OnInitialized enter");

            var regionManager = containerProvider.Resolve<IRegionManager>();
            var ev = containerProvider.Resolve<Prism.Events.IEventAggregator>();
            IRegion region = regionManager.Regions["ContentRegionMessage"];
            region.RequestNavigate(nameof(DllMessageView));

            if (ev != null)
            {
                // Published after the navigation request is issued; subscribers receive only this
                // string payload.
                ev.GetEvent<MessageSentEvent>().Publish("MessageInitCompleted");
            }

            LogTools.LOGGER_DEBUG("MessageCard=>OnInitialized leave");
        }
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            LogTools.LOGGER_DEBUG("MessageCard=>RegisterTypes enter");
            containerRegistry.RegisterForNavigation<DllMessageView>();
            LogTools.LOGGER_DEBUG("MessageCard=>RegisterTypes leave");
        }
    }
}
