/*
 * Fetches weather for the card, falls back to a cached copy of the last good response, and turns
 * either into display fields, image paths and background paths in UIData. QueryWeather or
 * QueryWeatherData calls IPCWeather, and resolveData unwraps the JSON envelope and the embedded
 * templateContent. Good fresh responses are written to weatherData.bin under sm_mutex.
 * ReadOldWeatherData and ReadLastAddress read that file back under the same mutex.
 * ReadOldWeatherData also records the cache age in the static sm_oldDataHours, which
 * ParseWeatherData later uses to move the current readings forward through the hourly forecast.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using System.Text.RegularExpressions;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using log4net;
using NS_CardTools;
using NS_Controls;

namespace NS_CardWeather
{
    public class WeatherData
    {
        public const int sm_qryWeatherGap = 5 * 60; //only one query allowed in 5 minutes

        public const int Alert_Blue = 1;
        public const int Alert_Yellow = 2;
        public const int Alert_Orange = 3;
        public const int Alert_Red = 4;

        /// <summary>
        /// Values are matched against the numeric weatherid in responses through Enum.ToObject,
        /// which does not throw for numbers without a member. So an id such as 9 reaches the final
        /// else branch of each mapper: cold text, cold icon, cloudy background.
        /// </summary>
        public enum SkyCondition
        {
            Unkown = -1,
            Sunny = 1,
            MostlySunny = 2,
            PartlySunny = 3,
            IntermittentClouds = 4,
            HazySunshine = 5,
            MostlyCloudy = 6,
            Cloudy = 7,
            Dreary = 8,
            Fog = 11,
            Showers = 12,
            MostlyCloudyWShowers = 13,
            PartlySunnyWShowers = 14,
            TStorms = 15,
            MostlyCloudyWTStorms = 16,
            PartlySunnyWTStorms = 17,
            Rain = 18,
            Flurries = 19,
            MostlyCloudyWFlurries = 20,
            PartlySunnyWFlurries = 21,
            Snow = 22,
            MostlyCloudyWSnow = 23,
            Ice = 24,
            Sleet = 25,
            FreezingRain = 26,
            RainAndSnow = 29,
            Hot = 30,
            Cold = 31,
            Windy = 32,
            Clear = 33,
            MostlyClear = 34,
            PartlyCloudy = 35,
            IntermittentClouds2 = 36,
            HazyMoonlight = 37,
            MostlyCloudy2 = 38,
            PartlyCloudyWShowers = 39,
            MostlyCloudyWShowers2 = 40,
            PartlyCloudyWTStorms = 41,
            MostlyCloudyWTStorms2 = 42,
            MostlyCloudyWFlurries2 = 43,
            MostlyCloudyWSnow2 = 44
        };

        /// <summary>
        /// Used twice: as the cache age cutoff in ReadOldWeatherData (16 * 60 * 60 = 57600 seconds)
        /// and as the upper bound of the hour shift in ParseWeatherData.
        /// </summary>
        private const int m_oldDataValidHour = 16;//if time span between now and last request weather is NOT greater than 16 hours,then lastest data
        /// <summary>
        /// Result codes that QueryCityList stores in ParaQryCityList.m_errCode, one for each stage
        /// that can fail.
        /// </summary>
        private const int RetQryCity_OK = 0;
        private const int RetQryCity_ErrInDLL = -100;
        private const int RetQryCity_ResParseErr = -101;
        private const int RetQryCity_TemplateParseErr = -102;

        /// <summary>
        /// Icon file names are appended to this prefix, followed by ".png", in the getWeatherImage
        /// overloads.
        /// </summary>
        private const string g_prefix = "pack://application:,,,/DllCardWeather;component/Resources/images/ic_weather_";

        private static UIData sm_data;
        /// <summary>
        /// Created lazily on the first get, so readers never see null unless null is assigned
        /// explicitly.
        /// </summary>
        public static UIData m_data
        {
            get { return sm_data ?? (sm_data = new UIData()); }
            set { sm_data = value; }
        }
        public static Address m_address { get; set; } = new Address();

        public static ILog sm_log = Log.getLog("logger_weather");

        /// <summary>
        /// Written only by ReadOldWeatherData and read by ParseWeatherData when fromOldData is
        /// true, so a cache read must come before parsing cached data.
        /// </summary>
        private static int sm_oldDataHours = 0;

        private static string GetOldDataPath()
        {
            return GlobalTools.GetRootDir() + "weatherData.bin";
        }

        /// <summary>
        /// Checks only that the cache file exists. Unlike ReadOldWeatherData, it ignores the file's
        /// age, so this can be true while ReadOldWeatherData returns "".
        /// </summary>
        public static bool hasOldData()
        {
            var weatherPath = GetOldDataPath();
            var fi = new FileInfo(weatherPath);
            var ret = fi != null && fi.Exists;

            return ret;
        }

        //get old weather data and the hours passed since it was saved
        public static string ReadOldWeatherData()
        {
            var weatherPath = GetOldDataPath();
            var fi = new FileInfo(weatherPath);
            if (fi != null && fi.Exists)
            {
                var lastWriteTime = fi.LastWriteTimeUtc;
                var now = DateTime.UtcNow;
                // Counts clock-hour boundaries passed since the write. Truncated hours are raised
                // by one when the current minute is lower than the write minute. Example: written
                // 10:50, now 12:10 gives 1.33 h, truncated to 1, and 10 < 50 raises it to 2 (11:00
                // and 12:00 were both passed).
                sm_oldDataHours = (int)((now - lastWriteTime).TotalHours);
                if (now.Minute < lastWriteTime.Minute)
                    ++sm_oldDataHours;

                // The age is recorded before this check, so sm_oldDataHours is updated even when
                // stale data is rejected.
                if ((now - lastWriteTime).TotalSeconds > (m_oldDataValidHour * 60 * 60))//more than 16 hours ,output empty content
                    return "";

                // An unnamed Mutex is process-local and blocks without a timeout here. The release
                // in finally runs on the same thread that acquired it, as Mutex ownership
                // requires.
                sm_mutex.WaitOne();
                string ret;
                try
                {
                    ret = File.ReadAllText(weatherPath);
                }
                finally
                {
                    sm_mutex.ReleaseMutex();
                }
                return ret;
            }

            return "";
        }

        /// <summary>
        /// Shows the connect-network prompt and hides the preload indicator. Every failure path in
        /// the query methods that has no usable data ends here.
        /// </summary>
        public static void showConnectNetwork(ref UIData data)
        {
            data.m_connectNetVisible = Visibility.Visible;
            data.m_preloadVisible = Visibility.Collapsed;
        }

        /// <summary>
        /// Returns null on any failure. errCode holds the server code when it is non-zero, or -1
        /// when parsing throws. Only the first ability's first command is read, so a response whose
        /// useful body is elsewhere yields nothing.
        /// </summary>
        public static WeatherTemplateContent resolveData(string resData, ref long errCode)
        {
            WeatherTemplateContent ret = null;
            WeatherRes wr = null;
            try
            {
                wr = JsonSerialization.JsonToObject<WeatherRes>(resData);
                // A non-numeric code throws and is reported as -1 by the catch, not as the
                // server's code.
                errCode = long.Parse(wr.code);

                if (errCode != 0)
                {
                    sm_log.Info("Request Failed, error desc:" + wr.desc);
                    return null;
                }

                // Any missing level (null data, empty abilities or commands) throws here and falls
                // into the catch with errCode -1.
                var templateContent = wr.data.abilities[0].commands[0].body.templateContent;
                // templateContent arrives as JSON escaped inside a string. Removing every
                // backslash turns it back into parseable JSON before the second deserialization.
                templateContent = templateContent.Replace("\\", "");
                // The non-greedy pattern removes a "content" property up to the first quote
                // followed by a closing brace. Example: {"a":1,"content":"x"} becomes {"a":1}.
                Regex regex = new Regex(",\"content\":\".*?\"}");
                templateContent = regex.Replace(templateContent, "}");
                ret = JsonSerialization.JsonToObject<WeatherTemplateContent>(templateContent);
            }
            catch
            {
                // The log wording tells two cases apart: a response without a templateContent
                // field, and one that has it but failed to parse.
                errCode = -1;
                if (!resData.Contains("templateContent"))
                {
                    sm_log.Info("Response parse error:invalid response:");
                    sm_log.Debug("Response parse error:invalid response:" + resData);
                    sm_log.Info("Response parse error:" + HideeUserInfo(resData));
                }
                else
                    sm_log.Warn("Response parse error:encoding error");
                return null;
            }

            return ret;
        }

        /// <summary>
        /// Removes every span from "deviceId up to the next closing brace, keeping the brace.
        /// Example: {"x":1,"deviceId":"abc"} becomes {"x":1,}. The result is only written to the
        /// log.
        /// </summary>
        public static string HideeUserInfo(string request)
        {
            string jsonReq = request;
            jsonReq = Regex.Replace(jsonReq, "\\\"deviceId.*?}", "}");

            return jsonReq;
        }

        private static void setWeatherText(SkyCondition con, ref UIData data)
        {
            if (data == null)
                return;

            data.m_sunnyID = getSkyConditionID(con);
            data.m_sunny = GlobalTools.GetResourceValue(data.m_sunnyID) as string;
            // Depends on m_air already holding the localized air-quality text. ParseWeatherData
            // sets it before calling here, so the sky text is built after the air text.
            if (data.m_air != null && data.m_air.Length > 0)
            {
                string sep = "";
                // For languages starting with "zh", a localized air-quality label goes between the
                // space and the value. Other languages get only a space and the value.
                if (GlobalTools.g_currentLanguage != null && GlobalTools.g_currentLanguage.StartsWith("zh"))
                    sep = " " + GlobalTools.GetResourceValue("IDS_Weather_AirQuality").ToString() + data.m_air;
                else
                    sep = " " + data.m_air;

                data.m_sunny += sep;
            }
        }

        /// <summary>
        /// Copies country, province and city only. district is left unchanged, so a district from
        /// an earlier address stays and wins in ParseWeatherData's location text.
        /// </summary>
        private static void SetCityInfo(WeatherTemplateContentItemCity city, ref Address address)
        {
            if (address == null || city == null)
                return;

            try
            {
                address.country = city.countryname;
                address.province = city.provincename;
                address.city = city.name;
            }
            catch
            {
                sm_log.Warn("City info not found,when checking by position,city info not saved");
            }
        }

        #region QryData
        //request's element's order is fixed and must be conform to central server
        public static WeatherReqData GetWeatherQurData()
        {
            return new WeatherReqData
            {
                abilities = new WeatherReqAbility[] {new WeatherReqAbility
                {
                    abilityId = IPCWeather.ABILITYID,
                    intentCategoryId = "100210011002"
                }
                }
            };
        }

        /// <summary>
        /// A physical-position query passes null, so no address is sent. For a chosen city, empty
        /// strings become null, so unset parts go out as null rather than "".
        /// </summary>
        protected static Location GetLocation(ParaQryWeather para)
        {
            Location location = null;
            if (!para.m_checkByPhysicalPosition)
            {
                location = new Location()
                {
                    address = new LocationAddress()
                    {
                        country = string.IsNullOrEmpty(para.m_address.country) ? null : para.m_address.country,
                        province = string.IsNullOrEmpty(para.m_address.province) ? null : para.m_address.province,
                        city = string.IsNullOrEmpty(para.m_address.city) ? null : para.m_address.city
                    }
                };
            }

            return location;
        }

        private static string GetPeriodTxtID(int hour)
        {
            string ret = "";
            if (hour >= 1 && hour <= 4)
                ret = "IDS_Weather_PeriodBeforeDawn";
            else if (hour >= 5 && hour <= 6)
                ret = "IDS_Weather_PeriodDawn";
            else if (hour >= 7 && hour <= 8)
                ret = "IDS_Weather_PeriodMorning";
            else if (hour >= 9 && hour <= 10)
                ret = "IDS_Weather_PeriodAM";
            else if (hour >= 11 && hour <= 12)
                ret = "IDS_Weather_PeriodNoon";
            else if (hour >= 13 && hour <= 16)
                ret = "IDS_Weather_PeriodPM";
            else if (hour >= 17 && hour <= 18)
                ret = "IDS_Weather_PeriodDusk";
            else if (hour >= 19 && hour <= 22)
                ret = "IDS_Weather_PeriodNight";
            else
                ret = "IDS_Weather_PeriodMidnight";

            return ret;
        }

        /// <summary>
        /// Any failure while reading the current condition returns the default background,
        /// weather_bg_mc.png.
        /// </summary>
        private static string GetBackgroundPath(WeatherTemplateContent templateContent)
        {
            if (templateContent == null || templateContent.items == null || templateContent.items.Count() <= 0 || templateContent.items[0] == null)
            {
                sm_log.Error("templateContent.items is invalid ,Background is set to default");
                return GetBackground(SkyCondition.Unkown, false, false);
            }

            var item = templateContent.items[0];
            SkyCondition curSky = SkyCondition.Unkown;
            try
            {
                var curWeatherID = item.condition.weatherid;
                curSky = (SkyCondition)Enum.ToObject(typeof(SkyCondition), curWeatherID);
            }
            catch
            {
                sm_log.Error("condition is null ,Background is set to default");
                return GetBackground(SkyCondition.Unkown, false, false);
            }

            bool bHourlyWeatherIsday = false;
            bool bHasAlert = false;
            try
            {
                // An alert counts only when the first entry has both a non-empty level name and a
                // non-empty type name. Missing or empty alert arrays give false.
                var alert = templateContent.items[0].alert;
                if (alert == null || alert.Length == 0)
                    bHasAlert = false;
                else
                {
                    string str_level = alert[0].levelName;
                    string str_type = alert[0].TypeName;
                    if (str_level != null && str_level.Length > 0 && str_type != null && str_type.Length > 0)
                        bHasAlert = true;
                    else
                        bHasAlert = false;
                }
            }
            catch
            {
                sm_log.Warn("cannot access alert info in setCurSky");
                bHasAlert = false;
            }

            try
            {
                // The negation of the first hourly entry's Isdaynight is what gets passed as the
                // night flag. A true Isdaynight selects the day image, and a missing hourly list
                // falls back to day.
                bHourlyWeatherIsday = !templateContent.items[0].hourlys.hourlyweathers[0].Isdaynight;
            }
            catch
            {
                sm_log.Warn("cannot access isdaynight info in setCurSky");
                bHourlyWeatherIsday = false;
            }
            return GetBackground(curSky, bHourlyWeatherIsday, bHasAlert);
        }

        /// <summary>
        /// Runs on the thread pool through Task.Run and returns null whenever it quits before
        /// producing a UIData: null arguments, no custom city, buffer allocation failure, an IPC
        /// exception, or an empty response. Data sources are tried in order: fresh response, then
        /// the cache. Once cached data has been chosen and does not parse, the connect-network UI
        /// is returned instead of trying again.
        /// </summary>
        public async Task<UIData> QueryWeatherData(ParaQryWeather para)
        {
            UIData uiData = null;
            await Task.Run(() =>
            {
                // para.m_data must be set, because every result path writes into it and returns
                // that same instance.
                if (para == null || para.m_data == null)
                {
                    sm_log.Error("qry weather with null param, quit");
                    return;
                }

                sm_log.Info("qry weather: checkByPhysical=" + para.m_checkByPhysicalPosition.ToString());

                // A custom-city query with no city reuses the city stored in the cached response.
                // ReadLastAddress fills para.m_address in place through the ref.
                if (!para.m_checkByPhysicalPosition)
                {
                    if (para.m_address.city == null || para.m_address.city.Length <= 0)
                    {
                        ReadLastAddress(ref para.m_address);
                        if (para.m_address.city == null || para.m_address.city.Length <= 0)
                        {
                            sm_log.Info("check custom city,old data not found,quit");
                            return;
                        }
                        else
                            sm_log.Info("check custom city selected last time");
                    }
                    else
                        sm_log.Info("check custom city selected now");
                }

                StringBuilder qryResult = null;
                try
                {
                    // A 1 MB StringBuilder is the receive buffer handed to IPCWeather. If the
                    // allocation fails, the query is abandoned without touching the UI data.
                    qryResult = new StringBuilder(BufSize.BufSize_1M);
                }
                catch (Exception e)
                {
                    sm_log.Warn("StringBuilder Error , The requested memory is insufficient."); ;
                    return;
                }

                //query from central server
                bool succeed = true;
                string requestId;
                try
                {
                    // requestId is an out parameter, so it is assigned whenever this call returns.
                    // The logs below use it to tie each outcome to one request.
                    succeed = IPCWeather.QryWeather(GetWeatherQurData(), GetLocation(para), qryResult, out requestId);
                }
                catch
                {
                    sm_log.Warn("QueryWeather Error , Get no data"); ;
                    return;
                }

                string resData = qryResult.ToString();
                bool showOldData = false;
                // A failed IPC call switches to the cache immediately. showOldData stops the
                // fresh-data handling below from saving this cached text back to disk.
                if (!succeed)
                {
                    sm_log.Error("query weather with wrong param ,requestId " + requestId + " show old data " + resData);
                    resData = ReadOldWeatherData();
                    showOldData = true;
                    if (resData == null || resData.Length <= 0)
                    {
                        showConnectNetwork(ref para.m_data);
                        uiData = para.m_data;
                        sm_log.Info("no old data found , show connect network");
                        return;
                    }
                }

                // Reached when the call reports success but the buffer stays empty. No fallback
                // happens and null is returned.
                if (resData.Length <= 0)
                {
                    sm_log.Error("response is null requestId" + requestId);
                    return;
                }

                //resolve response data
                sm_log.Info("qry weather succeed ,requestId " + requestId + " res length:" + resData.Length);
                long errCode = 0;
                var templateContent = resolveData(resData, ref errCode);
                // A fresh response that does not parse falls back to the cache. A cached response
                // that does not parse ends at the connect-network UI.
                if (templateContent == null)
                {
                    sm_log.Warn("TemplateContent is NULL requestId " + requestId + ", err code = " + errCode + ",show old data");
                    if (showOldData)
                    {
                        showConnectNetwork(ref para.m_data);
                        uiData = para.m_data;
                        return;
                    }

                    //transform to old data
                    resData = ReadOldWeatherData();
                    showOldData = true;
                    if (resData == null || resData.Length <= 0)
                    {
                        showConnectNetwork(ref para.m_data);
                        uiData = para.m_data;
                        sm_log.Info("no old data found requestId" + requestId + " , show connect network");
                        return;
                    }

                    templateContent = resolveData(resData, ref errCode);
                    if (templateContent == null)
                    {
                        showConnectNetwork(ref para.m_data);
                        uiData = para.m_data;
                        sm_log.Info("invalid old data requestId " + requestId + " , show connect network");
                        return;
                    }
                }

                // Only a parsed fresh response updates the success time and overwrites the cache,
                // so a cache file always holds text that resolveData accepted.
                if (!showOldData)
                {
                    sm_lastQryWeatherOKTime = DateTime.Now;
                    //save response data
                    bool mutexOwned = false;
                    try
                    {
                        // Waits up to 3 seconds for the mutex that guards the cache file. Any
                        // exception from the wait or the write is logged and does not stop the UI
                        // update.
                        mutexOwned = sm_mutex.WaitOne(3 * 1000);
                        File.WriteAllText(GetOldDataPath(), resData);
                    }
                    catch (Exception e)
                    {
                        string message = e.Message;
                        GlobalTools.StripNonEnglish(ref message);
                        sm_log.Error("old data save failed:" + message);
                    }
                    finally
                    {
                        // Releasing a Mutex that this thread does not own throws, so the release
                        // depends on whether the wait succeeded.
                        if (mutexOwned)
                            sm_mutex.ReleaseMutex();
                    }
                }

                //parse response data
                uiData = ParseWeatherData(para, templateContent, showOldData);
            });

            return uiData;
        }

        /// <summary>
        /// Serializes access to weatherData.bin between the writer in QueryWeatherData and the
        /// readers ReadOldWeatherData and ReadLastAddress.
        /// </summary>
        private static Mutex sm_mutex = new Mutex();
        public static bool sm_qryWeatherOver = true;
        /// <summary>
        /// Set to local time after each fresh response parses. The epoch default stands for "no
        /// successful query yet".
        /// </summary>
        public static DateTime sm_lastQryWeatherOKTime = new DateTime(1970, 1, 1);
        private static Mutex sm_qryCityListMutex = new Mutex();
        public enum WeatherPriority
        {
            High,
            Medium,
            Low
        }

        /// <summary>
        /// StartNew with an async delegate returns Task&lt;Task&lt;UIData&gt;&gt;, so the double
        /// await unwraps both layers. The creation option applies only to the outer task that
        /// starts QueryWeatherData. The query body itself runs through Task.Run inside that method.
        /// </summary>
        public async Task<UIData> QueryWeather(ParaQryWeather para, WeatherPriority weatherPriority)
        {
            UIData uiData = null;
            switch (weatherPriority)
            {
                case WeatherPriority.High:
                    // LongRunning hints that the scheduler should use a dedicated thread.
                    // PreferFairness, in the next case, asks for FIFO ordering.
                    // RunContinuationsAsynchronously, in the Low case, keeps continuations from
                    // running inline.
                    uiData = await await Task.Factory.StartNew(() => { return QueryWeatherData(para); }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
                    break;
                case WeatherPriority.Medium:
                    uiData = await await Task.Factory.StartNew(() => { return QueryWeatherData(para); }, CancellationToken.None, TaskCreationOptions.PreferFairness, TaskScheduler.Default);
                    break;
                case WeatherPriority.Low:
                    uiData = await await Task.Factory.StartNew(() => { return QueryWeatherData(para); }, CancellationToken.None, TaskCreationOptions.RunContinuationsAsynchronously, TaskScheduler.Default);
                    break;
                default:
                    uiData = await await Task.Factory.StartNew(() => { return QueryWeatherData(para); }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
                    break;
            }
            return uiData;
        }

        /// <summary>
        /// Builds the display from the cache only, without contacting the server. Exceptions are
        /// logged and give a null result instead of propagating.
        /// </summary>
        static public async Task<UIData> ShowOldData(ParaQryWeather para)
        {
            UIData uiData = null;
            await Task.Run(() =>
            {
                try
                {
                    // Also refreshes sm_oldDataHours, which the ParseWeatherData call below relies
                    // on.
                    var resData = ReadOldWeatherData();
                    if (resData == null || resData.Length <= 0)
                    {
                        showConnectNetwork(ref para.m_data);
                        uiData = para.m_data;
                        sm_log.Warn("old data not found , please check your network");
                        return;
                    }

                    long errCode = 0;
                    WeatherTemplateContent templateContent = resolveData(resData, ref errCode);
                    if (templateContent == null)
                    {
                        showConnectNetwork(ref para.m_data);
                        uiData = para.m_data;
                        sm_log.Warn("invalid old data , please check your network");
                        return;
                    }

                    // fromOldData true makes ParseWeatherData take the city from the cache and
                    // shift the current readings by the cache age.
                    uiData = ParseWeatherData(para, templateContent, true);
                }
                catch (Exception e)
                {
                    string message = e.Message;
                    GlobalTools.StripNonEnglish(ref message);
                    sm_log.Error("show old data failed:" + message);
                }
            });
            return uiData;
        }

        /// <summary>
        /// Fills para.m_data in place and returns it. Each section has its own try, so a missing
        /// part of the response keeps that field's previous value instead of aborting the rest.
        /// Times are moved to the city's timezone through zoneOffset, derived from the city's
        /// timezone and the first daily publish time.
        /// </summary>
        public static UIData ParseWeatherData(ParaQryWeather para, WeatherTemplateContent templateContent, bool fromOldData = false)
        {
            para.m_data.m_connectNetVisible = Visibility.Collapsed;

            // set cityinfo if checkByPhysicalPosition is true or fromOlddata is true
            Address address = para.m_address;
            // For a chosen city the address the user picked is kept. For position-based or cached
            // data, the city comes from the response.
            if (para.m_checkByPhysicalPosition || fromOldData)
            {
                WeatherTemplateContentItemCity city = templateContent.items[0].city;
                SetCityInfo(city, ref address);
            }

            para.m_data.m_preloadVisible = Visibility.Collapsed;
            // District is preferred for the location label, and city is used when district is
            // empty.
            if (address.district != null && address.district.Length > 0)
                para.m_data.m_location = address.district;
            else
                para.m_data.m_location = address.city;

            //air condition text
            try
            {
                // getAQITxtID throws on a null aqi text. The catch then clears m_air, so
                // setWeatherText appends nothing.
                para.m_data.m_airID = getAQITxtID(templateContent.items[0].aqi.aqivaluetext);
                para.m_data.m_air = GlobalTools.GetResourceValue(para.m_data.m_airID) as string;
            }
            catch
            {
                para.m_data.m_air = "";
                sm_log.Warn("cannot get air condition info");
            }

            //current temperature
            int curTemp = -20;
            try
            {
                curTemp = templateContent.items[0].condition.temperature;
                para.m_data.m_curTemp = curTemp.ToString();
            }
            catch
            {
                sm_log.Warn("Respond data invalid , found no condition.temperature , quit");
            }

            //timezone
            var timeZone = templateContent.items[0].city.timezone;
            // Stays 0 when the timezone lookup fails, so all forecast times below are then shown
            // as UTC clock times.
            var zoneOffset = 0;
            try
            {
                // FromUnixTimeMilliseconds yields a UTC value, and .DateTime is its UTC clock
                // time.
                var timeStampMS = DateTimeOffset.FromUnixTimeMilliseconds(templateContent.items[0].dailys.dailyweathers[0].publictime);
                var pubTime_timeOffset = timeStampMS.DateTime;
                zoneOffset = GlobalTools.GetUTCOffsetSecs(timeZone, pubTime_timeOffset);
            }
            catch
            {

            }
            var now = DateTime.Now;
            var timezoneSec = System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now).TotalSeconds;
            // Local time becomes UTC by subtracting the machine's offset, then the city's offset
            // is added. Example: machine UTC+8 at 20:00, city offset -18000 s: 20:00 - 8 h =
            // 12:00, then - 5 h = 07:00 city time.
            now = now.AddSeconds(timezoneSec * (-1));//to utc 
            now = now.AddSeconds(zoneOffset);//to destination timezone

            //day max and min temperature
            try
            {
                // Picks the first daily entry whose shifted date has the same day-of-month as the
                // city's now. Index 0 is the default when none matches.
                var publicIndex = 0;
                for (var i = 0; i < templateContent.items[0].dailys.dailyweathers.Count(); ++i)
                {
                    // The offset is in seconds and publictime in milliseconds, hence the * 1000.
                    var timeStampMS = DateTimeOffset.FromUnixTimeMilliseconds(templateContent.items[0].dailys.dailyweathers[i].publictime + zoneOffset * 1000);
                    if (timeStampMS.DateTime.Day == now.Day)
                    {
                        publicIndex = i;
                        break;
                    }
                }

                int maxTemp = templateContent.items[0].dailys.dailyweathers[publicIndex].maxtemp;
                int minTemp = templateContent.items[0].dailys.dailyweathers[publicIndex].mintemp;
                para.m_data.m_maxTemp = maxTemp.ToString();
                para.m_data.m_minTemp = minTemp.ToString();
            }
            catch
            {
                sm_log.Warn("Max or min temperature data not found");
            }

            //current sky condition list value
            Int64 weatherID = 0;
            try
            {
                // Also rebuilds the sky text with the air suffix. An unknown id reaches the Cold
                // text through the mapper's final branch.
                weatherID = templateContent.items[0].condition.weatherid;
                SkyCondition con = (SkyCondition)Enum.ToObject(typeof(SkyCondition), weatherID);
                setWeatherText(con, ref para.m_data);

            }
            catch
            {
                sm_log.Warn("Respond data invalid , found no condition.weatherid");
            }

            //current weather picture and background
            if (templateContent.items != null && templateContent.items.Count() > 0)
            {
                // Icon and background both follow the current condition. Night is decided by the
                // first hourly entry.
                para.m_data.m_curSkyConditionPicPath = getWeatherImage(templateContent.items[0]);
                para.m_data.m_bgPath = GetBackgroundPath(templateContent);
            }
            else
                sm_log.Warn("items is null , current weather icon and background is not updated");

            //initial 24 hours temperature and weather picture
            var firstHour = 0;
            try
            {
                // firstHour is the city-local hour of hourly entry 0. It anchors the sunrise and
                // sunset slot arithmetic below and stays 0 if the entry is missing.
                var data = templateContent.items[0].hourlys.hourlyweathers[0];
                var ts = data.date;
                var dataTimeMS = DateTimeOffset.FromUnixTimeMilliseconds(ts);
                var dataTime = dataTimeMS.DateTime;
                dataTime = dataTime.AddSeconds(zoneOffset);
                firstHour = dataTime.Hour;
            }
            catch
            {

            }

            // Keeps the temperature that a sunrise or sunset marker replaced. The old-data shift
            // below falls back to it when its chosen slot holds a label instead of a number.
            var nextDayTimeArr = "";
            try
            {
                // m_arr must have at least 24 entries. Fewer entries, or fewer than 25 hourly
                // entries, throw, and the later slots keep their old values.
                for (var i = 0; i < 24; ++i)
                {
                    var data = templateContent.items[0].hourlys.hourlyweathers[i + 1];//The 1st Hour data is invalid,So index increasing the 1st data
                    var ts = data.date;
                    var dataTimeMS = DateTimeOffset.FromUnixTimeMilliseconds(ts);
                    var dataTime = dataTimeMS.DateTime;
                    dataTime = dataTime.AddSeconds(zoneOffset);
                    para.m_data.m_arr[i].m_hour = dataTime.Hour + ":00";
                    para.m_data.m_arr[i].m_temp = data.temp.ToString() + "°";
                    // Same night rule as the background: the negation of Isdaynight is passed as
                    // isNight.
                    para.m_data.m_arr[i].m_picPath = getWeatherImage(data.weatherid, !data.Isdaynight);
                }

                try
                {
                    var ts = templateContent.items[0].dailys.dailyweathers[0].sunRise;
                    var ts2 = templateContent.items[0].dailys.dailyweathers[0].sunSet;
                    var dataTimeMS = DateTimeOffset.FromUnixTimeMilliseconds(ts);
                    var dataTimeMS2 = DateTimeOffset.FromUnixTimeMilliseconds(ts2);
                    var dataTime = dataTimeMS.DateTime;
                    var dataTime2 = dataTimeMS2.DateTime;
                    dataTime = dataTime.AddSeconds(zoneOffset);
                    dataTime2 = dataTime2.AddSeconds(zoneOffset);
                    // Slot i holds hourly entry i + 1, whose hour is firstHour + i + 1, so the
                    // sunrise hour maps to slot hour - firstHour - 1. Example: firstHour 4,
                    // sunrise 6:12 gives index 2 and slot 1, which is relabeled "6:12" with the
                    // sunrise text. A sunrise hour not above firstHour is not marked.
                    if (dataTime.Hour > firstHour && dataTime.Hour < (firstHour + 24))
                    {
                        var index = dataTime.Hour - firstHour;
                        nextDayTimeArr = para.m_data.m_arr[index - 1].m_temp;
                        para.m_data.m_arr[index - 1].m_temp = GlobalTools.GetResourceValue("IDS_Weather_PeriodSunrise") as string;
                        para.m_data.m_arr[index - 1].m_hour = dataTime.Hour + ":" + dataTime.Minute.ToString("D2");
                    }

                    // Same slot rule for sunset. When both markers are set, the temperature held
                    // for fallback is the one sunset replaced.
                    if (dataTime2.Hour > firstHour && dataTime2.Hour < (firstHour + 24))
                    {
                        var index = dataTime2.Hour - firstHour;
                        nextDayTimeArr = para.m_data.m_arr[index - 1].m_temp;
                        para.m_data.m_arr[index - 1].m_temp = GlobalTools.GetResourceValue("IDS_Weather_PeriodSunset") as string;
                        para.m_data.m_arr[index - 1].m_hour = dataTime2.Hour + ":" + dataTime2.Minute.ToString("D2");
                    }
                }
                catch
                {
                    sm_log.Info("sunrise or sunset info not found");
                }
            }
            catch
            {
                sm_log.Warn("Cannot get hour weather info , 5 future hour weather is not updated");
            }

            //revise current weather info if showing old data
            //ignore the current weather info showed in former UI after some hours've passed since request time,so need to revise current weather info
            if (fromOldData && sm_oldDataHours > 0 && sm_oldDataHours <= m_oldDataValidHour)
            {
                // Slot h holds hourly entry h + 1, so an age of h hours reads the forecast for the
                // current hour. Example: 3 hours old reads slot 3, which is hourly entry 4, the
                // same entry used for the condition below.
                string hourTmpTemp = para.m_data.m_arr[sm_oldDataHours].m_temp;
                hourTmpTemp = hourTmpTemp.Replace("°", "");
                // A slot relabeled as sunrise or sunset starts with neither a digit nor '-'. Its
                // displaced temperature stands in for it.
                if (hourTmpTemp == null || hourTmpTemp.Length <= 0 || ((hourTmpTemp[0] < '0' || hourTmpTemp[0] > '9') && hourTmpTemp[0] != '-'))
                    hourTmpTemp = nextDayTimeArr;

                para.m_data.m_curTemp = hourTmpTemp;
                try
                {
                    // Replaces the sky text, icon and background with the forecast for the current
                    // hour. Failures are ignored and keep the values from the cached current
                    // condition.
                    var data = templateContent.items[0].hourlys.hourlyweathers[sm_oldDataHours + 1];
                    weatherID = data.weatherid;
                    SkyCondition con = (SkyCondition)Enum.ToObject(typeof(SkyCondition), weatherID);
                    setWeatherText(con, ref para.m_data);
                    para.m_data.m_curSkyConditionPicPath = getWeatherImage(data.weatherid, !data.Isdaynight);
                    para.m_data.m_bgPath = GetBackground(con, !data.Isdaynight);
                }
                catch { }
            }

            return para.m_data;
        }
        #endregion

        #region QryCityList
        /// <summary>
        /// Returns the same para with m_errCode set to one of the RetQryCity codes. An early return
        /// leaves m_errCode unchanged: a null para, or a keyword equal to "" (a null keyword passes
        /// this check).
        /// </summary>
        public async Task<ParaQryCityList> QueryCityList(ParaQryCityList para)
        {

            await Task.Run(() =>
            {
                if (para == null || para.m_keyword == String.Empty)
                    return;

                bool res = true;
                StringBuilder qryResult = new StringBuilder(BufSize.BufSize_1M);
                string requestId = "";
                try
                {
                    // Only an exception counts as failure here. The buffer is parsed below no
                    // matter what boolean the call returns.
                    res = IPCWeather.QueryCityLists(para.m_keyword, qryResult, out requestId);
                }
                catch
                {
                    sm_log.Warn("check city list return false,quit");
                    para.m_errCode = RetQryCity_ErrInDLL;
                    return;
                }

                CityListRes cityList = null;
                try
                {
                    cityList = JsonSerialization.JsonToObject<CityListRes>(qryResult.ToString());
                }
                catch
                {
                    sm_log.Warn("check city list response parse error,quit");
                    para.m_errCode = RetQryCity_ResParseErr;
                    return;
                }

                try
                {
                    // The city list is read only from the first ability's first command. Unlike
                    // resolveData, no backslashes are stripped before the inner parse.
                    var templateContent = cityList.data.abilities[0].commands[0].body.templateContent;
                    para.m_templateContent = JsonSerialization.JsonToObject<CityListTemplateContent>(templateContent);
                }
                catch
                {
                    sm_log.Warn("check city list templateContent parse error,quit" + " requestId" + requestId);
                    para.m_errCode = RetQryCity_TemplateParseErr;
                    return;
                }

                if (para.m_templateContent == null)
                {
                    sm_log.Warn("city list TemplateContent is NULL,quit requestId " + requestId);
                    para.m_errCode = RetQryCity_TemplateParseErr;
                    return;
                }

                // m_templateContent is set, and OK is stored only after every stage above has
                // passed.
                para.m_errCode = RetQryCity_OK;
            });

            return para;
        }
        #endregion

        public static bool sm_netAvailable = true;

        #region Utilties

        //read the city saved with the old data
        private static void ReadLastAddress(ref Address addr)
        {
            // A null addr is replaced by a new Address, which reaches the caller through the ref.
            if (addr == null)
                addr = new Address();

            var weatherPath = GetOldDataPath();
            var fi = new FileInfo(weatherPath);
            // No age check here, so the last city can be recovered from a cache older than the 16
            // hours ReadOldWeatherData accepts.
            if (fi != null && fi.Exists)
            {
                sm_mutex.WaitOne();
                string ret;
                try
                {
                    ret = File.ReadAllText(weatherPath);
                }
                finally
                {
                    sm_mutex.ReleaseMutex();
                }
                Int64 errCode = 0;
                // A null result from resolveData makes the next access throw, and the catch below
                // reports it as invalid old data.
                var templateContent = resolveData(ret, ref errCode);
                try
                {
                    var city = templateContent.items[0].city;
                    SetCityInfo(city, ref addr);
                }
                catch
                {
                    sm_log.Error("old data invalid , read last address failed");
                }
            }
            else
                sm_log.Error("old data not found , read last address failed");
        }

        /// <summary>
        /// Only the sunny and mostly-cloudy groups have night icons. Example: wid 33 with isNight
        /// true gives the ic_weather_sunny_night.png path. The groups mirror getSkyConditionID, so
        /// the icon and text stay consistent.
        /// </summary>
        public static string getWeatherImage(Int64 wid, bool isNight)
        {
            string ret = g_prefix;
            SkyCondition skyCondition = (SkyCondition)Enum.ToObject(typeof(SkyCondition), wid);
            if (SkyCondition.Sunny == skyCondition || SkyCondition.MostlySunny == skyCondition || SkyCondition.PartlySunny == skyCondition
                || SkyCondition.Clear == skyCondition || SkyCondition.MostlyClear == skyCondition)
            {
                if (isNight)
                {
                    ret += "sunny_night";
                }
                else
                {
                    ret += "sunny";
                }
            }
            else if (SkyCondition.HazySunshine == skyCondition || SkyCondition.HazyMoonlight == skyCondition)
            {
                ret += "haze";
            }
            else if (SkyCondition.MostlyCloudy == skyCondition || SkyCondition.MostlyCloudy2 == skyCondition || SkyCondition.MostlyCloudyWShowers == skyCondition
                || SkyCondition.MostlyCloudyWShowers2 == skyCondition || SkyCondition.PartlySunnyWShowers == skyCondition || SkyCondition.MostlyCloudyWTStorms == skyCondition || SkyCondition.MostlyCloudyWTStorms2 == skyCondition
                || SkyCondition.PartlySunnyWTStorms == skyCondition || SkyCondition.MostlyCloudyWFlurries == skyCondition || SkyCondition.PartlySunnyWFlurries == skyCondition || SkyCondition.MostlyCloudyWSnow == skyCondition
                || SkyCondition.MostlyCloudyWSnow2 == skyCondition)
            {
                if (isNight)
                {
                    ret += "mostcloudy_night";
                }
                else
                {
                    ret += "mostcloudy";
                }
            }
            else if (SkyCondition.Cloudy == skyCondition || SkyCondition.IntermittentClouds == skyCondition || SkyCondition.IntermittentClouds2 == skyCondition
                || SkyCondition.PartlyCloudy == skyCondition || SkyCondition.PartlyCloudyWShowers == skyCondition || SkyCondition.PartlyCloudyWTStorms == skyCondition
                || SkyCondition.Dreary == skyCondition)
            {
                ret += "cloudy";
            }
            else if (SkyCondition.Windy == skyCondition)
            {
                ret += "wind";
            }
            else if (SkyCondition.Fog == skyCondition)
            {
                ret += "fog";
            }
            else if (SkyCondition.Showers == skyCondition)
            {
                ret += "shower";
            }
            else if (SkyCondition.TStorms == skyCondition)
            {
                ret += "storm";
            }
            else if (SkyCondition.Rain == skyCondition || SkyCondition.FreezingRain == skyCondition)
            {
                ret += "rain";
            }
            else if (SkyCondition.Snow == skyCondition || SkyCondition.RainAndSnow == skyCondition)
            {
                ret += "snow";
            }
            else if (SkyCondition.Ice == skyCondition)
            {
                ret += "ice";
            }
            else if (SkyCondition.Flurries == skyCondition)
            {
                ret += "lightsnow";
            }
            else if (SkyCondition.Sleet == skyCondition)
            {
                ret += "sleet";
            }
            else if (SkyCondition.Hot == skyCondition)
            {
                ret += "hot";
            }
            else //treated as cold weather
            {
                // Also reached by Unkown and by ids without an enum member, such as 9.
                ret += "cold";
            }

            ret += ".png";
            return ret;
        }

        /// <summary>
        /// A missing item or condition gives ic_weather_unknown.png. Missing hourly data only makes
        /// the icon default to day.
        /// </summary>
        public static string getWeatherImage(WeatherTemplateContentItem item)
        {
            string ret = g_prefix;
            if (item == null)
                return ret + "unknown.png";

            Int64 wid = 0;
            try
            {
                wid = item.condition.weatherid;
            }
            catch
            {
                sm_log.Warn("condition is null");
                return ret + "unknown.png";
            }

            bool bIsNight = false;
            try
            {
                bIsNight = !item.hourlys.hourlyweathers[0].Isdaynight;
            }
            catch
            {
                sm_log.Warn("found no Isdaynight info");
            }

            return getWeatherImage(wid, bIsNight);
        }

        /// <summary>
        /// Substring tests against the configured strings, in order, and the first match wins. Text
        /// matching none of them is reported as severe pollution. A null txt throws, which
        /// ParseWeatherData catches.
        /// </summary>
        public static string getAQITxtID(string txt)
        {
            if (txt.Contains(GlobalTools.g_fixedConfigData.m_airGood))
            {
                return "IDS_Weather_AQV_Good";
            }
            else if (txt.Contains(GlobalTools.g_fixedConfigData.m_airOK))
            {
                return "IDS_Weather_AQV_OK";
            }
            else if (txt.Contains(GlobalTools.g_fixedConfigData.m_airMinorPollution))
            {
                return "IDS_Weather_AQV_MinorPollution";
            }
            else if (txt.Contains(GlobalTools.g_fixedConfigData.m_airMediumPollution))
            {
                return "IDS_Weather_AQV_Pollution";
            }
            else if (txt.Contains(GlobalTools.g_fixedConfigData.m_airHeavyPollution))
            {
                return "IDS_Weather_AQV_HeavyPollution";
            }
            else
            {
                return "IDS_Weather_AQV_SeverePollution";
            }
        }

        /// <summary>
        /// Returns a resource id, not text. setWeatherText resolves it through
        /// GlobalTools.GetResourceValue. Unkown and any unmatched id return the Cold id.
        /// </summary>
        public static string getSkyConditionID(SkyCondition con)
        {

            if (SkyCondition.Sunny == con || SkyCondition.MostlySunny == con || SkyCondition.PartlySunny == con
                || SkyCondition.Clear == con || SkyCondition.MostlyClear == con)
            {
                return "IDS_Weather_Clear";
            }
            else if (SkyCondition.HazySunshine == con || SkyCondition.HazyMoonlight == con)
            {
                return "IDS_Weather_Hazy";
            }
            else if (SkyCondition.MostlyCloudy == con || SkyCondition.MostlyCloudy2 == con || SkyCondition.MostlyCloudyWShowers == con
                || SkyCondition.MostlyCloudyWShowers2 == con || SkyCondition.PartlySunnyWShowers == con || SkyCondition.MostlyCloudyWTStorms == con || SkyCondition.MostlyCloudyWTStorms2 == con
                || SkyCondition.PartlySunnyWTStorms == con || SkyCondition.MostlyCloudyWFlurries == con || SkyCondition.PartlySunnyWFlurries == con || SkyCondition.MostlyCloudyWSnow == con
                || SkyCondition.MostlyCloudyWSnow2 == con)
            {
                return "IDS_Weather_MostlyCloudy";
            }
            else if (SkyCondition.Cloudy == con || SkyCondition.IntermittentClouds == con || SkyCondition.IntermittentClouds2 == con
                || SkyCondition.PartlyCloudy == con || SkyCondition.PartlyCloudyWShowers == con || SkyCondition.PartlyCloudyWTStorms == con
                || SkyCondition.Dreary == con)
            {
                return "IDS_Weather_Cloudy";
            }
            else if (SkyCondition.Windy == con)
            {
                return "IDS_Weather_Windy";
            }
            else if (SkyCondition.Fog == con)
            {
                return "IDS_Weather_Fog";
            }
            else if (SkyCondition.Showers == con)
            {
                return "IDS_Weather_Showers";
            }
            else if (SkyCondition.TStorms == con)
            {
                return "IDS_Weather_TStorms";
            }
            else if (SkyCondition.Rain == con || SkyCondition.FreezingRain == con)
            {
                return "IDS_Weather_Rain";
            }
            else if (SkyCondition.Snow == con || SkyCondition.RainAndSnow == con)
            {
                return "IDS_Weather_Snow";
            }
            else if (SkyCondition.Ice == con)
            {
                return "IDS_Weather_Ice";
            }
            else if (SkyCondition.Flurries == con)
            {
                return "IDS_Weather_Flurries";
            }
            else if (SkyCondition.Sleet == con)
            {
                return "IDS_Weather_Sleet";
            }
            else if (SkyCondition.Hot == con)
            {
                return "IDS_Weather_Hot";
            }
            else
            {
                return "IDS_Weather_Cold";
            }
        }

        /// <summary>
        /// Example: Showers at night gives the weather_rain_night.png path. Several conditions
        /// share a background, for instance Windy, Hot and the default case all use cloudy.
        /// </summary>
        public static string GetBackground(SkyCondition con, bool isNight, bool hasAlert = false)
        {
            string ret = "pack://application:,,,/DllCardWeather;component/Resources/images/weather_";
            // Unknown always gets the fixed weather_bg_mc.png with no night variant, because it
            // returns before the suffix step.
            if (SkyCondition.Unkown == con)
            {
                ret += "bg_mc.png";
                return ret;
            }
            else if (SkyCondition.Sunny == con || SkyCondition.MostlySunny == con || SkyCondition.PartlySunny == con
                   || SkyCondition.Clear == con || SkyCondition.MostlyClear == con)
            {
                ret += "sunny";
            }
            else if (SkyCondition.HazySunshine == con || SkyCondition.HazyMoonlight == con)
            {
                ret += "haze";
            }
            else if (SkyCondition.MostlyCloudy == con || SkyCondition.MostlyCloudy2 == con || SkyCondition.MostlyCloudyWShowers == con
                || SkyCondition.MostlyCloudyWShowers2 == con || SkyCondition.PartlySunnyWShowers == con || SkyCondition.MostlyCloudyWTStorms == con || SkyCondition.MostlyCloudyWTStorms2 == con
                || SkyCondition.PartlySunnyWTStorms == con || SkyCondition.MostlyCloudyWFlurries == con || SkyCondition.PartlySunnyWFlurries == con || SkyCondition.MostlyCloudyWSnow == con
                || SkyCondition.MostlyCloudyWSnow2 == con)
            {
                ret += "cloudy";
            }
            else if (SkyCondition.Cloudy == con || SkyCondition.IntermittentClouds == con || SkyCondition.IntermittentClouds2 == con
                || SkyCondition.PartlyCloudy == con || SkyCondition.PartlyCloudyWShowers == con || SkyCondition.PartlyCloudyWTStorms == con
                || SkyCondition.Dreary == con)
            {
                ret += "cloudy";
            }
            else if (SkyCondition.Windy == con)
            {
                ret += "cloudy";
            }
            else if (SkyCondition.Fog == con)
            {
                ret += "fog";
            }
            else if (SkyCondition.Showers == con)
            {
                ret += "rain";
            }
            else if (SkyCondition.TStorms == con)
            {
                ret += "rain";
            }
            else if (SkyCondition.Rain == con || SkyCondition.FreezingRain == con)
            {
                ret += "rain";
            }
            else if (SkyCondition.Snow == con || SkyCondition.RainAndSnow == con)
            {
                ret += "snow";
            }
            else if (SkyCondition.Ice == con)
            {
                ret += "rain";
            }
            else if (SkyCondition.Flurries == con)
            {
                ret += "snow";
            }
            else if (SkyCondition.Sleet == con)
            {
                ret += "snow";
            }
            else if (SkyCondition.Hot == con)
            {
                ret += "cloudy";
            }
            else //treated as cold weather
            {
                ret += "cloudy";
            }

            // Any group other than Unkown gets a night variant by appending "_night" before the
            // extension.
            if (isNight)
                ret += "_night";

            ret += ".png";
            return ret;
        }

        /// <summary>
        /// Wraps the GetBackground path in an ImageBrush, loading the image through
        /// ControlTools.GetLocalImage.
        /// </summary>
        public static Brush getBackground(SkyCondition con, bool isNight, bool hasAlert)
        {
            var pathTmp = GetBackground(con, isNight, hasAlert);
            ImageBrush backgroundBrush = new ImageBrush(ControlTools.GetLocalImage(pathTmp));
            return backgroundBrush;
        }
        #endregion
    }
}
