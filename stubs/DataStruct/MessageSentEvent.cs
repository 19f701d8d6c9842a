// Stand-in for the message-centre shell's DataStruct.BaseData.MessageSentEvent: the string event its window and modules exchange.
using Prism.Events;

namespace DataStruct.BaseData
{
    public class MessageSentEvent : PubSubEvent<string>
    {
    }
}
