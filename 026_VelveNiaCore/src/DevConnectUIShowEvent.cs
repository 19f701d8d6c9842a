/*
 * Prism pub-sub event carrying an int payload; it defines no members.
 */
using Prism.Events;

namespace VelveNia.Core
{
    public class DevConnectUIShowEvent : PubSubEvent<int>
    {
        
    }
}
