/*
 * Sends weather and city-search requests to hiboard. Each method wraps a WeatherReqData in a
 * HiboardMessageInfo, serializes it with ToJson, posts it to the queryAbilityDetail path, and
 * returns true only when the transport result equals CURL_OK. The reply text lands in the caller's
 * StringBuilder and the request id comes back through the out parameter, so parsing is left to the
 * caller.
 */
using NS_CardTools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static NS_CardWeather.WeatherData;

namespace NS_CardWeather
{
    public class IPCWeather
    {
        public static readonly String ABILITYID = "BUILTIN_WEATHER";


        /// <summary>
        /// 向hiboard 查询天气
        /// </summary>
        /// <param name="data"></param>
        /// <param name="location"></param>
        /// <param name="res"></param> 
        /// <param name="requestId"></param>
        public static bool QryWeather(WeatherReqData data, Location location, StringBuilder res,out String requestId)
        {
            string path = HiboardMessageInfo.GetQurePath(null, "queryAbilityDetail");
            HiboardMessageInfo message = new HiboardMessageInfo("1", "14");
            
            message.data = data;
            message.location = location;
            string requestInfo = message.ToJson();
            
            // Only the masked form from HideSensitiveUserInfo is logged, since this request
            // carries the location.
            sm_log.Info(IPC_Base.HideSensitiveUserInfo(requestInfo));

            // A CURL_OK result says nothing about the reply's own code field, so res may still
            // hold an error reply.
            return IPC_Base.CURL_OK == IPC_Base.QureInfoFromHiboard(path, requestInfo, res, out requestId) ;
        }

       
        /// <summary>
        /// 城市列表查询
        /// </summary>
        /// <param name="key"></param>
        /// <param name="res"></param>
        /// <returns></returns>
        public static bool QueryCityLists(string key, StringBuilder res, out String requestId)
        {
            List<SlotValue> slotValuesList = new List<SlotValue>();
            // Each comma-separated piece becomes one slot value: "A,B" gives two values, an empty
            // key gives one empty value, and a null key throws here.
            string[] slotArr = key.Split(',');
            foreach (var item in slotArr)
            {
                SlotValue value = new SlotValue { real = item };
                slotValuesList.Add(value);
            }
            WeatherReqData data = new WeatherReqData
            {
                abilities = new WeatherReqAbility[]
                {
                    new WeatherReqAbility
                    {
                        abilityId=ABILITYID,
                        intentCategoryId="WeatherCity",
                        selectMode="DIRECT_EXECUTE",
                        slots=new QueryCityListsSlots
                        {
                            searchKeyword=new Slot
                            {
                                name = "searchKeyword",
                                slotType = "string",
                                values = slotValuesList.ToArray()
                            },
                        },
                    }
                },
                needPriority = "1",
            };
            string path = HiboardMessageInfo.GetQurePath(null, "queryAbilityDetail");
            HiboardMessageInfo message = new HiboardMessageInfo("1", "14");
            // Unlike QryWeather, no location is attached and the request is not logged.
            message.data = data;
            string requestInfo = message.ToJson();

            return IPC_Base.CURL_OK == IPC_Base.QureInfoFromHiboard(path, requestInfo, res, out requestId);
        }
    }
}
