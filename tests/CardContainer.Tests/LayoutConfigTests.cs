/*
 * Checks how GlobalIndexConfig reads, migrates and merges the per-user card layout kept in
 * registry string values under HKEY_CURRENT_USER. It also checks its card-id mappings and its
 * built-in default layout. The static constructor runs once before any test. It locates the
 * repository, sets HIBOARD_DATA_DIR and plants a VersionConfig built from the shipped JSON. xUnit
 * builds a new instance for each test and disposes it afterwards. Both the constructor and Dispose
 * delete the two layout values, so every test starts with nothing stored. Tests write a value with
 * StoreCardIndex and then read it through the instance that GlobalIndexConfig.GetInstance returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using NS_CardContainer;
using NS_CardTools;
using NS_Config;
using Xunit;

namespace CardContainer.Tests
{
    /// <summary>
    /// The per-user card layout of GlobalIndexConfig over the Hiboard service stand-in (stubs/hiboard) and the registry.
    /// </summary>
    public class LayoutConfigTests : IDisposable
    {
        /// <summary>
        /// Registry subkey holding one string value per layout; the value names are m_v0Name for
        /// the old format and m_v1Name for the current JSON object format.
        /// </summary>
        const string CardIndexKey = @"Software\Galvorio\PCManager\MiniLauncher\CardIndex";
        /// <summary>
        /// The first ancestor of the test output folder that contains stubs/hiboard.
        /// </summary>
        static readonly string RepoRoot;
        /// <summary>
        /// Value name of the old-format layout, "Hiboard_" + user id + "_" + site.
        /// </summary>
        readonly string m_v0Name;
        /// <summary>
        /// Same as m_v0Name with "V1" inserted right after the user id, so both names differ only
        /// there.
        /// </summary>
        readonly string m_v1Name;

        static LayoutConfigTests()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "stubs", "hiboard")))
            {
                dir = dir.Parent;
            }
            RepoRoot = dir.FullName;
            // Set in the static constructor, so the variable is in place before any test
            // constructs GlobalIndexConfig.
            Environment.SetEnvironmentVariable("HIBOARD_DATA_DIR", Path.Combine(RepoRoot, "stubs", "hiboard"));
            // The program reads VersionData.json through WPF's pack URI; here the same shipped file is handed to VersionConfig.
            string json = File.ReadAllText(Path.Combine(RepoRoot, "002_NSControls", "Resources", "VersionData.json"));
            // VersionConfig's constructor is non-public and takes the parsed list, so Activator is
            // given NonPublic | Instance to reach it.
            object versionConfig = Activator.CreateInstance(typeof(VersionConfig), BindingFlags.NonPublic | BindingFlags.Instance, null,
                new object[] { JsonSerialization.JsonToObject<List<versionData>>(json) }, null);
            // Writes the new instance into the private static field "configs", so later reads of
            // that field in this process see the shipped file's data.
            typeof(VersionConfig).GetField("configs", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, versionConfig);
        }

        public LayoutConfigTests()
        {
            string site = IPC_Base.GetCurrentSite().ToString();
            m_v0Name = "Hiboard_" + IPC_Base.GetCurrentUserId() + "_" + site;
            m_v1Name = "Hiboard_" + IPC_Base.GetCurrentUserId() + "V1_" + site;
            // Clears values left by an earlier run or by a test that ended before cleanup, so each
            // test begins with neither layout stored.
            Dispose();
        }

        public void Dispose()
        {
            // A null value deletes; DeleteValue with throwOnMissingValue false makes deleting an
            // absent value a no-op, so Dispose can run twice.
            StoreCardIndex(m_v0Name, null);
            StoreCardIndex(m_v1Name, null);
        }

        /// <summary>
        /// Order matters: the value is written before ReadConfig, so the returned config reflects
        /// the registry as it is at this call.
        /// </summary>
        static GlobalIndexConfig ReadStoredLayout(string name, string stored)
        {
            StoreCardIndex(name, stored);
            GlobalIndexConfig config = GlobalIndexConfig.GetInstance();
            config.ReadConfig();
            return config;
        }

        static void StoreCardIndex(string name, string stored)
        {
            // CreateSubKey opens the key if it exists and creates it otherwise, and returns it
            // writable, so the first run on a machine needs no setup.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(CardIndexKey))
            {
                if (stored == null)
                {
                    key.DeleteValue(name, false);
                }
                else
                {
                    key.SetValue(name, stored);
                }
            }
        }

        [Fact]
        public void ReadConfig_MigratesTheOldAssemblyNameLayoutOnceForTheUser()
        {
            // Old format: a JSON array of DllName entries followed by "[Version]" and a timestamp;
            // some names carry culture and token suffixes and some do not, and both forms must
            // map.
            GlobalIndexConfig config = ReadStoredLayout(m_v0Name, "[{\"DllName\":\"DllCardWeather, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null\"},"
                + "{\"DllName\":\"DllCardRetired, Version=1.0.0.0\"},{\"DllName\":\"DllCardNews, Version=1.0.0.0\"}][Version]2023-05-06 07:08:09");

            ConfigDatas migrated = config.GetConfigDatas();
            // The retired assembly's entry has no card id and is expected to be dropped; the
            // weather and news assemblies become BUILTIN_WEATHER and BUILTIN_FEED.
            Assert.Equal(new[] { "BUILTIN_WEATHER", "BUILTIN_FEED" }, migrated.configDatas.Select(c => c.cardId));
            // Positions keep each entry's 1-based place in the old array, not its place after the
            // drop: weather was 1st and news 3rd, giving "1-1234" and "3-1234".
            Assert.Equal(new[] { "1-1234", "3-1234" }, migrated.configDatas.Select(c => c.posit));
            // The modification time is taken from the text after "[Version]".
            Assert.Equal(new DateTime(2023, 5, 6, 7, 8, 9), migrated.modifiedtime);
            // Reading the old value is expected to have written the V1 value.
            Assert.True(config.IsConfigExistsV1());

            // With the old value gone, a second read must still yield the same layout and time,
            // which shows it now comes from the V1 value alone.
            StoreCardIndex(m_v0Name, null);
            config.ReadConfig();

            Assert.Equal(new[] { "BUILTIN_WEATHER", "BUILTIN_FEED" }, config.GetConfigDatas().configDatas.Select(c => c.cardId));
            Assert.Equal(new DateTime(2023, 5, 6, 7, 8, 9), config.GetConfigDatas().modifiedtime);
        }

        [Fact]
        public void NewerCloudLayout_KeepsLocalEntriesInTheCloudsOrder()
        {
            // Local layout: weather at "1-1234" with taskId "local", and feed at "2-1234".
            GlobalIndexConfig config = ReadStoredLayout(m_v1Name, "{\"HiboardVersion\":\"11.1.3.300\",\"configDatas\":[{\"cardId\":\"BUILTIN_WEATHER\",\"posit\":\"1-1234\",\"spec\":\"2*4\",\"subtype\":\"1\",\"taskId\":\"local\"},"
                    + "{\"cardId\":\"BUILTIN_FEED\",\"posit\":\"2-1234\",\"spec\":\"2*4\",\"subtype\":\"1\",\"taskId\":\"\"}],\"modifiedtime\":\"\\/Date(1640931695124+0800)\\/\"}");
            // Cloud list: calendar is on with only originalPosition, express is off ("0"), and
            // weather is on with its own position, spec and taskId.
            List<FlowService> cloud = new List<FlowService>
            {
                new FlowService { abilityId = "Cloud_calendar", status = "1", originalPosition = "1-12", taskId = "t1" },
                new FlowService { abilityId = "Intelligent_express_pc", status = "0", position = "2-1234" },
                new FlowService { abilityId = "Intelligent_weather_pc", status = "1", position = "3-1234", spec = "2*4", taskId = "cloud" },
            };

            config.FlowServiceToConfigData(cloud, out List<ConfigData> cloudConfig);
            object[] args = { cloudConfig, null };
            // MergeClouldConfig is private and its second parameter is out; Invoke writes the out
            // value back into args, which is why args[1] is read afterwards.
            typeof(GlobalIndexConfig).GetMethod("MergeClouldConfig", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(config, args);
            List<ConfigData> merged = (List<ConfigData>)args[1];

            // Expected: express (off) and feed (absent from the cloud) are left out, and the order
            // follows the cloud list.
            Assert.Equal(new[] { "Cloud_calendar", "BUILTIN_WEATHER" }, merged.Select(c => c.cardId));
            // Calendar takes its position from originalPosition; weather keeps its local "1-1234"
            // rather than the cloud's "3-1234".
            Assert.Equal(new[] { "1-12", "1-1234" }, merged.Select(c => c.posit));
            // Calendar gets "2*2" although the cloud gave no spec.
            Assert.Equal(new[] { "2*2", "2*4" }, merged.Select(c => c.spec));
            // Weather keeps its local taskId "local" instead of the cloud's "cloud".
            Assert.Equal(new[] { "t1", "local" }, merged.Select(c => c.taskId));
        }

        [Fact]
        public void ReadConfig_UnreadableLayoutKeepsTheOldOne()
        {
            // First loads a valid V1 layout, so there is an earlier layout to keep.
            ReadStoredLayout(m_v1Name, "{\"HiboardVersion\":\"11.1.3.300\",\"configDatas\":[{\"cardId\":\"BUILTIN_WEATHER\",\"posit\":\"1-1234\",\"spec\":\"2*4\",\"subtype\":\"1\"}]}");

            // Overwrites the same value with text that is not JSON; the read is expected to leave
            // the earlier layout in place.
            GlobalIndexConfig config = ReadStoredLayout(m_v1Name, "{not json");

            Assert.Equal(new[] { "BUILTIN_WEATHER" }, config.GetConfigDatas().configDatas.Select(c => c.cardId));
        }

        [Theory]
        [InlineData("BUILTIN_WEATHER", "Intelligent_weather_pc")]
        [InlineData("BUILTIN_LOGISTICS", "Intelligent_express_pc")]
        [InlineData("BUILTIN_FEED", "BUILTIN_FEED")]
        [InlineData("Cloud_calendar", "Cloud_calendar")]
        [InlineData("Intelligent_topsearch_pc", "Intelligent_topsearch_pc")]
        public void CardIdAndCloudAbilityId_MapBothWays(string cardId, string abilityId)
        {
            // Weather and logistics have different names on each side; every other id is expected
            // to pass through unchanged in both directions.
            Assert.Equal(abilityId, GlobalIndexConfig.GetAbilityId(cardId));
            Assert.Equal(cardId, GlobalIndexConfig.GetCardId(abilityId));
        }

        [Fact]
        public void DefaultLayout_HoldsTheSevenCardsEachExportedByItsAssembly()
        {
            GlobalIndexConfig config = GlobalIndexConfig.GetInstance();
            // defaultConfig is a private instance field holding JSON, and dllnames_cardId is a
            // private static map from assembly name to card id.
            string defaultConfig = (string)typeof(GlobalIndexConfig).GetField("defaultConfig", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(config);
            var dllnames_cardId = (Dictionary<string, string>)typeof(GlobalIndexConfig).GetField("dllnames_cardId", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

            ConfigDatas layout = JsonSerialization.JsonToObject<ConfigDatas>(defaultConfig);

            Assert.Equal(new[] { "BUILTIN_WEATHER", "Cloud_calendar", "BUILTIN_LOGISTICS", "Intelligent_topsearch_pc", "Intelligent_clipboard_pc", "Intelligent_documents_pc", "BUILTIN_FEED" },
                layout.configDatas.Select(c => c.cardId));
            // Positions run "1-1234" through "7-1234" in list order.
            Assert.Equal(Enumerable.Range(1, 7).Select(i => i + "-1234"), layout.configDatas.Select(c => c.posit));
            Assert.All(layout.configDatas, c => Assert.Equal("2*4", c.spec));
            foreach (KeyValuePair<string, string> dll in dllnames_cardId)
            {
                // Each assembly is loaded by its simple name plus ".dll" from the test output
                // folder, so every card assembly must be copied beside the tests.
                Assembly cards = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dll.Key + ".dll"));
                Type[] types;
                // When some types cannot load, ReflectionTypeLoadException still carries the ones
                // that did; the null entries are the failed types.
                try { types = cards.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                // Single makes the case fail unless exactly one "cardId" metadata sits on the
                // assembly's IGetCards exports, so no export, or two, fails.
                string exported = types
                    .Where(t => t.GetCustomAttributes(typeof(ExportAttribute), false).Cast<ExportAttribute>().Any(e => e.ContractType == typeof(IGetCards)))
                    .SelectMany(t => t.GetCustomAttributes(typeof(ExportMetadataAttribute), false).Cast<ExportMetadataAttribute>())
                    .Single(m => m.Name == "cardId").Value as string;
                Assert.Equal(dll.Value, exported);
            }
            // Both sides are sorted before comparing, so this checks that the default layout and
            // the assembly map hold the same set of ids, with no card missing from either.
            Assert.Equal(layout.configDatas.Select(c => c.cardId).OrderBy(id => id), dllnames_cardId.Values.OrderBy(id => id));
        }
    }
}
