/*
 * Feature card view that the container builds with an injected region manager. After loading its
 * XAML, it registers SmartCameraView and SmartSoundView with SmartCameraRegion and
 * SmartSoundRegion, so each ability view fills its own region.
 */
using BelvaRel.Util;
using Prism.Regions;
using SmartCamera.Views;
using SmartSound.Views;
using System.Windows.Controls;

namespace FeatureCards.Views {
    public partial class FeatureCardView : UserControl {
        private readonly IRegionManager regionManager;

        public FeatureCardView(IRegionManager regionManager) {
            Logger.Warn("FeatureCardView init enter", ".ctor");
            InitializeComponent();
            this.regionManager = regionManager;
            regionManager.RegisterViewWithRegion("SmartCameraRegion", typeof(SmartCameraView));
            regionManager.RegisterViewWithRegion("SmartSoundRegion", typeof(SmartSoundView));
            Logger.Warn("FeatureCardView init exit", ".ctor");
        }
    }
}
