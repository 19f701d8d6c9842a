/*
 * Turns a camera card on or off by logging the request and publishing a FeatureCardEvent, with
 * featureId 2 and the requested isEnable flag, through the event aggregator held by the
 * EventAggregatorRepository singleton.
 */
using VelveNia.Core;
using BelvaRel.Util;

namespace SmartCamera.ViewModels
{
    class SmartCameraViewModel
    {
        public void EnableCameraCard()
        {
            Logger.Debug("[SmartCameraViewModel]Enable camera card", nameof(EnableCameraCard));
            PublishCameraEvent(true);
        }

        public void DisableCameraCard()
        {
            Logger.Debug("[SmartCameraViewModel]Disable camera card", nameof(DisableCameraCard));
            PublishCameraEvent(false);
        }

        public void PublishCameraEvent(bool isEnable)
        {
            FeatureCardEventStruct featureItem = new FeatureCardEventStruct() { featureId = 2, isEnable = isEnable };
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<FeatureCardEvent>().Publish(featureItem);
        }
    }
}
