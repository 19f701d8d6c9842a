/*
 * Plain data classes for the hiboard weather exchange; CityListItemCity is the only one with
 * logic. The request types describe the device location and the abilities asked for, down to slot
 * values that carry search keywords. The weather reply runs from WeatherRes through
 * WeatherResData, WeatherAbility and WeatherCommand to a body whose templateContent is a string.
 * The WeatherTemplateContent tree gives the shape of current conditions, hourly and daily
 * forecasts, air quality, alerts and city. The city-search reply runs from CityListRes down to
 * CityListItemCity entries, which compare equal by place names.
 */
using System;

namespace NS_CardWeather
{
    /// <summary>
    /// Latitude and longitude are kept as strings, so no numeric range is checked when they are
    /// set.
    /// </summary>
    public class LonLat
    {
        // 坐标系统
        public string locationSystem { get; set; }
        // 纬度
        public string lat { get; set; }
        // 经度
        public string lon { get; set; }
    }
    /// <summary>
    /// Each address level is a separate string, from country down to the detailed address.
    /// </summary>
    public class LocationAddress
    {
        // 国家
        public string country { get; set; }
        // 行政省（直辖市）
        public string province { get; set; }
        // 市（县）
        public string city { get; set; }
        // 区（镇）
        public string district { get; set; }
        // 详细地址
        public string detailAddress { get; set; }
    }
    /// <summary>
    /// IPCWeather.QryWeather attaches this to the weather request; the city search sends none.
    /// </summary>
    public class Location
    {
        // 经纬度
        public LonLat lonLat { get; set; }
        // 设备公网IP地址
        public string IP { get; set; }
        // 地理位置详细信息
        public LocationAddress address { get; set; }
    }

    /// <summary>
    /// slots is typed object so each intent can supply its own slot class. The city search fills it
    /// with QueryCityListsSlots and sets intentCategoryId to WeatherCity.
    /// </summary>
    public class WeatherReqAbility
    {
        // 车服务的ID,可以以多个，固定是BUILTIN_WEATHER
        public string abilityId { get; set; }
        // 意图，固定为WeatherCurrent
        public string intentCategoryId { get; set; }
        // 指令模式，固定为DIRECT_EXECUTE
        public string selectMode { get; set; }
        // 具体意图参数
        public object slots { get; set; }
    }

    /// <summary>
    /// Listed in WeatherReqData.relatedPkgs; both members are strings.
    /// </summary>
    public class WeatherReqRelatedPkg
    {
        // 包名
        public string pkgName { get; set; }
        // 版本名
        public string pkgVersion { get; set; }
    }

    
    /// <summary>
    /// This payload goes into HiboardMessageInfo.data. The city search fills only abilities and
    /// needPriority, leaving relatedPkgs and adParam null.
    /// </summary>
    public class WeatherReqData
    {
        // 指定查询某个产品包
        public WeatherReqAbility[] abilities { get; set; }
        // 界面采集的相关包信息
        public WeatherReqRelatedPkg[] relatedPkgs { get; set; }
        // 是否需要关联卡片排序，0：不需要；1：需要
        public string needPriority { get; set; }
        public string adParam { get; set; }
    }

    /// <summary>
    /// Carries device, user, locale and time fields alongside location and data. Every scalar value
    /// here is a string, the timestamp included.
    /// </summary>
    public class WeatherReq
    {
        // 报文协议版本
        public string version { get; set; }
        // 设备ID
        public string deviceId { get; set; }
        // 设备ID类型
        public string deviceIdType { get; set; }
        // 用户ID
        public string userId { get; set; }
        // 用户accessToken
        public string accessToken { get; set; }
        // 用户使用语言的地区
        public string region { get; set; }
        // 用户手机使用语言
        public string language { get; set; }
        // 终端设备类型
        public string phoneType { get; set; }
        // 网络制式(2G/3G/4G/5G/...)
        public string net { get; set; }
        // 终端系统版本
        public string sysVer { get; set; }
        // 渠道号
        public string channelId { get; set; }
        // 命令标识
        public string cmdId { get; set; }
        // 命令交互的版本号
        public string cmdVer { get; set; }
        // 设备当前位置信息
        public Location location { get; set; }
        // 当前时间
        public string ts { get; set; }
        // 时区ID
        public string timeZone { get; set; }
        // 应用包名
        public string appPackage { get; set; }
        // 设备类型
        public string deviceType { get; set; }
        /// <summary>
        /// This is the same payload type that IPCWeather assigns to HiboardMessageInfo.data.
        /// </summary>
        public WeatherReqData data { get; set; }
    }

