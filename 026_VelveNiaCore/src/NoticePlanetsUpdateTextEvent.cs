/*
 * Prism event delivering an ErrorTextMsg, a device id plus tip text.
 */
using Prism.Events;

namespace VelveNia.Core
{
    public class NoticePlanetsUpdateTextEvent : PubSubEvent<ErrorTextMsg>
    {

    }
}
