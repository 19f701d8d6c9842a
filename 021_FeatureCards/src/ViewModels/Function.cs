/*
 * Names two functions, SmartSound and Camera, numbered from 1 rather than 0.
 */
namespace FeatureCards.ViewModels {
    internal enum Function {
        SmartSound = 1,
        Camera = 2
    }
}
