/*
 * Tests drive FeatureManager, UserDesign, WhitePointFineTue, the eye-protect colour code, the open
 * API and the assistant executable, then check the results in three places: the UserDesign
 * registry key under HKCU, the RGB factors read back from the native library, and trace files
 * whose path is passed in STANDIN_TRACE. The registry tests delete that key before and after they
 * run, so each one starts and ends with no user profiles. The restart test replays program start
 * in a second AppDomain, where static lists and singletons are built afresh and the registry is
 * left as the first domain wrote it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using LCDUtil;
using LCDUtil.CSharpAdapter;
using Microsoft.Win32;
using Xunit;

// FeatureManager and the native stand-ins hold process-wide state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LCDUtil.Tests
{
    public class LCDUtilTests
    {
        /// <summary>
        /// Reads back the RGB factors last stored by the eye-protect setter, so the tests can check
        /// what the managed code computed.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetEyeProtectRGB(out double r, out double g, out double b);

        /// <summary>
        /// Subclass that makes the inherited SetEyeProtectRGBImpl callable, so the table
        /// interpolation can be run without the rest of the eye-protect feature.
        /// </summary>
        private class EyeProtect : ColorTemperatureBase
        {
            public ResultT SetRGB(double protectValue) => SetEyeProtectRGBImpl(protectValue);
        }

        /// <summary>
        /// Checks what FeatureManager reports from its feature configuration: the framework type,
        /// which features are supported, the colour-field set type and modes, the eye-protect
        /// vendor table, and the golden white-point data.
        /// </summary>
        [Fact]
        public void DevicesXmlGivesTheDeviceFeatures()
        {
            Assert.Equal(FrameWorkType.FRAMEWORK_TYPE_NEW, FeatureManager.GetFrameWorkType());
            Assert.True(FeatureManager.IsSupportColorField());
            Assert.True(FeatureManager.IsSupportControlCenter(FeatureType.FEATURE_TYPE_EYE_PROTECT));
            Assert.False(FeatureManager.IsSupportDpInOut());
            Assert.False(FeatureManager.IsSupportNaturalColor());

            ColorFieldInfo colorField = new ColorFieldInfo();
            Assert.True(FeatureManager.GetColorFieldInfo(ref colorField));
            Assert.Equal(ColorFieldSetType.SET_TYPE_3DLUT, colorField.colorFieldSetType);
            Assert.Equal(ColorFieldMode.SRGB_MODE, colorField.colorFieldDefaultMode);
            Assert.Equal(new List<ColorFieldMode> { ColorFieldMode.SRGB_MODE, ColorFieldMode.P3_MODE }, colorField.colorFieldModeInfoList.Select(m => m.mode).ToList());

            // Starts as null, so a true result with a usable list shows that GetProtectInfo
            // allocated the list itself.
            List<EyeProtectInfo> eyeProtect = null;
            Assert.True(FeatureManager.GetProtectInfo(ref eyeProtect));
            Assert.Equal("DEF", eyeProtect[0].vendor);
            // The temperatures must come back in this order; the interpolation test relies on the
            // rows being ascending.
            Assert.Equal(new[] { 4000.0, 6000.0, 6500.0 }, eyeProtect[0].eyeProtectParamInfos.Select(p => p.temperatureValue));

            // Starts empty so that NotEmpty proves the call wrote into the ref string.
            string goldenData = "";
            Assert.True(FeatureManager.GetWhitePointGoldenData(ref goldenData));
            Assert.NotEmpty(goldenData);
        }

        /// <summary>
        /// The records are written straight into the registry, bypassing UserDesign. Low, high,
        /// blue and flat each break one range rule and are dropped. The rest sort by serial: c (1),
        /// a (5), then b (-1), which goes after the highest serial. They are then renumbered 1, 2,
        /// 3.
        /// </summary>
        [Fact]
        public void UserDesignModesAreValidatedAndRenumbered()
        {
            string root = @"SOFTWARE\Galvorio\LCDEnhancement\ColorField\UserDesign";
            // Passing false means no exception is thrown when the key does not exist yet.
            Registry.CurrentUser.DeleteSubKeyTree(root, false);
            // id, gamut, white point x, gamma, serial
            var entries = new[]
            {
                ("low", 1, "0.3127", "2.2", "1"),       // gamut below P3
                ("high", 8, "0.3127", "2.2", "2"),      // gamut above GAMUT_USER
                ("blue", 2, "0.2800", "2.2", "3"),      // white point out of range
                ("flat", 2, "0.3127", "2.7", "4"),      // gamma out of range
                ("a", 2, "0.3127", "2.2", "5"),
                ("b", 7, "0.3127", "1.8", "-1"),        // marked: goes after the highest serial
                ("c", 3, "0.3450", "2.6", "1"),
            };
            try
            {
                foreach (var (id, gamut, x, gamma, serial) in entries)
                {
                    using (RegistryKey key = Registry.CurrentUser.CreateSubKey(root + "\\" + id))
                    {
                        key.SetValue("Id", id);
                        // Only the gamut is written as a DWord; white point, gamma and serial are
                        // stored as strings and parsed on read. "Gammut" is the value name the
                        // reader expects.
                        key.SetValue("Gammut", gamut, RegistryValueKind.DWord);
                        key.SetValue("WhitePointX", x);
                        key.SetValue("WhitePointY", "0.3290");
                        key.SetValue("Gamma", gamma);
                        key.SetValue("SerialNum", serial);
                    }
                }
                // As in ReadTunesAtNextStart, support is queried before the list is read.
                Assert.True(FeatureManager.IsSupportColorField());

                List<UsrDesignInfoAll> modes = null;
                Assert.True(FeatureManager.GetUsrDesignModeList(ref modes));

                Assert.Equal(new[] { "c", "a", "b" }, modes.Select(m => m.id));
                Assert.Equal(new[] { 1.0, 2.0, 3.0 }, modes.Select(m => m.SerialNum));
            }
            finally
            {
                // Runs even when an assertion fails, so later tests do not read these records.
                Registry.CurrentUser.DeleteSubKeyTree(root, false);
            }
        }

        /// <summary>
        /// The expected values show linear interpolation between table rows, clamped at both ends.
        /// Below the first row gives that row's (1, 0.9, 0.7); above the last row gives (1, 1, 1).
        /// For 5330 the position is (5330−4000)/(6000−4000) = 0.665, so for example g = 0.9 + 0.665
        /// × (g at 6000 − 0.9).
        /// </summary>
        [Theory]
        [InlineData(0.82, 1.0, 0.93325, 0.79975)]   // 5330 between 4000 and 6000
        [InlineData(0.5, 1.0, 0.9, 0.7)]            // below the first entry
        [InlineData(1.1, 1.0, 1.0, 1.0)]            // above the last entry
        public void EyeProtectRGBIsInterpolatedFromTheVendorTable(double protectValue, double r, double g, double b)
        {
            Assert.Equal(ResultT.RET_SUCCESS, new EyeProtect().SetRGB(protectValue));

            // The factors are stored natively by the setter, so they are read back through the
            // import rather than returned.
            GetEyeProtectRGB(out double rOut, out double gOut, out double bOut);
            // Compared to five decimal places, because the interpolated values are not exact in
            // binary floating point.
            Assert.Equal(r, rOut, 5);
            Assert.Equal(g, gOut, 5);
            Assert.Equal(b, bOut, 5);
        }

        /// <summary>
        /// Checks the open API from outside: open then close must each apply the colour once, and
        /// the two colours must differ only by the eye-protect tint.
        /// </summary>
        [Fact]
        public void OpenApiSwitchesEyeProtectionByReflection()
        {
            // The way 008 reaches 012: load by path, find the type by name, invoke by method name.
            var assembly = System.Reflection.Assembly.LoadFrom(typeof(LCDOpenAPI.EyeProtection).Assembly.Location);
            // Found by type name and created through its parameterless constructor; each method is
            // later looked up by name and invoked with no arguments, and must return bool.
            object eyeProtection = Activator.CreateInstance(assembly.GetType("LCDOpenAPI.EyeProtection"));
            Func<string, bool> call = name => (bool)eyeProtection.GetType().GetMethod(name).Invoke(eyeProtection, null);
            // The trace lives beside the test assembly and is deleted first, so only this run's
            // calls are read.
            string trace = Path.Combine(Path.GetDirectoryName(typeof(LCDUtilTests).Assembly.Location), "eye-trace.txt");
            File.Delete(trace);
            // Set in this process's environment so that the library calls made in-process write
            // their trace to this file.
            Environment.SetEnvironmentVariable("STANDIN_TRACE", trace);
            try
            {
                Assert.True(call("IsSupportEyeProtection"));
                Assert.True(call("OpenEyeProtection"));
                Assert.True(call("IsEyeProtectionOpened"));
                Assert.True(call("CloseEyeProtection"));
                Assert.False(call("IsEyeProtectionOpened"));
            }
            finally
            {
                // Cleared in finally so that later tests in this process stop tracing here.
                Environment.SetEnvironmentVariable("STANDIN_TRACE", null);
            }

            // Open applies the requested colour with the eye-protect tint, close the same colour without it.
            double[][] applied = File.ReadAllLines(trace).Where(l => l.StartsWith("OneControlApi.Set3DColorTemperature("))
                .Select(l => l.Substring(l.IndexOf('(') + 1).Split(',').Take(3).Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray())
                .ToArray();
            GetEyeProtectRGB(out double r, out double g, out double b);
            // Exactly two applies are expected, the first from OpenEyeProtection and the second
            // from CloseEyeProtection.
            Assert.Equal(2, applied.Length);
            Assert.NotEqual(applied[0], applied[1]);
            // The open colour equals the close colour multiplied channel by channel by the stored
            // factors. For example, close (1, 0.95, 0.9) with factors (1, 0.9, 0.7) gives open (1,
            // 0.855, 0.63). Both sides are rounded to four places.
            Assert.Equal(new[] { applied[1][0] * r, applied[1][1] * g, applied[1][2] * b }.Select(v => Math.Round(v, 4)), applied[0].Select(v => Math.Round(v, 4)));
        }

        /// <summary>
        /// Saves Work, Print and Draft, renames Work to Photo through an edit, deletes Print, and
        /// then reads the registry the way a fresh start would.
        /// </summary>
        [Fact]
        public void UserProfilesSavedEditedAndDeletedAreKeptInTheRegistry()
        {
            string root = @"SOFTWARE\Galvorio\LCDEnhancement\ColorField\UserDesign";
            Registry.CurrentUser.DeleteSubKeyTree(root, false);
            try
            {
                Assert.True(FeatureManager.IsSupportColorField());
                foreach (string name in new[] { "Work", "Print", "Draft" })
                {
                    var profile = new UsrDesignInfoAll { modeName = name, gamut = GamutMode.GAMUT_P3, gamma = 2.2, whitePoint = new ColorPoint { x = 0.3127, y = 0.329 } };
                    Assert.Equal(ResultT.RET_SUCCESS, UserDesign.Instance().SaveUserColorField(profile));
                }
                var edited = new UsrDesignInfoAll { modeName = "Photo", description = "edited", gamut = GamutMode.GAMUT_ADOBE, gamma = 2.4, whitePoint = new ColorPoint { x = 0.3127, y = 0.329 } };
                // The second argument names the existing profile to replace; here the edit also
                // renames it from Work to Photo.
                Assert.Equal(ResultT.RET_SUCCESS, UserDesign.Instance().EditUserColorField(edited, "Work"));
                Assert.Equal(ResultT.RET_SUCCESS, UserDesign.Instance().DeleteUserDesignInfo("Print"));

                // What the next start reads back (FeatureManager.ParseUsrDesignModeByReg).
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(root))
                {
                    // Subkeys are indexed by their ModeName value, not by subkey name, so the test
                    // does not depend on how the subkeys are named.
                    var records = key.GetSubKeyNames().Select(n => key.OpenSubKey(n)).ToDictionary(k => (string)k.GetValue("ModeName"));
                    Assert.Equal(new[] { "Draft", "Photo" }, records.Keys.OrderBy(n => n));
                    // The stored Id must match the id UserDesign hands out for the new name.
                    Assert.Equal(UserDesign.Instance().GetIdByModeName("Photo"), records["Photo"].GetValue("Id"));
                    Assert.Equal("edited", records["Photo"].GetValue("Description"));
                    Assert.Equal((int)GamutMode.GAMUT_ADOBE, records["Photo"].GetValue("Gammut"));
                    // Gamma is kept as a string, so 2.4 is compared as the text "2.4".
                    Assert.Equal("2.4", records["Photo"].GetValue("Gamma"));
                    // Work kept its place; Draft moved up into Print's.
                    Assert.Equal(double.Parse((string)records["Photo"].GetValue("SerialNum")) + 1, double.Parse((string)records["Draft"].GetValue("SerialNum")));
                }
            }
            finally
            {
                // Leaves FeatureManager's process-wide list as it was.
                foreach (string name in new[] { "Work", "Print", "Draft", "Photo" })
                    if (UserDesign.Instance().GetIdByModeName(name) != "") UserDesign.Instance().DeleteUserDesignInfo(name);
                Registry.CurrentUser.DeleteSubKeyTree(root, false);
            }
        }

        /// <summary>
        /// Each profile's fine-tune must be stored per profile, follow the profile through a
        /// rename, and be found again after a restart. Editing or deleting an unknown profile must
        /// fail with distinct codes.
        /// </summary>
        [Fact]
        public void UserProfilesKeepTheirOwnWhitePointTuneAcrossARestart()
        {
            string root = @"SOFTWARE\Galvorio\LCDEnhancement\ColorField\UserDesign";
            Registry.CurrentUser.DeleteSubKeyTree(root, false);
            try
            {
                Assert.True(FeatureManager.IsSupportColorField());
                // Paired with Fini in finally, so the library is shut down even when an assertion
                // fails.
                Assert.Equal(ResultT.RET_SUCCESS, FunctionApi.Init());
                // Print is switched to before its tune, Office is tuned straight after its save, then
                // Office, still current, is renamed Noon and tuned straight after the edit.
                foreach (var (name, r, b, edited) in new[] { ("Print", 0.9, 0.8, ""), ("Office", 1.0, 0.95, ""), ("Noon", 0.7, 0.6, "Office") })
                {
                    var profile = new UsrDesignInfoAll { modeName = name, gamut = GamutMode.GAMUT_P3, gamma = 2.2, whitePoint = new ColorPoint { x = 0.3127, y = 0.329 } };
                    // An empty edited string selects a plain save; otherwise the named profile is
                    // edited, here renaming Office to Noon.
                    Assert.Equal(ResultT.RET_SUCCESS, edited != "" ? UserDesign.Instance().EditUserColorField(profile, edited) : UserDesign.Instance().SaveUserColorField(profile));
                    if (name == "Print") Assert.Equal(ResultT.RET_SUCCESS, UserDesign.Instance().ColorFieldSwitch(name));
                    // The tune is saved for whichever profile is current at this point; g is held
                    // at 1 so that only r and b identify the profile.
                    var tune = new WhitePointFineTueValue { r = r, g = 1, b = b };
                    Assert.Equal(ResultT.RET_SUCCESS, WhitePointFineTue.Instance().SaveWhitePointFineTueValue(ref tune));
                }
                var unknown = new UsrDesignInfoAll { modeName = "Nothing", gamut = GamutMode.GAMUT_P3, gamma = 2.0, whitePoint = new ColorPoint { x = 0.3127, y = 0.329 } };
                // An edit of a missing profile reports that its registry key is missing, while a
                // delete of a missing profile reports plain false.
                Assert.Equal(ResultT.RET_REG_KEY_NOT_EXISTS, UserDesign.Instance().EditUserColorField(unknown, "Nothing"));
                Assert.Equal(ResultT.RET_FALSE, UserDesign.Instance().DeleteUserDesignInfo("Nothing"));

                // The new domain gets the same setup, so it loads the same assemblies but with
                // fresh static state.
                AppDomain restart = AppDomain.CreateDomain("restart", null, AppDomain.CurrentDomain.SetupInformation);
                // The callback is static, so it can run in the other domain. The result comes back
                // through SetData and GetData as a string array, which can cross the domain
                // boundary.
                restart.DoCallBack(ReadTunesAtNextStart);
                string[] seen = (string[])restart.GetData("tunes");
                AppDomain.Unload(restart);

                // Profiles with their serial numbers, then the current profile's tune as found, then each profile's after switching to it.
                Assert.Equal(new[] { "Print 1,Noon 2", "Noon 0 0.7 1 0.6", "Print 0 0.9 1 0.8", "Noon 0 0.7 1 0.6" }, seen);
            }
            finally
            {
                // Deletes whatever the test left behind, whether it passed or failed.
                foreach (string name in new[] { "Print", "Office", "Noon" })
                    if (UserDesign.Instance().GetIdByModeName(name) != "") UserDesign.Instance().DeleteUserDesignInfo(name);
                FunctionApi.Fini();
                Registry.CurrentUser.DeleteSubKeyTree(root, false);
            }
        }

        // A new start of the program: 009's lists and singletons and Mono's registry read afresh, the display as it was left.
        private static void ReadTunesAtNextStart()
        {
            // Rebuilds feature support in this domain before asking for the list, mirroring the
            // order the other tests use.
            FeatureManager.IsSupportColorField();
            List<UsrDesignInfoAll> modes = null;
            FeatureManager.GetUsrDesignModeList(ref modes);
            // Invariant formatting keeps '.' in numbers such as 0.7, so the expected strings hold
            // under any culture.
            var seen = new List<string> { string.Join(",", modes.Select(m => FormattableString.Invariant($"{m.modeName} {m.SerialNum}"))) };
            // Null performs no switch, so the first entry is the tune of the profile that is
            // current at start.
            foreach (string name in new[] { null, "Print", "Noon" })
            {
                if (name != null) UserDesign.Instance().ColorFieldSwitch(name);
                var tune = new WhitePointFineTueValue();
                // The return code is recorded as an integer beside the current mode and the r, g,
                // b values read.
                int ret = (int)WhitePointFineTue.Instance().GetWhitePointFineTueValue(ref tune);
                seen.Add(FormattableString.Invariant($"{UserDesign.Instance().GetCurrentUsrMode()} {ret} {tune.r} {tune.g} {tune.b}"));
            }
            AppDomain.CurrentDomain.SetData("tunes", seen.ToArray());
        }

        /// <summary>
        /// Runs the assistant under mono with each argument form and checks whether the expected
        /// call reached the trace. A comma decimal or a negative fourth number must stop it before
        /// Init is ever traced. The lowercase monitor-mode form, tried with one monitor, must make
        /// no SetMonitorExtendMode call.
        /// </summary>
        [Theory]
        [InlineData("1.0 0.95 0.9 100 0.82", "1", "OneControlApi.Set3DColorTemperature(1, 0.95, 0.9, 100, 0.82)", true)]
        [InlineData("1.0 0,95 0.9 100 0.82", "1", "OneControlApi.Init()", false)]
        [InlineData("1.0 0.95 0.9 -100 0.82", "1", "OneControlApi.Init()", false)]
        [InlineData("syncColorField", "1", "OneControlApi.SyncSysColorField()", true)]
        [InlineData("LCD_MONITOR_MODE#0", "2", "OneControlApi.SetMonitorExtendMode()", true)]
        [InlineData("lcd_monitor_mode#0", "1", "OneControlApi.SetMonitorExtendMode()", false)]
        public void AssistantArgumentFormsReachTheDisplay(string args, string monitors, string call, bool made)
        {
            string dir = Path.GetDirectoryName(typeof(LCDUtilTests).Assembly.Location);
            string trace = Path.Combine(dir, "assistant-trace.txt");
            File.Delete(trace);
            // The executable path is quoted and the arguments are appended unchanged, so each
            // InlineData string splits into arguments exactly as written.
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "LCDAssistant.exe") + "\" " + args)
            {
                UseShellExecute = false,
                RedirectStandardError = true,
            };
            start.EnvironmentVariables["STANDIN_TRACE"] = trace;
            // The monitor count is passed as text through the environment; the uppercase
            // monitor-mode case runs with two monitors.
            start.EnvironmentVariables["STANDIN_MONITOR_COUNT"] = monitors;
            // Removed so that the child does not inherit a STANDIN_STATE value from this process's
            // environment.
            start.EnvironmentVariables.Remove("STANDIN_STATE");
            using (Process process = Process.Start(start))
            {
                // Standard error is drained before waiting, so a full pipe cannot block the child
                // while it exits.
                process.StandardError.ReadToEnd();
                // Fails rather than hangs if the child has not exited within 30 seconds.
                Assert.True(process.WaitForExit(30000));
            }

            // A run that traced nothing may leave no file at all, which counts as no lines.
            string[] lines = File.Exists(trace) ? File.ReadAllLines(trace) : new string[0];
            Assert.Equal(made, lines.Any(l => l.StartsWith(call)));
        }
    }
}
