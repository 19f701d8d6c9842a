/*
 * A void delegate that takes one string devId; matching handlers can be combined.
 */
using System;

namespace VelveNia.Views.PlanetsControls
{
    public delegate void SyncConnectFailMsgTime(String devId);
}