    public class WeatherCommandHead
    {
        // 消息命名空间CardWeather
        public string Namespace { get; set; }
        // 消息名称Render
        public string name { get; set; }
    }

    /// <summary>
    /// impType and minPlatformVer are long, while needAuthInfo, documented as 0 or 1, is a string.
    /// </summary>
    public class WeatherCommandBodyCard
    {
        // sdk协议版本，当前版本号1.0.0.0
        public string version { get; set; }
        // 会话标识
        public string cardId { get; set; }
        // 模板ID
        public string tempateId { get; set; }
        // 卡片名称
        public string name { get; set; }
        // 推送场景 0：天气变化触发推送卡片；1：定位触发推送卡片
        public long impType { get; set; }
        // SDK网页URL，打开为包含SDK页面的WebView
        public string url { get; set; }
        // 页面协议
        public string parameters { get; set; }
        // 信息完整性校验码,SHA256算法计算
        public string cardTemplateIntegritySign { get; set; }
        // 对终端SDK的最低版本要求
        public long minPlatformVer { get; set; }
        // 是否需要进行身份认证，0：不需要；1：需要
        public string needAuthInfo { get; set; }
        // 意图调用的原始指令
        public string triggerReason { get; set; }
    }
    /// <summary>
    /// Both members are text, including the numeric alert category.
    /// </summary>
    public class WeatherCommandBodyEventInfo
    {
        // 告警类型,用数字来表示
        public string eventCategory { get; set; }
        // 灾害告警效期日期时间(yyyyMMddHHmmss)
        public string effectiveTime { get; set; }
    }

    public class WeatherTemplateContentAbility
    {
        // 产品包名
        public string name { get; set; }
        // 语言
        public string language { get; set; }
        // 厂商定义的天气服务逻辑ID,和请求的服务逻辑ID一致
        public string abilityId { get; set; }
        // 产品包显示hag
        public string logoUrl { get; set; }
    }
    /// <summary>
    /// The query window bounds stay as formatted strings; converting them to dates is left to
    /// whoever reads them.
    /// </summary>
    public class WeatherTemplateContentExtendInfo
    {
        // 意图名称
        public string intentName { get; set; }
        // 第三方推送的天气卡片的查询起始时间（yyyyMMddHHmmss）
        public string startTime { get; set; }
        // 第三方推送的天气卡片的查询结束时间（yyyyMMddHHmmss）
        public string endTime { get; set; }
        // 天气客户端版本
        public string clientVersion { get; set; }
        // 产品包名
        public string prodPkgName { get; set; }
        // 设备ID
        public string deviceId { get; set; }
    }
    /// <summary>
    /// Appears as an array in WeatherTemplateContent, so one reply can name several sources.
    /// </summary>
    public class WeatherTemplateContentDataSource
    {
        // 天气数据来源厂商Logo文件名
        public string logoName { get; set; }
        // 天气数据来源厂商英文简称
        public string cpBrand { get; set; }
        // 天气数据来源厂商名称
        public string name { get; set; }
        // 语言
        public string language { get; set; }
        // 上报天气数据的厂商天气服务逻辑ID
        public string abilityId { get; set; }
        // 厂商Logo的URL地址
        public string logoUrl { get; set; }
    }

    /// <summary>
    /// level is a string here but an int in WeatherTemplateContentItemLiveInfo, though both
    /// describe a life index level.
    /// </summary>
    public class WeatherTemplateContentItemAdditionalLiveInfoLevel
    {
        // 生活指数级别
        public string level { get; set; }
        // 日期（yyyy）-MM-dd格式，其中年月日间隔符可以自定义
        public string day { get; set; }
        // 提示性建议
        public string content { get; set; }
        // 生活指数状态，有效值：forecast（预报）、hour（小时）、current（实况）
        public string status { get; set; }
    }
    public class WeatherTemplateContentItemAdditionalLiveInfoMobileLink
    {
        // 手机网页链接
        public string webURL { get; set; }
    }

