/*
 * Prism pub-sub event with a bool payload; it adds no members.
 */
using Prism.Events;

namespace VelveNia.Core
{
    public class SuperNoticeMainWindowsTipShow : PubSubEvent<bool>
    {
    }
}
