/*
 * Command-line helper whose first argument picks one action and whose result becomes the process
 * exit code. The actions are: install and service eligibility checks, testing whether the
 * registered process runs, stopping it, comparing a candidate version with the installed one, and
 * asking it to connect. The installed version and executable path are read from a key in the
 * 64-bit view of HKLM. Versions that IsVersionNamedPipeSupported accepts are driven by text
 * commands sent over a per-session named pipe; older ones are launched directly. Errors are logged
 * and turned into fixed return codes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace InstallPre
{
    internal class Program
    {
        private const string ProcessName = "PenKit";
       
        /// <summary>
        /// This is the base name of the pipe. The session id is appended after a dot, so each logon
        /// session uses its own pipe.
        /// </summary>
        private const string PipeName = @"2F4B70D9618044F1B64B3D25E5FD3AF1";

        private const string PenKitRegistryPath = @"SOFTWARE\GALVORIO\PenKit";

        private const int ReleaseBetaMapping = 1000;

        /// <summary>
        /// Returns -1 when there are no arguments. Unknown switches, and -cpv without exactly one
        /// version argument, are logged and return 0. The switch is trimmed and lowercased first,
        /// so "-IPK" behaves like "-ipk".
        /// </summary>
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Logger.Log("Invalid args");
                return -1;
            }

            switch (args[0].Trim().ToLowerInvariant())
            {
                case @"-ipk":
                    return ProductSupportCheck.ShouldInstallPenKit();
                case @"-cpr":
                    return IsPenKitRunning();
                case @"-kpp":
                    // -kpp takes an optional wait in seconds. A missing, non-numeric or negative
                    // value falls back to 60, and 0 skips waiting for the process to exit.
                    int timeout = 60;
                    if (args.Length <= 1 || !int.TryParse(args[1], out timeout) || timeout < 0)
                    {
                        timeout = 60;
                    }

                    return KillPenKitProcess(false, timeout);
                case @"-cpv":
                    if (args.Length == 2)
                    {
                        return CompareVersion(args[1].ToLowerInvariant().Trim());
                    }
                    // Leaves the switch so the invalid-arguments log and the 0 below apply.
                    break;
                case @"-spp":
                    StartPenKitProcess();
                    // -spp reports 0 whether or not the connect request actually reached the
                    // process.
                    return 0;
                case @"-its":
                    return ProductSupportCheck.NeedsInstallThpService();
                default:
                    Logger.Log("Invalid arguments " + string.Join(" ", args));
                    return 0;

            }
            Logger.Log("Invalid arguments " + string.Join(" ", args));
            return 0;
        }

        /// <summary>
        /// This is a presence check only: it is true if the executable file exists under the
        /// Program Files folder. CompareVersion and StartPenKitProcess use it as a fallback signal.
        /// </summary>
        private static bool IsPCManagerInstalled()
        {
            try
            {
                string file = Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Galvorio"), "PCManager"), "PCManager.exe");
                return File.Exists(file);
            }
            catch (Exception e)
            {
                Logger.Log(e.GetType().Name + " thrown while checking if PCManager isntalled, exception message: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads the Version value through the 64-bit registry view, so the same key is found
        /// whether this process runs as 32-bit or 64-bit. Returns empty when the key is missing or
        /// the read throws.
        /// </summary>
        private static string GetInstalledPenKitVersion()
        {
            try
            {
                using (RegistryKey localMachineHive = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (RegistryKey penKitKey = localMachineHive.OpenSubKey(PenKitRegistryPath))
                {
                    if (penKitKey == null)
                    {
                        return string.Empty;
                    }

                    return penKitKey.GetValue("Version", string.Empty)?.ToString();
                }
            }
            catch (Exception e)
            {
                Logger.Log(e.GetType().Name + " thrown while getting installed PenKit version, exception message: " + e.Message);
                return string.Empty;
            }
        }

        private static int CompareVersion(Version v1, Version v2)
        {
            if (IsReleaseVersion(v1) != IsReleaseVersion(v2))
            {
                return 1;
            }

            if (v1.Major != v2.Major)
            {
                return v1.Major - v2.Major;
            }

            if (v1.Minor != v2.Minor)
            {
                return v1.Minor - v2.Minor;
            }

            // Version.TryParse leaves Build and Revision at -1 for short strings such as "13.0".
            // When Major and Minor are equal, such a version yields 1.
            if (v1.Build < 0 || v1.Revision < 0 || v2.Build < 0 || v2.Revision < 0)
            {
                return 1;
            }

            return v1.Build * ReleaseBetaMapping + v1.Revision - (v2.Build * ReleaseBetaMapping + v2.Revision);
        }

        private static bool IsReleaseVersion(Version version)
        {
            // A Build of 0, or an unset Build of -1, counts as non-release.
            return version.Build > 0;
        }

        /// <summary>
        /// Maps the comparison to -1, 0 or 1 for the exit code. Blank input gives -1. With no
        /// installed version recorded, the answer is 1 only if the PCManager executable exists, and
        /// -1 otherwise. Unparseable versions or an exception give 1.
        /// </summary>
        private static int CompareVersion(string nextVersion)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(nextVersion))
                {
                    return -1;    // Do not support zero version
                }
                string installVersion = GetInstalledPenKitVersion();
                Logger.Log("Installed version: " + installVersion + ", next version: " + nextVersion);
                if (string.IsNullOrWhiteSpace(installVersion))
                {
                    return IsPCManagerInstalled() ? 1 : -1;
                }
                if (Version.TryParse(nextVersion, out var nv) && Version.TryParse(installVersion, out var iv))
                {
                    int ret = CompareVersion(nv, iv);
                    // Clamps the raw difference to a sign; for example, 3 becomes 1 and -2 becomes
                    // -1.
                    return ret > 0 ? 1 : (ret == 0 ? 0 : -1);
                }
                return 1;
            }
            catch (Exception e)
            {
                Logger.Log(e.GetType().Name + " thrown while comparing versions, exception message: " + e.Message);
                return 1;
            }
        }

        private static bool IsVersionNamedPipeSupported(string version = "")
        {
            try
            {
                if (string.IsNullOrWhiteSpace(version))
                {
                    version = GetInstalledPenKitVersion();
                }
                if (string.IsNullOrWhiteSpace(version))
                {
                    return false;
                }
                if (!Version.TryParse(version, out var versionValue))
                {
                    return false;
                }
                var versionCheck = new Version(13, 0, 1, 1);
                return versionValue.Major != versionCheck.Major ? versionValue.Major > versionCheck.Major :
                    versionValue.Minor != versionCheck.Minor ? versionValue.Minor > versionCheck.Minor :
                    versionValue.Build * ReleaseBetaMapping + versionValue.Revision > versionCheck.Build * ReleaseBetaMapping + versionCheck.Revision;
            }
            catch (Exception e)
            {
                Logger.Log(e.GetType().Name + " thrown while checking installed version supports pipe or not, exception message: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns 1 when a process named ProcessName exists whose start file name either equals
        /// the registered path (ignoring case) or is blank. Returns 0 when no path is registered.
        /// On an exception it reports 1, meaning it is treated as running.
        /// </summary>
        private static int IsPenKitRunning()
        {
            try
            {
                string penKitPath = GetPenKitPath();
                if (string.IsNullOrWhiteSpace(penKitPath))
                {
                    return (int)ProductSupportCheck.ProductSupportResults.Unsupported;
                }
                return Process.GetProcessesByName(ProcessName).Any(w => w.StartInfo?.FileName?.Equals(penKitPath, StringComparison.InvariantCultureIgnoreCase) == true || string.IsNullOrWhiteSpace(w.StartInfo?.FileName))
                    ? (int)ProductSupportCheck.ProductSupportResults.Supported
                    : (int)ProductSupportCheck.ProductSupportResults.Unsupported;
            }
            catch (Exception e)
            {
                Logger.Log(e.GetType().Name + " thrown while checking whether PenKit is running, exception message: " + e.Message);
                return (int)ProductSupportCheck.ProductSupportResults.Supported;
            }
        }

        /// <summary>
        /// Writes the value only if the string parses as a Version, opening the key for writing. It
        /// returns true whenever no exception occurs, including when the key is absent and the
        /// null-conditional call does nothing.
        /// </summary>
        private static bool WritePenKitVersion(string version)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(version) || !Version.TryParse(version, out var docVersion))
                {
                    return false;
                }

                using (RegistryKey localMachineHive = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (RegistryKey penKitKey = localMachineHive.OpenSubKey(PenKitRegistryPath, true))
                {
                    penKitKey?.SetValue("Version", version, RegistryValueKind.String);
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Log(e.GetType().Name + " thrown while writting PenKit version, exception message: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// The session of this process is used to pick the target instance and pipe in the same
        /// logon session. A result of -1 marks failure.
        /// </summary>
        private static int GetCurrentSessionId()
        {
            try
            {
                return Process.GetCurrentProcess().SessionId;
            }
            catch (Exception e)
            {
                Logger.Log(e.GetType().Name + " thrown while getting current logged on user session Id, exception message: " + e.Message);
                return -1;
            }
        }

        /// <summary>
        /// Force-terminates every process with that image name through a hidden taskkill. Returns
        /// true when taskkill exits within 3 seconds, and false if it is still running then or
        /// cannot be started.
        /// </summary>
        private static bool KillProcessByTaskKill(string processName)
        {
            try
            {
                ProcessStartInfo taskkillSi = new ProcessStartInfo()
                {
                    FileName = "taskkill",
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    Arguments = $"/f /im {processName}.exe"
                };

                return Process.Start(taskkillSi)?.WaitForExit(3000) ?? false;
            }
            catch (Exception e)
            {
                Logger.Log(e.GetType().Name + " thrown while killing process " + processName + ", exception message: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns 1 once the process is gone or was never running, and 0 when it cannot be
        /// handled. For pipe-capable installs, the registry Version is first lowered to 13.0.0.1.
        /// The finally block restores it only if the process is still running, so after a
        /// successful stop the lowered value stays.
        /// </summary>
        private static int KillPenKitProcess(bool forceKill = false, int timeout = 30)
        {
            string installedVersion = string.Empty;
            bool pipeVersionWritten = false;
            try
            {
                installedVersion = GetInstalledPenKitVersion();
                if (IsVersionNamedPipeSupported(installedVersion))
                {
                    WritePenKitVersion("13.0.0.1");
                    pipeVersionWritten = true;
                }
            }
            catch(Exception e)
            {
                Logger.Log(e.GetType().Name + " thrown while killing PenKit process, exception message: " + e.Message);
            }

            try
            {
                // A process that is already stopped counts as success. The finally block then
                // leaves the lowered version in place.
                if (IsPenKitRunning() == (int)ProductSupportCheck.ProductSupportResults.Unsupported)
                {
                    return (int)ProductSupportCheck.ProductSupportResults.Supported;
                }
                if (forceKill)
                {
                    return KillProcessByTaskKill(ProcessName) ? (int)ProductSupportCheck.ProductSupportResults.Supported : (int)ProductSupportCheck.ProductSupportResults.Unsupported;
                }
                bool hasDisconnectSent = false;
                // Only the instance in this process's session is handled. If none runs here,
                // nothing is stopped and the method still returns 1.
                Process penKitProcess = Process.GetProcessesByName(ProcessName).FirstOrDefault(f => f.SessionId == GetCurrentSessionId());
                if (penKitProcess != null)
                {
                    // Checks the version string saved before the registry was lowered. An
                    // installed version that does not take pipe commands yields 0 here.
                    if (!IsVersionNamedPipeSupported(installedVersion)) // This is a higher version of installer
                    {
                        return (int)ProductSupportCheck.ProductSupportResults.Unsupported;
                    }
                    if (SendCommandByPipe("-disconnect"))
                    {
                        hasDisconnectSent = true;
                    }
                    var checkTime = DateTime.Now;
                    // Polls every 500 ms until the process exits or timeout seconds pass; a
                    // 60-second timeout means about 120 polls at most.
                    while (timeout > 0 && !penKitProcess.HasExited && (DateTime.Now - checkTime).TotalSeconds < timeout)
                    {
                        Thread.Sleep(500);
                    }
                }

                // If the process is still running after the wait, a disconnect that was sent is
                // undone with a connect, and the method still reports 1. Once the session's
                // instance has exited, taskkill clears any other processes with the same image
                // name.
                if (penKitProcess?.HasExited != true)
                {
                    if (hasDisconnectSent && IsVersionNamedPipeSupported(installedVersion)) // If disconnect succeed, we have to reconnect
                    {
                        SendCommandByPipe("-connect");
                    }
                }
                else
                {
                    KillProcessByTaskKill(ProcessName);
                }
                
                return (int)ProductSupportCheck.ProductSupportResults.Supported;
            }
            catch (Exception e)
            {
                Logger.Log(e.GetType().Name + " thrown while killing PenKit process, exception message: " + e.Message);
                // After an error, success is judged only by whether the process is still running.
                return IsPenKitRunning() == (int)ProductSupportCheck.ProductSupportResults.Unsupported ? (int)ProductSupportCheck.ProductSupportResults.Supported : (int)ProductSupportCheck.ProductSupportResults.Unsupported;
            }
            finally
            {
                try
                {
                    if (pipeVersionWritten && IsPenKitRunning() == (int)ProductSupportCheck.ProductSupportResults.Supported)
                    {
                        WritePenKitVersion(installedVersion);
                    }
                }
                catch (Exception e)
                {
                    Logger.Log(e.GetType().Name + " thrown while killing PenKit process, exception message: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Uses the same 64-bit registry lookup as GetInstalledPenKitVersion but reads the Path
        /// value. Returns empty when the key is missing or on error.
        /// </summary>
        private static string GetPenKitPath()
        {
            try
            {
                using (RegistryKey localMachineHive = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (RegistryKey penKitKey = localMachineHive.OpenSubKey(PenKitRegistryPath))
                {
                    if (penKitKey == null)
                    {
                        return string.Empty;
                    }

                    return penKitKey.GetValue("Path", string.Empty)?.ToString();
                }
            }
            catch (Exception e)
            {
                Logger.Log(e.GetType().Name + " thrown while getting installed PenKit path, exception message: " + e.Message);
                return string.Empty;
            }
        }

        private static void StartPenKitProcess()
        {
            try
            {
                if (IsVersionNamedPipeSupported())
                {
                    SendCommandByPipe("-connect");
                }
                else
                {
                    string installedPath = GetPenKitPath();
                    if (IsPCManagerInstalled() && File.Exists(installedPath))
                    {
                        Process.Start(new ProcessStartInfo()
                        {
                            FileName = installedPath,
                            Arguments = "-connect",
                            UseShellExecute = true
                        });
                    }
                    Logger.Log("PCManager is not installed or " + installedPath + " file does not exist.");
                }
            }
            catch (Exception e)
            {
                Logger.Log(e.GetType().Name + " thrown while starting PenKit process, exception message: " + e.Message);
            }
        }

        /// <summary>
        /// Returns true once a connection is made to the pipe of the same-session instance and the
        /// stream is closed. Returns false if the session id is unknown, no instance runs in that
        /// session, or connecting or writing throws. The pipe name is PipeName, a dot and the
        /// session id; session 2, for example, uses PipeName.2.
        /// </summary>
        private static bool SendCommandByPipe(string command)
        {
            try
            {
                int sessionId = GetCurrentSessionId();
                if (sessionId < 0)
                {
                    Logger.Log($"Get current logged on user session id failed, ret = {sessionId}");
                    return false;
                }
                using (Process process = Process.GetProcessesByName(ProcessName)?.FirstOrDefault(f => f.SessionId == sessionId))
                {
                    if (process != null)
                    {
                        using (NamedPipeClientStream clientStream = new NamedPipeClientStream($"{PipeName}.{sessionId}"))
                        {
                            // Server may be still initiating after last check
                            clientStream.Connect(30000);
                            // The command goes out as raw UTF-8 bytes with no length prefix or
                            // terminator.
                            var data = Encoding.UTF8.GetBytes(command);
                            if (clientStream.CanWrite)
                            {
                                clientStream.Write(data, 0, data.Length);
                                clientStream.Flush();
                                clientStream.Close();
                            }
                        }
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception e)
            {
                Logger.Log(e.GetType().Name + " thrown while starting PenKit process, exception message: " + e.Message);
                return false;
            }
        }
    }
}