    /// <summary>
    /// Holds one named index with a list of per-day levels, unlike
    /// WeatherTemplateContentItemLiveInfo, which holds one level per entry.
    /// </summary>
    public class WeatherTemplateContentItemAdditionalLiveInfo
    {
        // 附加生活指数代码
        public string code { get; set; }
        // 生活指数数据列表
        public WeatherTemplateContentItemAdditionalLiveInfoLevel[] levelList { get; set; }
        // 生活指数名
        public string name { get; set; }
        /// <summary>
        /// Held as a long, like the other update and publish times in these classes; the unit is
        /// not fixed here.
        /// </summary>
        public long updatetime { get; set; }
        // 跳转链接
        public WeatherTemplateContentItemAdditionalLiveInfoMobileLink mobileLink { get; set; }
    }
    public class WeatherTemplateContentItemConditionComfortLink
    {
        // 舒适度指数h5跳转页面
        public string webURL { get; set; }
    }
    public class WeatherTemplateContentItemConditionMobileLink
    {
    }

    /// <summary>
    /// weatherid and cnweatherid are long here, while the daily and hourly classes use int for
    /// cnweatherid. humidity is a string and pressure is the only double.
    /// </summary>
    public class WeatherTemplateContentItemCondition
    {
        // 舒适度跳转链接
        public WeatherTemplateContentItemConditionComfortLink comfortLink { get; set; }
        // 风力等级
        public int windlevel { get; set; }
        // 紫外线指数
        public int uVIndex { get; set; }
        // 体感温度
        public int realfeel { get; set; }
        // 风向
        public string winddir { get; set; }
        // 气压
        public double pressure { get; set; }
        // 天气表象
        public long weatherid { get; set; }
        // 当前气温
        public int temperature { get; set; }
        // 国内天气国标id
        public long cnweatherid { get; set; }
        // 相对湿度
        public string humidity { get; set; }
        // 风速
        public int windspeed { get; set; }
        // 更新时间
        public long updatetime { get; set; }
    }
    /// <summary>
    /// One life index entry per array element, with an integer level and its own update time.
    /// </summary>
    public class WeatherTemplateContentItemLiveInfo
    {
        // 生活指数项目
        public string code { get; set; }
        // 指数级别
        public int level { get; set; }
        // 指数名称
        public string name { get; set; }
        // 更新时间
        public long updatetime { get; set; }
        // 日期（yyyy）-MM-dd格式，其中年月日间隔符可以自定义
        public string day { get; set; }
        // 提示性建议
        public string content { get; set; }
        // 生活指数状态，有效值：forecast（预报）、hour（小时）、current（实况）
        public string status { get; set; }
    }
    /// <summary>
    /// type carries the numeric alert code and TypeName the text name. The two lists below are
    /// separate, and this class does not map one to the other.
    /// </summary>
    public class WeatherTemplateContentItemAlert
    {
        // 告警标题
        public string title { get; set; }
        // 告警区域
        public string areaName { get; set; }
        // 告警级别数值
        public int level { get; set; }
        // 告警级别
        public string levelName { get; set; }
        // 发布时间
        public long publictime { get; set; }
        // 告警类型数值，具体说明如下：(暂只支持北京市的预警信息)
        //  1：台风
        //　2：暴雨
        //　3：暴雪
        //　4：寒潮
        //　5：大风
        //　6：沙尘暴
        //　7：高温
        //　8：干旱
        //　9：雷电
        //　10：冰雹
        //　11：霜冻
        //　12：大雾
        //　13：霾
        //　14：道路结冰
        //　15：森林火险
        //　16：森林火险
        //　22：臭氧
        //　23：雷雨大风
        //　24：冰冻
        //　26：洪水
        public int type { get; set; }
        // 告警类型，具体说明如下：
        //  高温
        //　低温
        //　严寒
        //　寒冷
        //　霜冻
        //　寒潮
        //　大风
        //　浮尘
        //　沙尘暴
        //　强沙尘暴
        //　雷电
        //　雷电
        //　冰雹
        //　灰霾
        //　大雾
        //　暴雨
        //　雷暴
        //　雪灾
        //　暴雪
        //　道路结冰
        //　台风
        //　洪水
        //　龙卷风
        //　空气重污染
        //　森林火险
        //　干旱
        //　山洪
        //　泥石流
        //　地质灾害
        //　臭氧
        //　臭氧污染
        //　雷雨大风
        //　冰冻
        //　干冷
        //　干热
        //　热浪
        public string TypeName { get; set; }
    }

