/*
 * Prism module that, when initialized, resolves the region manager and registers FeatureCardView
 * with MainFeatureCardsRegion, so Prism creates that view for the region.
 */
using FeatureCards.Views;
using BelvaRel.Util;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace FeatureCards {
    public class FeatureCardsModule : IModule {
        public void OnInitialized(IContainerProvider containerProvider) {
            Logger.Warn("FeatureCardsModule init enter.", "OnInitialized");
            var regionManager = containerProvider.Resolve<IRegionManager>();
            regionManager.RegisterViewWithRegion(
                "MainFeatureCardsRegion",
                typeof(FeatureCardView));
            Logger.Warn("FeatureCardsModule init exit.", "OnInitialized");
        }

        /// <summary>
        /// Registers no types; the view is attached only through the region registration in
        /// OnInitialized.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry) {
        }
    }

}
