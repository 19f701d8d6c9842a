/*
 * A void delegate that takes one string argument named devId.
 */
using System;

namespace VelveNia.Views.PlanetsControls
{
    public delegate void SyncStartAnimation(String devId );
}