    /// <summary>
    /// administrativearea holds one area while supplementalAdminAreas holds further ones, each an
    /// AdminArea.
    /// </summary>
    public class WeatherTemplateContentItemCity
    {
        // 城市code
        public string citycode { get; set; }
        // 城市最上层一级行政区划名称(比如省,直辖市)
        public string provincename { get; set; }
        // 城市一级行政区划名称(比如国家)
        public string countryname { get; set; }
        // 城市时区
        public string timezone { get; set; }
        // 城市位置名称
        public string name { get; set; }
        // 城市英文名称
        public string englishCityName { get; set; }
        public AdminArea administrativearea { get; set; }
        // 行政区划代码
        public string adminCityCode { get; set; }
        public AdminArea[] supplementalAdminAreas { get; set; }
    }
    public class AdminArea
    {
        // 行政区划英文名称
        public string englishName { get; set; }
        // 行政区划层级,从1到6
        public int level { get; set; }
        // 行政区划名称
        public string localizedname { get; set; }
    }

    /// <summary>
    /// The day part of a daily forecast; weatherid is long but cnweatherid is int.
    /// </summary>
    public class WeatherTemplateContentItemDailysWeatherConditionDay
    {
        // 天气表象
        public long weatherid { get; set; }
        // 风力等级
        public int windlevel { get; set; }
        // 国内天气国标id
        public int cnweatherid { get; set; }
        // 风速
        public int windspeed { get; set; }
        // 风向
        public string winddir { get; set; }
    }
    /// <summary>
    /// One forecast day. publictime and the sun and moon rise and set times are longs, and
    /// moonphase holds one of the names listed below as text.
    /// </summary>
    public class WeatherTemplateContentItemDailysWeather
    {
        // 当前日期对应的节日
        public string currentFestival { get; set; }
        public long publictime { get; set; }
        // 最高温度
        public int maxtemp { get; set; }
        // 最低温度
        public int mintemp { get; set; }
        // 空气质量可读结果
        public string aqivaluetext { get; set; }
        public WeatherTemplateContentItemDailysWeatherConditionDay conditionDay { get; set; }
        // 空气质量建议值
        public int aqivalue { get; set; }
        // 月相枚举
        // newmoon（新月）：对应图标名称：moon_new
        // waxingcrescent（蛾眉月）：对应图标名称：moon_waxing_crescent
        // brokenwane（下弦月）：对应图标名称：moon_broken_wane
        // lastquarter（残月）：对应图标名称：moon_last_quarter
        // fullmoon（满月）：对应图标名称：moon_full
        // waningcrescent（蛾眉月）：对应图标名称：moon_waning_crescent
        // brokenwax（上弦月）：对应图标名称：moon_broken_wax
        // firstquarter（峨眉月）：对应图标名称：moon_first_quarter
        public string moonphase { get; set; }
        // 预报的日出时间
        public long sunRise { get; set; }
        // 预报的日落时间
        public long sunSet { get; set; }
        // 预报的月出时间
        public long moonRise { get; set; }
        // 预报的月落时间
        public long moonSet { get; set; }
    }
    /// <summary>
    /// Wraps the daily array in its own object, so the reply nests it one level under dailys.
    /// </summary>
    public class WeatherTemplateContentItemDailys
    {
        public WeatherTemplateContentItemDailysWeather[] dailyweathers { get; set; }
    }

    /// <summary>
    /// co is the only double and the other pollutant readings are ints. aqivaluetext is a string
    /// even though its grades are listed as numbers.
    /// </summary>
    public class WeatherTemplateContentItemAqi
    {
        // 二氧化氮
        public int no2 { get; set; }
        // 一氧化碳
        public double co { get; set; }
        // 臭氧
        public int o3 { get; set; }
        // PM2.5
        public int pm25 { get; set; }
        // 二氧化硫
        public int so2 { get; set; }
        // PM10
        public int pm10 { get; set; }
        // 空气质量指数数值
        public int aqivalue { get; set; }
        // 空气质量评价等级
        // 优：3
        // 良：2
        // 轻度：1
        // 中度：-1
        // 重度：-2
        // 严重：-3
        public string aqivaluetext { get; set; }
        // 空气质量描述
        public string aqidesc { get; set; }
    }

