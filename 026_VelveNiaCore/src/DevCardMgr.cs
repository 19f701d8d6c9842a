/*
 * Bridges device-card traffic between the UI and the card wrapper, using the one DevCardEvent in
 * both directions. Init gets the wrapper from ClientMgr, which therefore must be initialised
 * first; if the wrapper is null, Init returns before subscribing anything. Filtered handlers turn
 * UI click, switch and load events into wrapper calls. Wrapper callbacks publish add, remove,
 * status and switch events back on the same event type. The type filters keep the UI-side handlers
 * from firing on the manager's own publications. UnInit undoes both sides and disposes the
 * wrapper.
 */
using System;
using System.Collections.Generic;
using BelvaRel.Util;
using HwMdcClientW;
using Prism.Events;


namespace VelveNia.Core
{
    // VelveNia侧 设备卡片管理
    public class DevCardMgr : Singleton<DevCardMgr>
    {
        /// <summary>
        /// This is null before Init, after UnInit, or when ClientMgr had no client to create it
        /// from; UnInit checks it for that reason.
        /// </summary>
        public HwMdcDevCardWraper hwMdcDevCardWraper;

        public void Init()
        {
            Logger.Warn("[DevCardMgr] Init", "Init");

            // The result is null when ClientMgr has no client, and that is the case tested just
            // below.
            hwMdcDevCardWraper = ClientMgr.GetInstance.CreateDevCardMgrProxy();

            if (hwMdcDevCardWraper == null)
            {
                Logger.Warn("[DevCardMgr] Init hwMdcDevCardWraper null", "Init");
                return;
            }

            // 事件订阅
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevCardEvent>()
                .Subscribe(DevCardClick, filter => filter.devCardEventType == DevCardEventType.DEV_CARD_CLICK);

            //消息至VelveNia
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevCardEvent>()
                .Subscribe(DevCardSwitchClick, filter => filter.devCardEventType == DevCardEventType.DEV_CARD_SWITCH_CLICK);

            //加载已添加的设备卡片
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevCardEvent>()
                .Subscribe(DevCardInitLoad, filter => filter.devCardEventType == DevCardEventType.DEV_CARD_INIT_LOAD);


            // 订阅Device的回调事件
            hwMdcDevCardWraper.OnDevCardAddEvent += CardMgrOnDevCardAddEvent;
            hwMdcDevCardWraper.OnDevCardRemoveEvent += CardMgrOnDevCardRemoveEvent;
            hwMdcDevCardWraper.OnDevCardStatusNotify += CardMgrOnDevCardStatusNotify;
            hwMdcDevCardWraper.OnDevCardSwitchNotify += CardMgrOnDevCardSwitchNotify;

            Logger.Warn("[DevCardMgr] Init Finished", "Init");
        }

        /// <summary>
        /// The Prism subscriptions are removed together with the wrapper callbacks.
        /// </summary>
        public void UnInit()
        {
            Logger.Warn("[DevCardMgr] UnInit", "UnInit");
            if (hwMdcDevCardWraper == null)
            {
                Logger.Warn("[DevCardMgr] UnInit hwMdcDevCardWraper null", "UnInit");
                return;
            }

            // 取消订阅Device的回调事件
            hwMdcDevCardWraper.OnDevCardAddEvent -= CardMgrOnDevCardAddEvent;
            hwMdcDevCardWraper.OnDevCardRemoveEvent -= CardMgrOnDevCardRemoveEvent;
            hwMdcDevCardWraper.OnDevCardStatusNotify -= CardMgrOnDevCardStatusNotify;
            hwMdcDevCardWraper.OnDevCardSwitchNotify -= CardMgrOnDevCardSwitchNotify;

            // 取消UI事件订阅
            var devCardEvent = Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevCardEvent>();
            // Prism removes a subscription by its action delegate, so the filters given at
            // Subscribe need not be repeated here.
            devCardEvent.Unsubscribe(DevCardClick);
            devCardEvent.Unsubscribe(DevCardSwitchClick);
            devCardEvent.Unsubscribe(DevCardInitLoad);

            // dispose
            hwMdcDevCardWraper.Dispose();
            hwMdcDevCardWraper = null;

            Logger.Warn("[DevCardMgr] UnInit Finished", "UnInit");
        }

