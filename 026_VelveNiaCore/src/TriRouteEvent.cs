/*
 * Prism pub-sub event whose subscribers receive a string payload.
 */
using BelvaRel.Util;
using Prism.Events;
using System;

namespace VelveNia.Core
{
    public class TriRouteEvent : PubSubEvent<String>
    {
		
	}
}
