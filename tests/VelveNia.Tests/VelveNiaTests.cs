/*
 * Tests VelveNia logic that needs no running service: language name formatting and support, the
 * local-status rule, the cast request computed from a device's cast state, and the trace lines
 * DataReporter writes. Only DataReporterTests touches shared state, and it adds a trace listener
 * only for the duration of its calls.
 */
using System.Collections.Generic;
using System.Diagnostics;
using HwMdcClientW;
using VelveNia.Common;
using VelveNia.Utils;
using VelveNia.ViewModels;
using Xunit;
using LocalStatus = BelvaRel.Util.LocalStatus;

namespace VelveNia.Tests
{
    public class LanguageFormatTests
    {
        /// <summary>
        /// Empty and bare "en" both fall back to en_US. The region is upper-cased and joined with
        /// an underscore ("zh-cn" becomes "zh_CN"), and "ar-KW" maps to the bundled "ar_SA".
        /// </summary>
        [Theory]
        [InlineData("", "en_US")]
        [InlineData("en", "en_US")]
        [InlineData("zh-cn", "zh_CN")]
        [InlineData("ar-KW", "ar_SA")]
        public void LocaleNameBecomesLanguageFileName(string localeName, string fileName)
        {
            Assert.Equal(fileName, LanguageFormat.FormatLanguage(localeName));
        }

        /// <summary>
        /// Only whole listed codes match: "en" or "US" alone fail, and so does a well-formed but
        /// unlisted "xx_YY".
        /// </summary>
        [Theory]
        [InlineData("en_US", true)]
        [InlineData("it_IT", true)]
        [InlineData("en", false)]
        [InlineData("US", false)]
        [InlineData("xx_YY", false)]
        public void OnlyWholeListedCodesAreSupported(string language, bool supported)
        {
            Assert.Equal(supported, LanguageFormat.IsSupportLanguage(language));
        }
    }

    public class LocalStatusRuleTests
    {
        /// <summary>
        /// Checks run in priority order. A missing account wins even with both radios on. Then both
        /// radios off gives NO_WIFI_BLE, before NO_WIFI or NO_BLE. A known device gives
        /// HAVE_DEVICE. Otherwise the finding flag picks SEARCH_DEVICE (true) or
        /// FIRST_SEARCH_DEVICE (false).
        /// </summary>
        [Theory]
        [InlineData(false, true, true, false, false, LocalStatus.NO_ACCOUNT)]
        [InlineData(true, false, false, false, false, LocalStatus.NO_WIFI_BLE)]
        [InlineData(true, false, true, false, false, LocalStatus.NO_WIFI)]
        [InlineData(true, true, false, false, true, LocalStatus.NO_BLE)]
        [InlineData(true, true, true, true, true, LocalStatus.HAVE_DEVICE)]
        [InlineData(true, true, true, false, false, LocalStatus.FIRST_SEARCH_DEVICE)]
        [InlineData(true, true, true, false, true, LocalStatus.SEARCH_DEVICE)]
        public void StatusFollowsAccountRadiosDevicesAndDiscovery(bool account, bool wifi, bool ble, bool device, bool finding, LocalStatus status)
        {
            Assert.Equal(status, LocalStatusRule.Compute(account, wifi, ble, device, finding));
        }
    }

    public class CastClickTests
    {
        /// <summary>
        /// A stopped cast asks to start. Both ENABLED and the casting state ask to stop.
        /// </summary>
        [Theory]
        [InlineData(FeatureStateW.FEATURE_STATE_STOPPED, FeatureStateW.FEATURE_STATE_STARTED)]
        [InlineData(FeatureStateW.ENABLED, FeatureStateW.FEATURE_STATE_STOPPED)]
        [InlineData(FeatureStateW.HMW_FEATURE_STATE_CASTING, FeatureStateW.FEATURE_STATE_STOPPED)]
        public void CastClickTogglesTheDevicesCastState(FeatureStateW current, FeatureStateW requested)
        {
            var device = new MdcDeviceW();
            device.SetSupportFeatures(new List<DevFeatureW> { DevFeatureW.DEV_FEATURE_CAST });
            // The map is keyed by feature, and PhoneDevVM reads the cast state from the
            // DEV_FEATURE_CAST entry.
            device.SetFeatureInfoMap(new Dictionary<DevFeatureW, DevFeatureStateInfoW>
            {
                [DevFeatureW.DEV_FEATURE_CAST] = new DevFeatureStateInfoW(DevFeatureW.DEV_FEATURE_CAST, current, "")
            });
            var phone = new PhoneDevVM();
            phone.SetModel(device);

            // The view model's own CastState, read from the model set above, is fed back in, as a
            // click would do.
            DevFeatureStateInfoW request = phone.ComputeCastFeatureState(phone.CastState);

            Assert.Equal(DevFeatureW.DEV_FEATURE_CAST, request.GetDevFeature());
            Assert.Equal(requested, request.GetFeatureState());
        }
    }

    public class DataReporterTests
    {
        /// <summary>
        /// WriteLine records each line and Write ignores partial writes. The lock guards the list
        /// in case reports arrive on other threads.
        /// </summary>
        private class Lines : TraceListener
        {
            public readonly List<string> Written = new List<string>();
            public override void Write(string message) { }
            public override void WriteLine(string message) { lock (Written) Written.Add(message); }
        }

        [Fact]
        public void ReportsGoOutUnderTheirEventIdsAndKeys()
        {
            var lines = new Lines();
            // Trace.Listeners is process-wide, so the listener is removed in finally even if a
            // report call throws.
            Trace.Listeners.Add(lines);
            try
            {
                DataReporter.FirstPageOpen("FirstPageOpen");
                DataReporter.ConnectDevice("CAST", "ENABLED");
                DataReporter.ScanSuperDevice("PHONE", "TRUST", "MDC");
            }
            finally
            {
                Trace.Listeners.Remove(lines);
            }

            // Contains matches whole lines, so the event id, key names, spacing and the
            // "[MdcService] report" prefix must all be exact.
            Assert.Contains("[MdcService] report 648000007 page FirstPageOpen", lines.Written);
            Assert.Contains("[MdcService] report 648000008 DeFeatureType CAST DeFeatureState ENABLED", lines.Written);
            Assert.Contains("[MdcService] report 648000013 DeviceType PHONE DevTrustState TRUST IsSupport MDC", lines.Written);
        }
    }
}
