/*
 * Covers several pieces. ProtocolInfo's stored text is read and written back; it holds version,
 * TMS flag, numeric status and time, separated by hyphens. Dates are converted between the lunar
 * and solar calendars in both directions. ConfigData makes a JSON round trip, and VersionConfig
 * builds a card list from the shipped VersionData.json. The last test covers the anonymized id
 * hash.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NS_CardTools;
using NS_Common;
using NS_Config;
using NS_Node;
using Xunit;

namespace DllControl.Tests
{
    public class ProtocolAndDataTests
    {
        /// <summary>
        /// A lone "3" is not taken as a version: it falls back to 20210707, unsigned. An empty
        /// version field also gives 20210707, while the TMS flag and status after it still apply.
        /// </summary>
        [Theory]
        [InlineData("3", "20210707", 0, ProtocolStatus.Unsigned)]
        [InlineData("20230101-1-1", "20230101", 1, ProtocolStatus.AgreeToSign)]
        [InlineData("20230101-1-0-2024/02/26 10:00:00", "20230101", 1, ProtocolStatus.RefusedToSign)]
        [InlineData("-0-1-2024/02/26-10:00:00", "20210707", 0, ProtocolStatus.AgreeToSign)]
        public void ProtocolInfo_ReadsEachStoredForm(string stored, string version, int isToTMS, ProtocolStatus status)
        {
            ProtocolInfo info = new ProtocolInfo(stored);

            Assert.Equal(version, info.version);
            Assert.Equal(isToTMS, info.isToTMS);
            Assert.Equal(status, info.status);
        }

        [Fact]
        public void ProtocolInfo_WrittenFormReadsBackTheSame()
        {
            // Building the text from the enum's integer ties the test to the stored numeric form
            // rather than to a name.
            ProtocolInfo info = new ProtocolInfo("20230101-1-" + (int)ProtocolStatus.UserWasSignedToTMS + "-2024/02/26 10:00:00");

            ProtocolInfo back = new ProtocolInfo(info.ToString());

            Assert.Equal(ProtocolStatus.UserWasSignedToTMS, back.status);
            Assert.Equal(new DateTime(2024, 2, 26, 10, 0, 0), back.time);
            // Writing the read-back value again must give the same text, so the time format
            // survives a full round trip.
            Assert.Equal(info.ToString(), back.ToString());
        }

        [Theory]
        [InlineData(nameof(ProtocolStatus.Agree), true)]
        [InlineData(nameof(ProtocolStatus.UserAgree), true)]
        [InlineData(nameof(ProtocolStatus.Reject), false)]
        [InlineData(nameof(ProtocolStatus.UserNOTAgree), false)]
        public void ProtocolInfo_StoredConsentReadsBackAsUsedOnlyWhenAgreed(string choice, bool agreed)
        {
            // Stored as the privacy window (Agree/Reject) and the privacy card (UserAgree/UserNOTAgree) store it; the
            // container loads the saved layout only for Used, and the cards without consent otherwise.
            ProtocolStatus status = (ProtocolStatus)Enum.Parse(typeof(ProtocolStatus), choice);
            ProtocolInfo stored = new ProtocolInfo("20240226-0-" + (int)status + "-2024/02/26 10:00:00");

            ProtocolInfo read = new ProtocolInfo(stored.ToString());

            // Together the two asserts require that Agree and UserAgree come back as exactly Used
            // and that Reject and UserNOTAgree come back as exactly Unused.
            Assert.Equal(agreed, read.status == ProtocolStatus.Used);
            Assert.Equal(!agreed, read.status == ProtocolStatus.Unused);
        }

        /// <summary>
        /// Each row is a lunar year, month and day, then the solar date it falls on; for example,
        /// lunar 2024-1-1 is solar 2024-02-10.
        /// </summary>
        [Theory]
        [InlineData(2024, 1, 1, 2024, 2, 10)]
        [InlineData(2023, 8, 15, 2023, 9, 29)]
        [InlineData(2023, 5, 5, 2023, 6, 22)]
        [InlineData(2024, 2, 30, 2024, 4, 8)]
        [InlineData(2023, 3, 1, 2023, 4, 20)]
        public void CalendarUtils_ConvertsLunarAndSolarBothWays(int ly, int lm, int ld, int sy, int sm, int sd)
        {
            Assert.Equal(new DateTime(sy, sm, sd), CalendarUtils.LunarConvertToSolar(ly, lm, ld));
            // The lunar side comes back as unpadded year-month-day text, so "2023-8-15" and not
            // "2023-08-15".
            Assert.Equal(string.Format("{0}-{1}-{2}", ly, lm, ld), CalendarUtils.SolarConvertToLunar(new DateTime(sy, sm, sd)));
        }

        [Fact]
        public void JsonSerialization_UserConfigRoundTrips()
        {
            ConfigData config = new ConfigData();
            config.m_fistStart = false;
            config.m_dataReportOpened = true;
            config.m_lastIsInChina = 1;
            // The time is made in UTC so the comparison below doesn't depend on the machine's time
            // zone.
            config.m_showPrivacyCardTime = new DateTime(2024, 2, 26, 10, 0, 0, DateTimeKind.Utc);

            string json = JsonSerialization.ObjectToJson(config);
            ConfigData back = JsonSerialization.JsonToObject<ConfigData>(json);

            Assert.False(back.m_fistStart);
            Assert.True(back.m_dataReportOpened);
            Assert.Equal(1, back.m_lastIsInChina);
            // The parsed time is compared after ToUniversalTime, so the serializer may return a
            // different DateTimeKind as long as the instant is the same.
            Assert.Equal(config.m_showPrivacyCardTime, back.m_showPrivacyCardTime.ToUniversalTime());
        }

        [Fact]
        public void JsonSerialization_UnreadableTextGivesNull()
        {
            Assert.Null(JsonSerialization.JsonToObject<ConfigData>("{not json"));
        }

        [Fact]
        public void VersionConfig_ListsCardsUpToTheVersion()
        {
            List<versionData> data = JsonSerialization.JsonToObject<List<versionData>>(File.ReadAllText(ShippedVersionData()));
            VersionConfig config = new VersionConfig(data);

            List<string> early = config.getAllCardsId("11.0.0.1");
            List<string> all = config.getAllCardsId("11.1.1.300");

            Assert.Equal(new[] { "BUILTIN_WEATHER", "BUILTIN_LOGISTICS", "BUILTIN_FEED" }, early);
            Assert.Equal(7, all.Count);
            Assert.Contains("Cloud_calendar", all);
            Assert.Contains("DllCardAgenda.dll", config.getAllCardsDllName("11.1.1.300"));
            // A version below every entry, or text that isn't a version, gives an empty list
            // rather than throwing.
            Assert.Empty(config.getAllCardsId("10.0"));
            Assert.Empty(config.getAllCardsId("not a version"));
        }

        [Fact]
        public void GenAnonymous_SameInputSameResultOnThisMachine()
        {
            string first = CryptoUtil.GenAnonymous("1000000000000001");

            // The result is sixteen upper-case hex characters. Equal input gives equal output on
            // the same machine, and different input gives different output.
            Assert.Matches("^[0-9A-F]{16}$", first);
            Assert.Equal(first, CryptoUtil.GenAnonymous("1000000000000001"));
            Assert.NotEqual(first, CryptoUtil.GenAnonymous("1000000000000002"));
            // Empty input gives an empty string, not a hash.
            Assert.Equal("", CryptoUtil.GenAnonymous(""));
        }

        private static string ShippedVersionData()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up from the test binary's folder until it finds one holding
            // 002_NSControls/Resources/VersionData.json; reaching the root leaves dir null, which
            // fails the assertion below.
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "002_NSControls", "Resources", "VersionData.json")))
            {
                dir = dir.Parent;
            }
            Assert.NotNull(dir);
            return Path.Combine(dir.FullName, "002_NSControls", "Resources", "VersionData.json");
        }
    }
}
