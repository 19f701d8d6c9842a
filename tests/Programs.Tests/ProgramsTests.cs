/*
 * Runs several small programs the way their hosts would and checks what they produce. Most cases
 * load a program's assembly by name and invoke its Main or a helper through reflection, with
 * inputs in scratch folders and environment variables. Two cases start a separate process: the
 * version worker reads requests from standard input, and the colour starter reads its own config
 * file. The colour programs write their native calls, one per line, to the file named by
 * STANDIN_TRACE, and the tests compare that file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;

// The programs read process-wide state (environment, working files), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DriverVersionQuery
{
    /// <summary>The query assembly 038 loads by path: answers the driver name with this assembly's version.</summary>
    public class GeneralVersionQuery
    {
        /// <summary>
        /// Fills the out parameter with the driver name, a space and this assembly's version, which
        /// is exactly the reply line the worker test expects.
        /// </summary>
        public void GetDriverVersion(string driverName, out string version)
        {
            version = driverName + " " + typeof(GeneralVersionQuery).Assembly.GetName().Version;
        }
    }
}

namespace Programs.Tests
{
    public class ProgramsTests
    {
        private const BindingFlags AnyStatic = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// GetType with true throws when the type is missing. A missing method returns null, and
        /// the later Invoke call on it throws.
        /// </summary>
        private static MethodInfo Method(string assembly, string type, string name) =>
            Assembly.Load(assembly).GetType(type, true).GetMethod(name, AnyStatic);

        /// <summary>
        /// A fresh folder per call keeps cases from seeing each other's files.
        /// </summary>
        private static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "programs-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// The rows give the exit codes. It is -1 with no switch or a blank -cpv value, 1 when -ipk
        /// or -its finds the device in the machine list, and 0 for an unlisted device or an unknown
        /// switch. The list holds " PenBook-X1 " and penbook-x1 still matches, so the lookup trims
        /// and ignores case.
        /// </summary>
        [Theory]
        [InlineData(new string[0], "", -1)]
        [InlineData(new[] { "-ipk" }, "penbook-x1", 1)]
        [InlineData(new[] { "-ipk" }, "Other", 0)]
        [InlineData(new[] { "-its" }, "dirac", 1)]
        [InlineData(new[] { "-cpv", " " }, "", -1)]
        [InlineData(new[] { "-unknown" }, "", 0)]
        public void InstallPreExitCodeFollowsItsSwitch(string[] args, string deviceType, int exitCode)
        {
            MethodInfo main = Method("InstallPre", "InstallPre.Program", "Main");
            // The machine list is written beside the InstallPre assembly.
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(main.DeclaringType.Assembly.Location), "PenKitSetupConfig.xml"),
                "<MachineList><Machine> PenBook-X1 </Machine><Machine>Dirac</Machine></MachineList>");
            Environment.SetEnvironmentVariable("STANDIN_DEVICE_TYPE", deviceType);

            Assert.Equal(exitCode, (int)main.Invoke(null, new object[] { args }));
        }

        [Fact]
        public void ExportAppReportReadsTheReportItemsFromItsXml()
        {
            string xml = Path.Combine(TempDir(), "report.xml");
            // The third Item has no Title and only two items come back, so an untitled item is
            // dropped. A missing Subtitle reads as empty, and IsHMH '1' reads as true.
            File.WriteAllText(xml,
                "<Items><Item Title='Office apps' ImageDirName='Office' IsHMH='1'><Images>" +
                "<Image AppName='Docs' ImageName='docs.png'/><Image AppName='Mail' ImageName='mail.png'/></Images></Item>" +
                "<Item Title='Ecology' Subtitle='Office' ImageDirName='Office' IsHMH='0'><Images/></Item>" +
                "<Item Subtitle='no title'/></Items>");

            var items = (List<ExportAppReport.Item>)Method("ExportAppReport", "ExportAppReport.Program", "GetItems").Invoke(null, new object[] { xml });

            Assert.Equal(new[] { "Office apps", "Ecology" }, items.Select(i => i.Title));
            Assert.Equal(new[] { "", "Office" }, items.Select(i => i.Subtitle));
            Assert.Equal(new[] { true, false }, items.Select(i => i.IsHMH));
            Assert.Equal(new[] { "Docs", "Mail" }, items[0].ItemImages.Select(i => i.AppName));
            Assert.Equal(new[] { "docs.png", "mail.png" }, items[0].ItemImages.Select(i => i.ImageName));
            Assert.Empty(items[1].ItemImages);
        }

        [Fact]
        public void ExportAppReportKeepsAnItemWithoutImages()
        {
            string xml = Path.Combine(TempDir(), "report.xml");
            File.WriteAllText(xml, "<Items><Item Title='Tools' ImageDirName='Tools' IsHMH='0'/><Item Title='Games' ImageDirName='Games' IsHMH='1'/></Items>");

            var items = (List<ExportAppReport.Item>)Method("ExportAppReport", "ExportAppReport.Program", "GetItems").Invoke(null, new object[] { xml });

            Assert.Equal(new[] { "Tools", "Games" }, items.Select(i => i.Title));
        }

        [Fact]
        public void PersonalCenterUpdateLogsBeforeItStartsTheSetupProgram()
        {
            string appData = TempDir();
            string updateDir = Path.Combine(appData, "PersonalCenter", "PersonalCenterUpdate");
            string log = Path.Combine(appData, "PersonalCenter", "log", "usr", "UpdateLog1.log");
            string ran = Path.Combine(appData, "ran.txt");
            Directory.CreateDirectory(updateDir);
            string setup = Path.Combine(updateDir, "setup.sh");
            // The script writes its arguments and the log as it stood when setup started into a
            // temporary file, then renames it, so the polling below never reads half a file. The
            // doubled braces are literal braces in the interpolated string.
            File.WriteAllText(setup, $"#!/bin/sh\n{{ echo \"$*\"; cat '{log}'; }} > '{ran}.tmp' && mv '{ran}.tmp' '{ran}'\n");
            Process.Start("chmod", "+x " + setup).WaitForExit();
            string saved = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // Under Mono the application-data folder follows XDG_CONFIG_HOME, which moves the
            // program's update and log folders into the scratch folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            try
            {
                // The first argument names the setup file in the update folder; the rest are
                // passed on to it.
                PersonalCenterUpdate.Install.Main(new[] { "setup.sh", "/S", "--lang=en" });
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", saved);
            }

            // Polls for up to ten seconds in 100 ms steps, because setup runs in a process of its
            // own.
            for (int i = 0; i < 100 && !File.Exists(ran); i++) Thread.Sleep(100);
            string[] seenBySetup = File.ReadAllLines(ran);
            Assert.Equal("/S --lang=en", seenBySetup[0]);
            // The log already held the start line when setup read it, so logging comes before the
            // launch.
            Assert.EndsWith("Start install.", seenBySetup[1]);
            Assert.Contains(File.ReadAllLines(log), line => line.EndsWith("Install success."));
        }

        [Fact]
        public void HwDriverVersionQueryRepliesWithTheQueriedAssemblysVersion()
        {
            string exe = Assembly.Load("HwDriverVersionQueryCSharp").Location;
            string queryDll = typeof(DriverVersionQuery.GeneralVersionQuery).Assembly.Location;
            // The executable hosting these tests is started with the worker's path, so the worker
            // runs under the same runtime.
            var host = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName, "\"" + exe + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process worker = Process.Start(host))
            {
                // Without the ".dll" suffix the worker adds it; a missing assembly gets an empty reply.
                worker.StandardInput.WriteLine(queryDll.Substring(0, queryDll.Length - 4) + "\tnvlddmkm");
                // An assembly without the query type gets an empty reply too, and the worker goes on.
                worker.StandardInput.WriteLine(typeof(Assert).Assembly.Location + "\tx");
                worker.StandardInput.WriteLine(Path.Combine(Path.GetDirectoryName(queryDll), "missing") + "\tx");
                // Closing input ends the request stream, so the worker can exit and ReadToEnd
                // below returns.
                worker.StandardInput.Close();
                // Standard error is drained in the background, so a full error pipe cannot stall
                // the worker while standard output is read.
                worker.StandardError.ReadToEndAsync();
                string replies = worker.StandardOutput.ReadToEnd();
                Assert.True(worker.WaitForExit(30000));

                string version = typeof(DriverVersionQuery.GeneralVersionQuery).Assembly.GetName().Version.ToString();
                // Take(3) ignores anything after the third reply, such as the empty piece a final
                // newline leaves.
                Assert.Equal(new[] { "nvlddmkm " + version, "", "" }, replies.Split('\n').Take(3));
            }
        }

        [Fact]
        public void MonitorManageUnstallResetsTheColourInsideOneColourObject()
        {
            string trace = Path.Combine(TempDir(), "trace.txt");
            Environment.SetEnvironmentVariable("STANDIN_TRACE", trace);
            try
            {
                Method("MonitorManageUnstall", "MonitorManageUnstall.Program", "Main").Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Environment.SetEnvironmentVariable("STANDIN_TRACE", null);
            }

            // The colour calls must sit between entering and exiting one colour object, after the
            // crash handler and logger calls.
            Assert.Equal(new[]
            {
                "DorviTec.RegisterCrashHandler(0, 0, 1)",
                "SetColorDll.StopLogger()",
                "SetColorDll.EnterColorObject()",
                "SetColorDll.SetColorEnhance(1) = 1",
                "SetColorDll.SetColorAdjust(127, 0) = 1",
                "SetColorDll.SetTemperatureForNvidia(1, 1, 1, 0, 0) = 1",
                "SetColorDll.ExitColorObject()",
            }, File.ReadAllLines(trace));
        }

        [Theory]
        [InlineData("4", "SetColorDll.SetTemperatureForNvidia(1, 0.9, 0.8, 1, 0.5) = 1")]
        [InlineData("0", "SetColorDll.SetColorAdjust(185, 255) = 1")]
        [InlineData("1", "SetColorDll.SetTemperatureForAMD(1, 0.9, 0.8, 255, 0.5) = 0")]
        public void MonitorManageStartRestoresALegacyDevicesColourFromSetColorIni(string displayType, string applied)
        {
            // The program's own folder, with StartCommUri (where SetColor.ini is) pointed at a scratch folder.
            string dir = TempDir(), bin = Path.GetDirectoryName(typeof(ProgramsTests).Assembly.Location);
            // Gathers the native libraries, LCDUtil and the program with its config into one
            // folder, so it runs from a copy whose config the test can edit.
            foreach (string file in Directory.GetFiles(bin, "*.so").Concat(Directory.GetFiles(bin, "LCDUtil.dll*")).Concat(Directory.GetFiles(bin, "MonitorManageStart.exe*")))
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            string config = Path.Combine(dir, "MonitorManageStart.exe.config");
            // This only takes effect in a process whose entry program is MonitorManageStart, which
            // is why it is started separately below.
            File.WriteAllText(config, File.ReadAllText(config).Replace(@"C:\ProgramData\Comms\RenveDex", dir));
            // The R, G and B values from [CIRCLE] reappear as the first three arguments of the
            // temperature calls in the rows.
            File.WriteAllText(Path.Combine(dir, "SetColor.ini"), "[EYEPROTECT]\nEyeProtectValue=1\nIsEnableEyeProtect=1\n[BLUEPROTECT]\nCurrentBlueProtect=500\n" +
                "[CIRCLE]\nR=1\nG=0.9\nB=0.8\n[TEMPERATURE]\nCurrentTemperatureSlider=100\n");
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "MonitorManageStart.exe") + "\"") { UseShellExecute = false, RedirectStandardError = true };
            start.EnvironmentVariables["STANDIN_DEVICE_TYPE"] = "Other";
            start.EnvironmentVariables["STANDIN_DISPLAY_TYPE"] = displayType;
            start.EnvironmentVariables["STANDIN_TRACE"] = Path.Combine(dir, "trace.txt");
            using (Process process = Process.Start(start))
            {
                // Standard error is read to the end before waiting, so a full pipe cannot block
                // the child.
                process.StandardError.ReadToEnd();
                Assert.True(process.WaitForExit(30000));
            }

            Assert.Contains(applied, File.ReadAllLines(Path.Combine(dir, "trace.txt")));
        }

        /// <summary>
        /// Hyphens become underscores and the later parts are upper-cased. ar-EG maps to ar_SA and
        /// ru-KZ to ru_RU, and an unlisted tag or null falls back to en_US.
        /// </summary>
        [Theory]
        [InlineData("zh-cn", "zh_CN")]
        [InlineData("zh-Hans-CN", "zh_HANS_CN")]
        [InlineData("ar-EG", "ar_SA")]
        [InlineData("ru-KZ", "ru_RU")]
        [InlineData("fr", "en_US")]
        [InlineData(null, "en_US")]
        public void UIControlFormatsLanguageTags(string language, string expected)
        {
            Assert.Equal(expected, UIControl.Common.CommonTools.FormatLanguage(language));
        }
    }
}
