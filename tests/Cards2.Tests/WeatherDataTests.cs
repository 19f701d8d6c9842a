/*
 * Tests the weather card's query, the parsing of its reply, and the mapping of weather and
 * air-quality values to images and text ids. The static constructor builds a fresh temporary data
 * folder holding the repository's device.conf and a canned queryAbilityDetail reply. It points
 * HIBOARD_DATA_DIR at that folder and then calls GlobalTools.ReadFixedConf. In the canned reply,
 * TemplateContent is nested as an escaped JSON string inside the command body.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using NS_CardTools;
using NS_CardWeather;
using NS_Controls;
using Xunit;

namespace Cards2.Tests
{
    /// <summary>
    /// The weather query over the Hiboard service stand-in, the parsing of its reply and the mapping to texts and images.
    /// </summary>
    public class WeatherDataTests
    {
        /// <summary>
        /// Pack URI prefix of the card's embedded images; the tests append the image name and
        /// ".png".
        /// </summary>
        private const string ImagePrefix = "pack://application:,,,/DllCardWeather;component/Resources/images/ic_weather_";

        /// <summary>
        /// The quoted word in "content" has its quotes escaped twice once the template is nested in
        /// the reply, so the parsing must undo both layers. The hourly Isdaynight false is the only
        /// day/night field, and the test expects the night image for this item.
        /// </summary>
        private static readonly string TemplateContent =
            "{\"items\":[{\"condition\":{\"weatherid\":1,\"temperature\":5,\"content\":\"feels \\\"crisp\\\"\"}," +
            "\"city\":{\"name\":\"北京\"},\"aqi\":{\"aqivalue\":35,\"aqivaluetext\":\"优\"}," +
            "\"hourlys\":{\"hourlyweathers\":[{\"weatherid\":1,\"temp\":4,\"Isdaynight\":false}]}}]}";

        static WeatherDataTests()
        {
            DirectoryInfo repo = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (repo != null && !Directory.Exists(Path.Combine(repo.FullName, "stubs", "hiboard")))
            {
                repo = repo.Parent;
            }
            // A GUID makes the folder unique to each run, so replies from other runs cannot be
            // picked up.
            string data = Path.Combine(Path.GetTempPath(), "cards2-hiboard-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(data, "responses"));
            File.Copy(Path.Combine(repo.FullName, "stubs", "hiboard", "device.conf"), Path.Combine(data, "device.conf"));
            string reply = "{\"code\":\"0\",\"desc\":\"ok\",\"data\":{\"abilities\":[{\"abilityId\":\"BUILTIN_WEATHER\",\"commands\":[{\"body\":" +
                           "{\"templateType\":\"BUILTIN_WEATHER_INFORMATION\",\"templateContent\":" + JsonConvert.ToString(TemplateContent) + "}}]}]}}";
            File.WriteAllText(Path.Combine(data, "responses", "channel_queryAbilityDetail.json"), reply);
            Environment.SetEnvironmentVariable("HIBOARD_DATA_DIR", data);
            // Runs after HIBOARD_DATA_DIR points at the new folder.
            GlobalTools.ReadFixedConf();
        }

        [Fact]
        public void QryWeather_ReplyResolvesToTheForecast()
        {
            StringBuilder reply = new StringBuilder(BufSize.BufSize_1M);
            Assert.True(IPCWeather.QryWeather(WeatherData.GetWeatherQurData(), null, reply, out string requestId));

            // Seeded with -5, so the 0 asserted below shows resolveData wrote the code.
            long errCode = -5;
            WeatherTemplateContent content = WeatherData.resolveData(reply.ToString(), ref errCode);

            Assert.Equal(0, errCode);
            Assert.Equal(5, content.items[0].condition.temperature);
            Assert.Equal("北京", content.items[0].city.name);
            Assert.Equal(ImagePrefix + "sunny_night.png", WeatherData.getWeatherImage(content.items[0]));
            Assert.Equal("IDS_Weather_AQV_Good", WeatherData.getAQITxtID(content.items[0].aqi.aqivaluetext));
        }

        [Theory]
        [InlineData("{\"code\":\"160000001\",\"desc\":\"cannot connect\"}", 160000001)]
        [InlineData("{\"code\":\"0\",\"desc\":\"ok\",\"data\":{\"abilities\":[]}}", -1)]
        [InlineData("<html>busy</html>", -1)]
        public void ResolveData_RefusedOrBrokenReplyGivesNullAndItsCode(string reply, long expected)
        {
            long errCode = 0;

            Assert.Null(WeatherData.resolveData(reply, ref errCode));
            Assert.Equal(expected, errCode);
        }

        [Theory]
        [InlineData(1, false, "sunny")]
        [InlineData(33, true, "sunny_night")]
        [InlineData(38, true, "mostcloudy_night")]
        [InlineData(7, true, "cloudy")]
        [InlineData(26, false, "rain")]
        [InlineData(9, false, "cold")]
        public void GetWeatherImage_GroupsTheWeatherIds(long weatherId, bool night, string image)
        {
            // Several weather ids share an image: 1 by day and 33 at night both give sunny.
            Assert.Equal(ImagePrefix + image + ".png", WeatherData.getWeatherImage(weatherId, night));
        }

        [Theory]
        [InlineData("良", "IDS_Weather_AQV_OK")]
        [InlineData("轻度污染", "IDS_Weather_AQV_MinorPollution")]
        [InlineData("重度污染", "IDS_Weather_AQV_HeavyPollution")]
        [InlineData("严重污染", "IDS_Weather_AQV_SeverePollution")]
        public void GetAQITxtID_MapsTheAirQualityText(string text, string id)
        {
            // Maps the air-quality text in the reply to a text resource id.
            Assert.Equal(id, WeatherData.getAQITxtID(text));
        }
    }
}
