/*
 * Prism module that registers the Tools view for navigation and, once initialized, shows it in the
 * "ContentRegionSynergy" region and announces completion. Prism calls RegisterTypes before
 * OnInitialized, so "Tools" is registered by the time navigation runs.
 */
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using QuickAccess.Views;
using BaseData = DataStruct.BaseData;
using static UIControl.Common.LogTools;

namespace QuickAccess
{
    public class SynergyPrismModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
            LOGGER_DEBUG("SynergyPrismModule=>OnInitialized enter");
            var regionmanager = containerProvider.Resolve<IRegionManager>();
            var eventAggregator = containerProvider.Resolve<IEventAggregator>();
            // The region must already be defined by the shell, or this indexer lookup throws.
            var animaRegion3 = regionmanager.Regions["ContentRegionSynergy"];
            // "Tools" matches the default key from RegisterForNavigation<Tools>(), which is the
            // type name.
            animaRegion3.RequestNavigate("Tools");
            if (eventAggregator != null)
            {
                // Subscribers to MessageSentEvent receive this string as the signal that the
                // Synergy module finished initializing.
                eventAggregator.GetEvent<BaseData.MessageSentEvent>().Publish("SynergyInitCompleted");
            }
            LOGGER_DEBUG("SynergyPrismModule=>OnInitialized leave");
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            LOGGER_DEBUG("SynergyPrismModule=>RegisterTypes enter");

            containerRegistry.RegisterForNavigation<Tools>();
            LOGGER_DEBUG("SynergyPrismModule=>RegisterTypes leave");
        }
    }
}
