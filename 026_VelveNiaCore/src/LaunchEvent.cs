/*
 * Delivers a LaunchCmd to ClientMgr, which acts on its type.
 */
using Prism.Events;

namespace VelveNia.Core
{
    public class LaunchEvent : PubSubEvent<LaunchCmd>
    {
    }
}
