/*
 * Tests SmartSound helpers that parse sound-level messages and read capture, headset and
 * driver-support state from the registry or environment variables. They also cover mapping locale
 * names to language file stems and filling privacy strings from an XML resource document. Much of
 * this works through static members and fixed registry keys, so the assembly attribute turns off
 * parallel runs. Each IDisposable class removes the registry values or variables it set. The
 * headset test finds out which RPC calls were made by reading a trace file named by STANDIN_TRACE.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using Microsoft.Win32;
using SmartSound.Common;
using SmartSound.ViewModels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SmartSound.Tests
{
    public class SoundLevelTests
    {
        [Fact]
        public void DecodeData_ReadsIdRawAndFiltered()
        {
            // The text splits as id, raw, filtered in that order: "7,35,120" gives id 7 as an
            // unsigned long, raw 35 and filtered 120.
            SoundData data = SharedMemory.Instance.DecodeData("7,35,120");

            Assert.Equal((7UL, 35, 120), (data.id, data.rawValue, data.filteredValue));
        }

        /// <summary>
        /// The filtered value is held to 1..100: 250 becomes 100, 0 becomes 1 and 64 stays 64. A
        /// message with a fourth field gives 1 instead of 64.
        /// </summary>
        [Theory]
        [InlineData("3,40,250", 100)]
        [InlineData("3,40,0", 1)]
        [InlineData("3,40,64", 64)]
        [InlineData("3,40,64,9", 1)]
        public void ReceivedMessage_SetsTheFilteredBarWithinOneToHundred(string message, int bar)
        {
            SharedMemory.Instance.OnSoundBarDataReceived(message);

            Assert.Equal(bar, SharedMemory.FilteredSoundBarData);
        }

        /// <summary>
        /// Neither a non-numeric field nor a null message may stop the next valid message from
        /// working: "3,40,37" must still set the bar to 37.
        /// </summary>
        [Theory]
        [InlineData("3,forty,64")]
        [InlineData(null)]
        public void ReceivedMessage_AfterAnUnreadableOneStillSetsTheBar(string unreadable)
        {
            SharedMemory.Instance.OnSoundBarDataReceived(unreadable);
            SharedMemory.Instance.OnSoundBarDataReceived("3,40,37");

            Assert.Equal(37, SharedMemory.FilteredSoundBarData);
        }
    }

    public class CaptureStatusTests : IDisposable
    {
        private const string SmartModeKey = @"Software\HWAudio\SmartMode";

        public void Dispose()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SmartModeKey, true))
            {
                // The false argument lets DeleteValue pass when the value is already gone, and the
                // null check skips a key that was never created.
                key?.DeleteValue("SmartMode", false);
            }
        }

        /// <summary>
        /// Capture is true only when a PreTime entry holds a nonzero number: 1571 gives true with
        /// or without a Device entry after it. PreTime 0, or no PreTime at all, gives false.
        /// </summary>
        [Theory]
        [InlineData("Mode:1,PreTime:1571,Device:2", true)]
        [InlineData("Mode:1,PreTime:0,Device:2", false)]
        [InlineData("Mode:1,PreTime:1571", true)]
        [InlineData("Mode:1,Device:2", false)]
        public void GetIsCapture_ReadsTheValueAfterPreTime(string smartMode, bool capture)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SmartModeKey))
            {
                key.SetValue("SmartMode", smartMode);
            }

            Assert.Equal(capture, SmartSound.Common.CommonUtils.GetIsCapture());
        }
    }

    public class LanguageTests
    {
        /// <summary>
        /// Some regions fold into another stem of the same language, for example ar-EG to ar_SA and
        /// es-CO to es_MX. "fr" and the empty name fall back to en_US.
        /// </summary>
        [Theory]
        [InlineData("zh-CN", "zh_CN")]
        [InlineData("ar-EG", "ar_SA")]
        [InlineData("es-CO", "es_MX")]
        [InlineData("ru-KZ", "ru_RU")]
        [InlineData("fr", "en_US")]
        [InlineData("", "en_US")]
        public void FormatLanguage_GivesTheLanguageFileStem(string localeName, string stem)
        {
            Assert.Equal(stem, Regist.FormatLanguage(localeName));
        }
    }

    public class PrivacyStringTests
    {
        /// <summary>
        /// Builds a resources document of name/text string elements; only the intro and option
        /// texts differ between cases.
        /// </summary>
        private static XmlDocument Strings(string intro, string option)
        {
            var doc = new XmlDocument();
            doc.LoadXml("<resources/>");
            void Add(string name, string text)
            {
                XmlElement element = doc.CreateElement("string");
                element.SetAttribute("name", name);
                element.InnerText = text;
                doc.DocumentElement.AppendChild(element);
            }
            Add("IDS_GALVORIO_SOUND_TITLE", "Sound");
            Add("IDS_GALVORIO_SOUND_PRIVACY_TITLE", "About {0}");
            Add("IDS_GALVORIO_SOUND_MENU_HEADER_SETTINGS", "Settings");
            Add("IDS_GALVORIO_SOUND_MENU_HEADER_ABOUT", "About");
            Add("IDS_GALVORIO_SOUND_SILENT_SPACE_INTRO_BEGIN", intro);
            Add("IDS_GALVORIO_SOUND_SILENT_SPACE_INTRO_OPTION", option);
            Add("IDS_GALVORIO_SOUND_SILENT_SPACE_INTRO_LINK", "statement");
            // In the expected notice {0} and {2} become the digits 1 and 2, {1} comes out as
            // "{0}", and the escaped \n turns into a line break. In the protection text {4} and
            // {5} become the sound title, and {6} to {8} come out as {4} to {6}.
            Add("IDS_GALVORIO_SOUND_PRIVACY_NOTICE_CONTENT", "{0} local.\\n{2} {1}");
            Add("IDS_GALVORIO_SOUND_PRIVACY_PROTECTION_CONTENT", "{4} {5} {6} {7} {8}");
            Add("IDS_GALVORIO_SOUND_DRIVER_CRASH_ERROR_CONTENT", "crash");
            Add("IDS_GALVORIO_SOUND_DRIVER_VERSION_ERROR_CONTENT", "version");
            Add("IDS_GALVORIO_SOUND_TAB_SPEAKER", "Speaker");
            Add("IDS_GALVORIO_SOUND_TAB_HEADPHONE", "Headphone");
            Add("IDS_GALVORIO_SOUND_TAB_MICROPHONE", "Microphone");
            return doc;
        }

        // SetGlobalTitle fits the font sizes with WPF afterwards, which Mono lacks; the strings are set before that.
        [Theory]
        [InlineData("en_US", "Intro.{2}", "Agree to the {0}.", "Intro.\nAgree to the {2}.", "1 local.\n2 {0}")]
        [InlineData("ar_SA", "Intro.{2}", "Agree to the {0}.", "Intro.\nAgree to the {2}.", "١ local.\n٢ {0}")]
        [InlineData("pl_PL", "Nagraj próbkę głosu.{2}", "Wyślij próbkę głosu, tę próbkę głosu.", "Nagraj {0}.\nWyślij próbkę głosu, tę {2}.", "1 local.\n2 {0}")]
        public void SetGlobalTitle_FillsThePlaceholders(string language, string intro, string option, string content, string notice)
        {
            // Both values are static, so each case sets them before the call. Under ar_SA the
            // expected digits come out as Arabic-Indic digits.
            PriteRa.Common.Language.CurrentLanguage = language;
            PriteRa.Common.CommonUtils.IsSupportHUAWEISOUND = true;

            PriteRa.Common.CommonUtils.SetGlobalTitle(Strings(intro, option));

            Assert.Equal("About Sound", PriteRa.Common.CommonUtils.StatementStr);
            // In en_US the intro's {2} becomes a line break and the option's {0} becomes "{2}". In
            // pl_PL the phrase "próbkę głosu" becomes {0} in the intro, and only its last
            // occurrence becomes {2} in the option.
            Assert.Equal(content.Replace("\n", Environment.NewLine), PriteRa.Common.CommonUtils.PrivacyContentStr);
            Assert.Equal(notice.Replace("\n", Environment.NewLine), PriteRa.Common.CommonUtils.PrivacyNoticeStr);
            Assert.Equal("Sound Sound {4} {5} {6}", PriteRa.Common.CommonUtils.PrivacyProtectStr);
        }
    }

    public class HeadsetAutoSwitchTests : IDisposable
    {
        private const string HeadsetKey = @"Software\HWAudio\Headset";
        private const string SoundKey = @"Software\Galvorio\PCManager\BridaFen";
        private readonly string trace = Path.GetTempFileName();

        public HeadsetAutoSwitchTests()
        {
            // The path of a fresh temp file goes into STANDIN_TRACE. The RPC calls made during the
            // test are read back from that file.
            Environment.SetEnvironmentVariable("STANDIN_TRACE", trace);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("STANDIN_TRACE", null);
            File.Delete(trace);
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(HeadsetKey, true))
            {
                key?.DeleteValue("HeadsetCapture", false);
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SoundKey, true))
            {
                // Besides the two values the test writes, it also clears BridaFenMicrophoneMode
                // and the SilentSpaceStatus value below, so later runs start without them.
                foreach (string name in new[] { "BridaFenMicrophoneMainMode", "BridaFenMicrophoneIntelligentNR", "BridaFenMicrophoneMode" })
                {
                    key?.DeleteValue(name, false);
                }
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Galvorio\PCManager\SilentSpace", true))
            {
                key?.DeleteValue("SilentSpaceStatus", false);
            }
        }

        // The card's headset watcher calls OnRegChanged (the watcher thread itself needs advapi32, which Mono lacks).
        [Theory]
        [InlineData(1, 1)]
        [InlineData(0, 2)]
        public void HeadsetChangeReachesTheServiceWithoutThePopup(int headsetCapture, int microphoneMode)
        {
            // With main mode 0 and noise reduction 1, HeadsetCapture 1 must lead to
            // SetMicrophoneMode(1) and 0 to SetMicrophoneMode(2). Both cases must be followed by
            // closing the RPC client.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(HeadsetKey))
            {
                key.SetValue("HeadsetCapture", headsetCapture, RegistryValueKind.DWord);
            }
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SoundKey))
            {
                key.SetValue("BridaFenMicrophoneMainMode", 0, RegistryValueKind.DWord);
                key.SetValue("BridaFenMicrophoneIntelligentNR", 1, RegistryValueKind.DWord);
            }
            var card = new SmartSoundViewModel();

            // The handler is private, so reflection calls it with a null sender and empty event
            // args.
            typeof(SmartSoundViewModel).GetMethod("OnRegChanged", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(card, new object[] { null, EventArgs.Empty });

            string calls = File.ReadAllText(trace);
            // Each trace entry has the form "RpcClient.Method(args) = result", so the test checks
            // both the argument and the zero result.
            Assert.Contains($"RpcClient.SetMicrophoneMode({microphoneMode}) = 0", calls);
            Assert.Contains("RpcClient.RpcClientClose() = 0", calls);
        }
    }

    public class SoundSupportTests : IDisposable
    {
        public void Dispose()
        {
            // Clearing the variable keeps a value set here from reaching later tests.
            Environment.SetEnvironmentVariable("STANDIN_SOUND_SUPPORT", null);
        }

        /// <summary>
        /// Status "0" turns off both flags and "1" turns on both. "2" gives the basic support
        /// status but not the full-feature flag, which the support-status call itself sets.
        /// </summary>
        [Theory]
        [InlineData("0", false, false)]
        [InlineData("1", true, true)]
        [InlineData("2", true, false)]
        public void DriverSupportStatusPicksTheFeatureSet(string support, bool feature, bool fullFeature)
        {
            Environment.SetEnvironmentVariable("STANDIN_SOUND_SUPPORT", support);

            Assert.Equal(feature, PriteRa.Common.CommonUtils.GetBridaFenSupportStatus());
            Assert.Equal(fullFeature, PriteRa.Common.CommonUtils.IsSupportHUAWEISOUND);
        }
    }
}
