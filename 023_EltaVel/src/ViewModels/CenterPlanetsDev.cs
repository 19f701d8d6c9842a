/*
 * Data object that carries a device id and a preemption flag through a Prism event.
 */
using EltaVel.Common;
using EltaVel.Views;
using VelveNia.Core;
using BelvaRel.Util;
using Prism.Events;

namespace EltaVel.ViewModels
{
    public class CenterPlanetsDev
    {
        //prism中心星订阅事件的传输数据类
        public string curDevId;
        public bool preemptionStatus;
    }
}
