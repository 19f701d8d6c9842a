/*
 * These xUnit tests drive CommonTools, ThumbnailWnd.Common.Util and LanguageHelper against the
 * current user's registry: a registry round trip, the Dradatia setters and getters, the mode and
 * audio lookups by name, and locale-name formatting. xUnit builds a new class instance for each
 * test and calls Dispose after it, so every test that writes registry values removes them or
 * restores them there. Test parallelization is turned off for the assembly because the classes
 * share HKCU keys and CommonTools' static fields. If two tests ran at once, one test's locale or
 * mode could leak into another test's assertion.
 */
using BelvaRel;
using BelvaRel.Util;
using Microsoft.Win32;
using System;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelvaRel.Tests
{
    public class RegistryTests : IDisposable
    {
        private const string App = "BelvaRelTests";
        private const string Setting = @"SOFTWARE\Galvorio\PCManager\setting";

        public void Dispose()
        {
            // Passing false makes both calls tolerate a key or value that is already absent. This
            // matters because Dispose also runs after tests that wrote nothing there, such as the
            // ReadReg test for an unset value.
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Galvorio\PCManager\" + App, false);
            // OpenSubKey returns null when the key does not exist, hence the null-conditional
            // calls that follow.
            RegistryKey setting = Registry.CurrentUser.OpenSubKey(Setting, true);
            setting?.DeleteValue("DradatiaSwitchValue", false);
            setting?.DeleteValue("CurrentDradatiaSwitchValue", false);
            setting?.Close();
        }

        [Fact]
        public void WriteReg_ThenReadReg_GivesTheValueBack()
        {
            CommonTools.WriteReg(App, "snipperSelection", "snipperSelection", "SNIPPER_TYPE_WND");

            string value;
            CommonTools.ReadReg(App, "snipperSelection", "snipperSelection", out value);

            Assert.Equal("SNIPPER_TYPE_WND", value);
        }

        [Fact]
        public void ReadReg_OfNothingStored_GivesZero()
        {
            string value;
            // Nothing writes phoneAudio here, and Dispose removes the App tree after each test. So
            // this checks the default for an unset value: ReadReg must report "0", not null or an
            // empty string.
            CommonTools.ReadReg(App, "phoneAudio", "audio", out value);

            Assert.Equal("0", value);
        }

        [Fact]
        public void DradatiaSetters_WriteTheValuesTheirGettersRead()
        {
            CommonTools.SetDradatiaSwitchValue(1);
            CommonTools.SetDradatiaRegValue(0);

            // Both start at -1 rather than 0. A getter that leaves its ref argument untouched then
            // fails both assertions, instead of passing by chance with the expected 0.
            int user = -1;
            int current = -1;
            CommonTools.GetUserDradatiaRegValue(ref user);
            CommonTools.GetCurrentDradatiaRegValue(ref current);

            Assert.Equal(1, user);
            Assert.Equal(0, current);
        }
    }

    public class ModeAudioTests
    {
        [Theory]
        [InlineData(CommonTools.MODE_TYPE.MODE_COPY, "Mirror")]
        [InlineData(CommonTools.MODE_TYPE.MODE_EXTEN, "Expand")]
        [InlineData(CommonTools.MODE_TYPE.BASE_MOD, "Share")]
        [InlineData(CommonTools.MODE_TYPE.EXPAND, "unknown")]
        public void ClickOnTheModeInEffect_IsSeenAsNoChange(CommonTools.MODE_TYPE readFromReg, string clicked)
        {
            // ModeTypeDeviceCur is static. Each row sets it to the mode said to be read from the
            // registry, then expects the lookup by the clicked name to return that same mode, for
            // example MODE_COPY for "Mirror".
            CommonTools.ModeTypeDeviceCur = readFromReg;

            Assert.Equal(CommonTools.ModeTypeDeviceCur, CommonTools.GetModeContentByName(clicked));
        }

        [Theory]
        [InlineData(CommonTools.AUDIO_PLAY_DEVICE.AUDIO_PLAY_PC, "pc")]
        [InlineData(CommonTools.AUDIO_PLAY_DEVICE.AUDIO_DEV_PLAY, "oppositeDevice")]
        public void ClickOnTheAudioInEffect_IsSeenAsNoChange(CommonTools.AUDIO_PLAY_DEVICE readFromReg, string clicked)
        {
            CommonTools.AudioPlayDeviceCur = readFromReg;

            Assert.Equal(CommonTools.AudioPlayDeviceCur, CommonTools.GetAudioPlayDeviceByName(clicked));
        }
    }

    public class LanguageTests : IDisposable
    {
        private const string International = @"Control Panel\International";
        /// <summary>
        /// Holds the LocaleName found before the test, or null when there was none. Dispose then
        /// deletes the value instead of writing a null back.
        /// </summary>
        private readonly object savedLocale;

        public LanguageTests()
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(International);
            savedLocale = key.GetValue("LocaleName");
            key.Close();
        }

        public void Dispose()
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(International);
            if (savedLocale == null)
            {
                key.DeleteValue("LocaleName", false);
            }
            else
            {
                key.SetValue("LocaleName", savedLocale);
            }
            key.Close();
        }

        private static void SetLocale(string localeName)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(International);
            key.SetValue("LocaleName", localeName);
            key.Close();
        }

        /// <summary>
        /// The rows expect the language and region joined by an underscore, with the region
        /// upper-cased: "de-de" gives "de_DE". Some locales are mapped to another region ("ar-EG"
        /// to "ar_SA", "ru-KZ" to "ru_RU"). A bare language ("fr") or an unknown locale ("xx-YY")
        /// falls back to "en_US".
        /// </summary>
        [Theory]
        [InlineData("de-de", "de_DE")]
        [InlineData("zh-CN", "zh_CN")]
        [InlineData("ar-EG", "ar_SA")]
        [InlineData("ru-KZ", "ru_RU")]
        [InlineData("fr", "en_US")]
        [InlineData("xx-YY", "en_US")]
        public void GetCurrentLanguage_FormatsTheLocaleName(string localeName, string expected)
        {
            SetLocale(localeName);

            Assert.Equal(expected, CommonTools.GetCurrentLanguage());
        }

        // 011 reads the locale through the message centre's GetCurUserRegistValue.
        [Theory]
        [InlineData("es-CO", "es-MX")]
        [InlineData("ru-KZ", "ru-RU")]
        [InlineData("ar-SA", "ar-SA")]
        public void ThumbnailLanguageIsTheUserLocale(string localeName, string expected)
        {
            // Unlike CommonTools, this lookup keeps the hyphen. Some regions are mapped ("es-CO"
            // to "es-MX", "ru-KZ" to "ru-RU"), while "ar-SA" passes through unchanged.
            SetLocale(localeName);

            Assert.Equal(expected, ThumbnailWnd.Common.Util.GetCurrentLanguage());
        }

        [Fact]
        public void GetNodeName_ReadsTheEmbeddedLanguageFile()
        {
            // The locale is set first so that the English language file is the one read. The
            // second assertion expects an ID that is not in the file to give an empty string
            // rather than null or an exception.
            SetLocale("en-US");

            Assert.Equal("Super Device", LanguageHelper.GetNodeName("BelvaRel.Tests", "IDS_MCU_MDC_HYPER_TERMINAL"));
            Assert.Equal("", LanguageHelper.GetNodeName("BelvaRel.Tests", "IDS_MCU_NOT_THERE"));
        }
    }
}
