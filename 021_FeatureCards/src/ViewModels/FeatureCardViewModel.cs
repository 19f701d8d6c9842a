/*
 * Tracks whether the SmartSound and Camera abilities are enabled and derives a single visibility
 * for the feature card from them. The constructor starts the card collapsed, then subscribes to
 * FeatureCardEvent through the shared event aggregator. Each event sets one ability flag chosen by
 * its feature id, and each flag setter recomputes the visibility, so the card shows while at least
 * one ability is enabled.
 */
using VelveNia.Core;
using BelvaRel.Util;
using Prism.Mvvm;
using System.Windows;

namespace FeatureCards.ViewModels {
    internal class FeatureCardViewModel : BindableBase {
        private Visibility featureCardVisibility;
        private bool soundAbilityIsEnabled;
        private bool cameraAbilityIsEnabled;

        public FeatureCardViewModel() {
            Logger.Warn("[FeatureCardViewModel] FeatureCard init enter.", ".ctor");
            // The card stays hidden until an event reports an enabled ability.
            FeatureCardVisibility = Visibility.Collapsed;
            SetFeatureCardSubscribe();
            Logger.Warn("[FeatureCardViewModel] FeatureCard init exit.", ".ctor");
        }

        public Visibility FeatureCardVisibility {
            get => featureCardVisibility;
            set => SetProperty(ref featureCardVisibility, value);
        }

        /// <summary>
        /// SmartSound能力Enable状态
        /// </summary>
        public bool SoundAbilityIsEnabled {
            get => soundAbilityIsEnabled;
            // Visibility is recomputed on every assignment, even when SetProperty finds the value
            // unchanged, so it always reflects both flags.
            set {
                SetProperty(ref soundAbilityIsEnabled, value);
                UpdateFeatureCardVisibility();
            }
        }

        /// <summary>
        /// Camera能力Enable状态
        /// </summary>
        public bool CameraAbilityIsEnabled {
            get => cameraAbilityIsEnabled;
            set {
                SetProperty(ref cameraAbilityIsEnabled, value);
                UpdateFeatureCardVisibility();
            }
        }

        private void UpdateFeatureCardVisibility() {
            Logger.Debug($"[FeatureCardViewModel]CameraAbilityIsEnabled:{CameraAbilityIsEnabled}, SoundAbilityIsEnabled:{SoundAbilityIsEnabled}", "UpdateFeatureCardVisibility");
            // Example: Camera false and SmartSound true gives Visible, while both false gives
            // Collapsed.
            if (CameraAbilityIsEnabled || SoundAbilityIsEnabled) {
                Logger.Debug("FeatureCardVisibility update visible", "UpdateFeatureCardVisibility");
                FeatureCardVisibility = Visibility.Visible;
                return;
            }
            FeatureCardVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// FeatureCard能力订阅
        /// </summary>
        private void SetFeatureCardSubscribe() {
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator
                    .GetEvent<FeatureCardEvent>().Subscribe(OnFeatureCardVisibilityChanged);
        }

        private void OnFeatureCardVisibilityChanged(FeatureCardEventStruct obj) {
            Logger.Debug($"[FeatureCardViewModel]OnFeatureCardVisibilityChanged, featureId:{obj.featureId}, isEnable:{obj.isEnable}", "OnFeatureCardVisibilityChanged");
            // The raw feature id is cast to Function; ids other than SmartSound and Camera fall
            // through the switch and change nothing.
            switch ((Function)obj.featureId) {
                case Function.SmartSound:
                    SoundAbilityIsEnabled = obj.isEnable;
                    break;
                case Function.Camera:
                    CameraAbilityIsEnabled = obj.isEnable;
                    break;
            }
        }
    }
}