        private void DevCardClick(DevCardBaseEvent devCardBaseEvent)
        {
            Logger.Debug("Dev Card Click, ModelId:" + devCardBaseEvent.modelId + ", CardId:" + devCardBaseEvent.cardId, "DevCardClick");

            // A plain click always sends CARD_ACTCODE_CLICK, whatever cardActCodeW the event
            // carried.
            hwMdcDevCardWraper.HandleDevCardOperation(devCardBaseEvent.modelId, devCardBaseEvent.cardId,
                                                      CardActCodeW.CARD_ACTCODE_CLICK);
        }

        private void DevCardSwitchClick(DevCardBaseEvent devCardBaseEvent)
        {
            Logger.Debug("DevCardSwitchClick", "DevCardSwitchClick");

            // Null, empty or whitespace ids stop the call. For example, cardId "  " logs a warning
            // and nothing is sent to the wrapper.
            if (string.IsNullOrWhiteSpace(devCardBaseEvent.cardId)||string.IsNullOrWhiteSpace(devCardBaseEvent.modelId))
            {
                Logger.Warn("DevCardSwitchClick, cardId or modelId is null.", "DevCardSwitchClick");
                return;
            }
            Logger.Debug("Dev Card switch Click, ModelId:" + devCardBaseEvent.modelId + ", CardId:" + 
                devCardBaseEvent.cardId + ", " + $"Switch:{devCardBaseEvent.cardActCodeW}", "DevCardSwitchClick");

            // Unlike a plain click, a switch click forwards the action code carried by the event.
            hwMdcDevCardWraper.HandleDevCardOperation(devCardBaseEvent.modelId, devCardBaseEvent.cardId,
                devCardBaseEvent.cardActCodeW);
        }

        private void DevCardInitLoad(DevCardBaseEvent devCardBaseEvent)
        {
            // The log reads the list's Count, so a publisher of DEV_CARD_INIT_LOAD must set
            // mdcAccessoriesCardDataInfoWList.
            Logger.Debug($"DevCardInitLoad, accCardList count:{devCardBaseEvent.mdcAccessoriesCardDataInfoWList.Count}", "DevCardInitLoad");
            List<MdcAccessoriesCardDataInfoW> accessoriesCardDataInfoWList = devCardBaseEvent.mdcAccessoriesCardDataInfoWList;

            hwMdcDevCardWraper.GetAllDeviceCard(accessoriesCardDataInfoWList);
        }

        /// <summary>
        /// 卡片添加事件
        /// </summary>
        /// <param name="newCardInfo"></param>
        private void CardMgrOnDevCardAddEvent(MdcAccessoriesCardDataInfoW newCardInfo)
        {
            // Each callback builds a new payload. Only the type and the card info are set, so
            // cardId, modelId and the other strings stay empty.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevCardEvent>().Publish(new DevCardBaseEvent
            {
                devCardEventType = DevCardEventType.DEV_CARD_ADD,
                mdcAccessoriesCardDataInfoW = newCardInfo
            });
        }

        /// <summary>
        /// 卡片删除事件
        /// </summary>
        /// <param name="newCardInfo"></param>
        private void CardMgrOnDevCardRemoveEvent(string newCardInfo)
        {
            // The incoming string is stored as cardId, and it is the only field besides the type
            // that a remove event fills.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevCardEvent>().Publish(new DevCardBaseEvent
            {
                devCardEventType = DevCardEventType.DEV_CARD_REMOVE,
                cardId = newCardInfo
            });
        }

        /// <summary>
        /// 卡片状态改变事件
        /// </summary>
        /// <param name="cardStatus"></param>
        private void CardMgrOnDevCardStatusNotify(MdcCardStatusW cardStatus)
        {
            // Status changes are republished with only mdcCardStatusW set.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevCardEvent>().Publish(new DevCardBaseEvent
            {
                devCardEventType = DevCardEventType.DEV_CARD_STATUS,
                mdcCardStatusW = cardStatus
            });
        }
        
        /// <summary>
        /// 卡片开关改变事件
        /// </summary>
        /// <param name="mdcCardSwitchW"></param>
        private void CardMgrOnDevCardSwitchNotify(MdcCardSwitchW mdcCardSwitchW)
        {
            // Switch changes are republished with only mdcCardSwitchW set, under a different type
            // from the UI's DEV_CARD_SWITCH_CLICK, so DevCardSwitchClick does not receive them.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevCardEvent>().Publish(new DevCardBaseEvent
            {
                devCardEventType = DevCardEventType.DEV_CARD_SWITCH,
                mdcCardSwitchW = mdcCardSwitchW
            });
        }
    }
}
