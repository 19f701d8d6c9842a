/*
 * Prism event carrying UpdateOtherDevClickStateStruct, a device id with a bool state.
 */
using Prism.Events;

namespace VelveNia.Core
{
    public class UpdateOtherDevClickStateEvent : PubSubEvent<UpdateOtherDevClickStateStruct>
    {
        public UpdateOtherDevClickStateEvent() : base() { }
    }
}
