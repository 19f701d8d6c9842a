/*
 * Checks how Regist derives the camera mode from several inputs: the driver support switch, the
 * device type, five DWORD settings under the current user, and the webcam consent store. It also
 * covers the in-use check, the all-zero helper, algorithm readiness and the beauty report line.
 * xUnit builds a fresh instance for each test and disposes it afterwards, so every test starts and
 * ends with both keys deleted and both variables cleared.
 */
using System;
using System.IO;
using Microsoft.Win32;
using SmartCamera.Common;
using Xunit;

namespace FeatureModules.Tests
{
    public class SmartCameraTests : IDisposable
    {
        private const string Webcam = @"SOFTWARE\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\webcam";
        private const string Settings = @"Software\Galvorio\PCManager\SmartCamera";

        /// <summary>
        /// Clearing in the constructor as well removes anything left by an earlier run that stopped
        /// before Dispose.
        /// </summary>
        public SmartCameraTests()
        {
            Dispose();
        }

        public void Dispose()
        {
            // Passing false means a key that was never created doesn't stop the cleanup.
            Registry.CurrentUser.DeleteSubKeyTree(Settings, false);
            Registry.CurrentUser.DeleteSubKeyTree(Webcam, false);
            Environment.SetEnvironmentVariable("STANDIN_SMART_CAMERA", null);
            Environment.SetEnvironmentVariable("STANDIN_DEVICE_TYPE", null);
        }

        private static void SetSetting(string name, int value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Settings))
            {
                key.SetValue(name, value, RegistryValueKind.DWord);
            }
        }

        private static void SetLastUsedStop(string app, long value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Webcam + @"\" + app))
            {
                key.SetValue("LastUsedTimeStop", value, RegistryValueKind.QWord);
            }
        }

        /// <summary>
        /// Support "0" gives FILTER_DRIVER_ERROR even with features on. With the switch off,
        /// Generic gives CAMERA_CLOSE, while VanGoghH gives OFF when idle and CAMERA_CLOSE when
        /// another app holds the camera. With the switch on, a single enabled feature picks its own
        /// mode, background counts for any nonzero value such as 5, and two features at once give
        /// MORE_THAN_ONE.
        /// </summary>
        [Theory]
        [InlineData("0", "Generic", 1, 1, 0, 0, 0, false, CameraMode.FILTER_DRIVER_ERROR)]
        [InlineData("1", "Generic", 0, 1, 0, 0, 0, false, CameraMode.CAMERA_CLOSE)]
        [InlineData("1", "VanGoghH", 0, 0, 0, 0, 0, true, CameraMode.CAMERA_CLOSE)]
        [InlineData("1", "VanGoghH", 0, 0, 0, 0, 0, false, CameraMode.OFF)]
        [InlineData("1", "Generic", 1, 1, 0, 0, 0, false, CameraMode.CORRECT_SIGHT)]
        [InlineData("1", "Generic", 1, 0, 1, 0, 0, false, CameraMode.FOCUS_PERSON)]
        [InlineData("1", "Generic", 1, 0, 0, 5, 0, false, CameraMode.CUSTOM_BACKGROUND)]
        [InlineData("1", "Generic", 1, 0, 0, 0, 1, false, CameraMode.BEAUTY_PERSON)]
        [InlineData("1", "Generic", 1, 1, 0, 0, 1, false, CameraMode.MORE_THAN_ONE)]
        public void CameraStatusFollowsDriverSwitchAndToggles(string support, string product, int cameraSwitch,
            int correctSight, int focusPerson, int background, int beauty, bool cameraInUse, CameraMode expected)
        {
            Environment.SetEnvironmentVariable("STANDIN_SMART_CAMERA", support);
            Environment.SetEnvironmentVariable("STANDIN_DEVICE_TYPE", product);
            SetSetting("smart_camera_switch", cameraSwitch);
            SetSetting("smart_camera_eye_correction", correctSight);
            SetSetting("smart_camera_person_track", focusPerson);
            SetSetting("smart_camera_background_replacement", background);
            SetSetting("smart_camera_beauty_person", beauty);
            if (cameraInUse)
            {
                // A zero LastUsedTimeStop under an app's key marks the camera as in use by that
                // app now.
                SetLastUsedStop("Microsoft.WindowsCamera", 0);
            }

            Assert.Equal(expected, Regist.GetCurrentCameraStatus());
        }

        /// <summary>
        /// An empty array counts as all zero, and one nonzero element is enough to fail.
        /// </summary>
        [Theory]
        [InlineData(new int[0], true)]
        [InlineData(new[] { 0, 0, 0 }, true)]
        [InlineData(new[] { 0, -1 }, false)]
        public void IsAllZero(int[] nums, bool expected)
        {
            Assert.Equal(expected, Regist.IsAllZero(nums));
        }

        /// <summary>
        /// Any nonzero stop time means the app has finished with the camera; entries for both
        /// packaged and NonPackaged apps are read.
        /// </summary>
        [Theory]
        [InlineData(@"Microsoft.WindowsCamera", 0L, true)]
        [InlineData(@"Microsoft.WindowsCamera", 133000000000000000L, false)]
        [InlineData(@"NonPackaged\C:#Program Files#App#app.exe", 0L, true)]
        public void LocalCameraInUseWhenLastUsedStopIsZero(string app, long lastUsedStop, bool expected)
        {
            SetLastUsedStop(app, lastUsedStop);

            Assert.Equal(expected, Regist.IsLocalCameraUsed());
        }

        // The popup's toggles (CheckAlgoValid) wait for the camera service, which says it is up once the card has asked the driver.
        [Fact]
        public void AlgorithmIsValidOnceTheDriverAnswered()
        {
            Assert.False(Regist.IsAlgoValid());

            Regist.GetCurrentCameraStatus();

            Assert.True(Regist.IsAlgoValid());
        }

        [Fact]
        public void BeautyPersonReportsStatusThroughHiEvent()
        {
            string trace = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("STANDIN_TRACE", trace);
            try
            {
                DataReporter.BeautyPerson(true);

                // The line carries the event id followed by STATUS=1 for an enabled beauty
                // setting.
                Assert.Contains("hievent 992612800 STATUS=1", File.ReadAllText(trace));
            }
            finally
            {
                Environment.SetEnvironmentVariable("STANDIN_TRACE", null);
                File.Delete(trace);
            }
        }
    }
}