    /// <summary>
    /// date is a long timestamp, and every reading here is an int.
    /// </summary>
    public class WeatherTemplateContentItemHourlyWeather
    {
        // 预报时间
        public long date { get; set; }
        // 天气系统预定义的图标ID枚举
        public int weatherid { get; set; }
        // 预报温度
        public int temp { get; set; }
        // 预报降水概率
        public int rainprobability { get; set; }
        // 国内天气国标ID
        public int cnweatherid { get; set; }
        // 预报时间是否为白天(true为白天，false为夜间)
        public bool Isdaynight { get; set; }
    }
    /// <summary>
    /// Wraps the hourly array the same way WeatherTemplateContentItemDailys wraps the daily one.
    /// </summary>
    public class WeatherTemplateContentItemHourlys
    {
        public WeatherTemplateContentItemHourlyWeather[] hourlyweathers { get; set; }
    }
    /// <summary>
    /// Groups every section for one location; the reference-type members stay null unless set.
    /// </summary>
    public class WeatherTemplateContentItem
    {
        public WeatherTemplateContentItemAdditionalLiveInfo[] additionalLiveInfos{ get; set; }
        public WeatherTemplateContentItemCondition condition{ get; set; }
        public WeatherTemplateContentItemLiveInfo[] liveInfos{ get; set; }
        public WeatherTemplateContentItemAlert[] alert{ get; set; }
        public WeatherTemplateContentItemCity city{ get; set; }
        public WeatherTemplateContentItemDailys dailys{ get; set; }
        public WeatherTemplateContentItemAqi aqi{ get; set; }
        public WeatherTemplateContentItemHourlys hourlys { get; set; }
    }
    
    /// <summary>
    /// The top of the template tree. items is an array, so the content may hold more than one
    /// location's set of sections.
    /// </summary>
    public class WeatherTemplateContent
    {
        public WeatherTemplateContentAbility ability { get; set; }
        public WeatherTemplateContentExtendInfo extendInfo { get; set; }
        public WeatherTemplateContentDataSource[] dataSource { get; set; }
        public WeatherTemplateContentItem[] items { get; set; }
    }

    /// <summary>
    /// templateContent is a string rather than a WeatherTemplateContent, so reading the weather
    /// needs a second parse of that text after the outer reply is read.
    /// </summary>
    public class WeatherCommandBody
    {
        // 天气卡片模板类型，固定为BUILTIN_WEATHER_INFORMATION
        public string templateType { get; set; }
        public string templateContent { get; set; }
        // 天气类型
        public string triggerReason { get; set; }
        public WeatherCommandBodyCard card { get; set; }
        public WeatherCommandBodyEventInfo eventInfo { get; set; }
    }

    /// <summary>
    /// One entry of WeatherAbility.commands: a head naming the message and a body with the card and
    /// template content.
    /// </summary>
    public class WeatherCommand
    {
        public WeatherCommandHead head { get; set; }
        public WeatherCommandBody body { get; set; }
    }

    /// <summary>
    /// Details of the app linked to an ability; versionCode and minPlatformVer are longs and the
    /// rest are strings.
    /// </summary>
    public class WeatherRelateApp
    {
        public string appId { get; set; }
        public string pkgName { get; set; }
        public long versionCode { get; set; }
        public long minPlatformVer { get; set; }
        public string name { get; set; }
        public string iconUrl { get; set; }
        public string versionName { get; set; }
    }
    /// <summary>
    /// WeatherAbility1 and WeatherAbility2 nest as WeatherAbility.ability.ability; the outer one
    /// pairs the ability details with the related app.
    /// </summary>
    public class WeatherAbility1
    {
        public WeatherAbility2 ability { get; set; }
        public WeatherRelateApp relateApp { get; set; }
    }
    public class WeatherAbility2
    {
        public string abilityId { get; set; }
        public string name { get; set; }
        public string iconUrl { get; set; }
        public string iconIntegritySign { get; set; }
        public string url { get; set; }
    }

    /// <summary>
    /// One entry of WeatherResData.abilities, carrying the commands whose bodies hold the template
    /// content. priority is a string.
    /// </summary>
    public class WeatherAbility
    {
        public string abilityId { get; set; }
        public WeatherAbility1 ability { get; set; }
        public WeatherCommand[] commands { get; set; }
        public string intentCategoryId { get; set; }
        public string priority { get; set; }
    }

