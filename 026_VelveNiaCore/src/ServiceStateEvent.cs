/*
 * Declares a Prism publish/subscribe event whose payload is one boolean.
 */
using Prism.Events;

namespace VelveNia.Core
{
    public class ServiceStateEvent : PubSubEvent<bool>
    {
    }
}
