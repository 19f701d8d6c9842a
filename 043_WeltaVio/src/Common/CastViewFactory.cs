/*
 * Builds the cast menu for a device type by looking up its view class in a fixed map, resolving
 * that class through the Prism container, and calling Init so its menu items exist before the view
 * is returned. Types missing from the map give null after an error log.
 */
using System;
using System.Collections.Generic;
using HwMdcClientW;
using BelvaRel.Util;
using Prism.Ioc;

namespace WeltaVio.Common
{
    public class CastViewFactory
    {
        private static Dictionary<DeviceTypeW, Type> CastViewNameMap = new Dictionary<DeviceTypeW, Type>
        {
            {DeviceTypeW.DeviceType_Pad, typeof(PadCastView) },
            {DeviceTypeW.DeviceType_TV, typeof(TvCastView) },
            {DeviceTypeW.DeviceType_Car, typeof(CarCastView) },
            {DeviceTypeW.DeviceType_Phone, typeof(PhoneCastView) }
        };

        public static CastViewBase CreateCastView(DeviceTypeW type, IContainerExtension container)
        {
            if (!CastViewNameMap.ContainsKey(type))
            {
                Logger.Error($"donot have CastViewInstance, type : {type}");
                return null;
            }
            Logger.Debug($"target type : {type}");
            var targetType = CastViewNameMap[type];
            if (targetType == null)
            {
                Logger.Error($"can not find target type, type : {type}");
                return null;
            }
            Logger.Debug("find target type : " + targetType.Name);
            // Resolving through the container lets the view's constructor receive the container it
            // later passes to MenuItemFactory.
            var result = (CastViewBase)container.Resolve(targetType);
            result.Init();
            return result;
        }
    }
}