    public class WeatherRecAbility
    {
        public string abilityId { get; set; }
        public string adId { get; set; }
    }
    public class WeatherRecAbilities
    {
        public WeatherRecAbility[] recommendAbilities { get; set; }
    }

    /// <summary>
    /// recommendAbilities wraps its array in WeatherRecAbilities, so it sits one level deeper than
    /// abilities.
    /// </summary>
    public class WeatherResData
    {
        public WeatherAbility[] abilities { get; set; }
        public WeatherRecAbilities recommendAbilities { get; set; }
        public string adParamRsp { get; set; }
    }

    /// <summary>
    /// code is a string, so success checks compare text such as 11000 rather than numbers.
    /// </summary>
    public class WeatherRes
    {
        // 11000:成功
        // 160000001:客户端无法连接到系统
        public string code { get; set; }
        // 描述
        public string desc { get; set; }
        // 扩展字段
        public string ext { get; set; }
        public WeatherResData data { get; set; }
    }

    /// <summary>
    /// A reduced reply shape for city search. Only the path to templateContent is modelled, through
    /// CityListResData, CityListResAbility, CityListCommand and CityListCommandBody.
    /// </summary>
    public class CityListRes
    {
        // 11000:成功
        // 160000001:客户端无法连接到系统
        public string code { get; set; }
        // 描述
        public string desc { get; set; }
        public CityListResData data { get; set; }
    }

    public class CityListResData
    {
        public CityListResAbility[] abilities { get; set; }
      
    }


    public class CityListResAbility
    {
        public CityListCommand[] commands { get; set; }
    }

    public class CityListCommand
    {
        public CityListCommandBody body { get; set; }
    }

    public class CityListCommandBody
    {
        /// <summary>
        /// This is a string here too, so the city items inside need a second parse.
        /// </summary>
        public string templateContent { get; set; }
    }

    public class CityListTemplateContent
    {
        public CityListItem[] items { get; set; }
    }

    public class CityListItem
    {
        public CityListItemCity[] citys { get; set; }
    }
    public class CityListItemCity
    {
        /// <summary>
        /// Starts every member non-null and empty, so a freshly built instance can be compared
        /// without touching a null nested object.
        /// </summary>
        public CityListItemCity()
        {
            citycode = "";
            localizedname = "";
            country = new LocalNameInfo { id = "", localizedname = "" };
            administrativearea = new LocalNameInfo { id = "", localizedname = "" };
        }
        /// <summary>
        /// 重写equal方法 根据地区名字判断
        /// </summary>
        /// <param name="obj"></param> 
        public override bool Equals(Object obj)
        {
            // An argument that is null or not a CityListItemCity is reported as unequal here.
            CityListItemCity cityitem = obj as CityListItemCity;
            if (cityitem == null)
            {
                return false;
            }
            try
            {
                // Only the three names are compared, using string ==, which is ordinal; citycode
                // and the ids are ignored. Two entries with the same names but different codes
                // therefore count as equal.
                if (country.localizedname == cityitem.country.localizedname && localizedname == cityitem.localizedname
                    && administrativearea.localizedname == cityitem.administrativearea.localizedname)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                // Reached when country or administrativearea is null on either side. The
                // constructor avoids this, but a later assignment can cause it; such pairs count
                // as unequal.
                return false;
            } 
        }
        /// <summary>
        /// The setter accepts null; Equals then treats the instance as unequal to any other.
        /// </summary>
        public LocalNameInfo country { get; set; }
        public string citycode { get; set; }
        public string localizedname { get; set; }
        public LocalNameInfo administrativearea { get; set; }
    }
    public class LocalNameInfo
    {
        public string localizedname { get; set; }
        public string id { get; set; }
    }

    /// <summary>
    /// The slot container for the WeatherCity intent, filled by IPCWeather.QueryCityLists. Its
    /// members are public fields, not properties.
    /// </summary>
    public class QueryCityListsSlots
    {
        public Slot searchKeyword;
    }
    public class Slot
    {
        //意图名称
        public string name;
        //意图类型 固定为string
        public string slotType;
        /// <summary>
        /// Holds one entry per comma-separated piece of the search key.
        /// </summary>
        public SlotValue[] values;
    }
    public class SlotValue
    {
        //官方名称
        public string real;
    }
}
