/*
 * One payload shape for every device-card event on a single Prism event type. devCardEventType
 * tells subscribers which other fields are filled: an add carries the card info, a remove carries
 * cardId, an initial load carries the list, and a status or switch change carries its own object.
 * The string fields start empty rather than null.
 */
using System.Collections.Generic;
using Prism.Events;
using HwMdcClientW;

namespace VelveNia.Core
{
    public class DevCardBaseEvent
    {
        public DevCardEventType devCardEventType;
        public CardActCodeW cardActCodeW;
        public MdcAccessoriesCardDataInfoW mdcAccessoriesCardDataInfoW;
        public MdcCardStatusW mdcCardStatusW;
        public MdcCardSwitchW mdcCardSwitchW;
        public List<MdcAccessoriesCardDataInfoW> mdcAccessoriesCardDataInfoWList;
        public string cardId = string.Empty;
        public string modelId = string.Empty;
        public string devId = string.Empty;
        public string cardName = string.Empty;
    }

    public class DevCardEvent : PubSubEvent<DevCardBaseEvent>
    {
    }
}
