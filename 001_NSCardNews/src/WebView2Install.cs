/*
 * Downloads and silently installs the WebView2 runtime, reporting progress through onPercentChange
 * and outcomes through onDownloadStatusSync. A cached installer is reused when both the download
 * link and the SHA-256 stored in the registry still match; otherwise it is downloaded with
 * CustomizeWebClient, whose completion handler stores the new hash and starts the installer
 * elevated. When the installer process exits, the runtime is polled for up to 30 seconds before
 * InstallFinish or Canceled is raised. Status moves from Init through Downloading, Downloaded and
 * Installing to Installed, and returns to Init on failure or through Canceled().
 */
using NS_Common;
using NS_Config;
using NS_Controls;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace NS_CardNews
{
    public class WebView2Install
    {
        #region field
        /// <summary>
        /// Carries the outcome raised through onDownloadStatusSync.
        /// </summary>
        public class StateEventArgs : EventArgs
        {
            public StateEventArgs(WebView2DownloadStatus state)
            {
                DownloadStatus = state;
            }

            public WebView2DownloadStatus DownloadStatus { get; set; }
        }

        /// <summary>
        /// Percent comes from the constructor; the byte counts and Guid are filled from the
        /// client's progress event and its Id.
        /// </summary>
        public class PercentEventArgs : EventArgs
        {
            public PercentEventArgs(int percent)
            {
                Percent = percent;
            }

            public int Percent { get; set; }
            public long TotalBytes { get; set; }
            public long ReceivedBytes { get; set; }
            public string Guid { get; set; }
        }

        public enum WebView2DownloadStatus
        {
            DownloadSuccess,
            InstallFinish,
            DownloadFail,
            Canceled
        }

        public enum InstallStatus
        {
            Init,
            Downloading,
            Downloaded,
            Installing,
            Installed,
        }


        /// <summary>
        /// Written from download callbacks, the polling continuation and Canceled without a lock.
        /// </summary>
        public InstallStatus Status { get; set; }

        public event PercentChange onPercentChange;

        public delegate void PercentChange(object sender, PercentEventArgs e);

        public event DownloadStatusSync onDownloadStatusSync;

        public delegate void DownloadStatusSync(object sender, StateEventArgs e);

        /// <summary>
        /// Last client created; the field keeps it after the using block so Canceled can still call
        /// CancelAsync on it.
        /// </summary>
        private CustomizeWebClient downLoadClient = null;

        private Process m_installProcess = null;


        /// <summary>
        /// Hash read back from the registry for comparison with the cached file.
        /// </summary>
        private string m_fileCode = string.Empty;
        /// <summary>
        /// Registry value name under which the downloaded installer's hash is stored.
        /// </summary>
        private string m_sha256Key = "WebView2FileSHA5";

        private string m_fileName = string.Empty;

        private string m_installUri = null;

        /// <summary>
        /// Registry value name holding the link used for the last download; compared with the
        /// freshly fetched link.
        /// </summary>
        private string m_downloadUri = "WebView2DownLoadUri";

        /// <summary>
        /// Set by Canceled to stop the install polling loop; cleared on each download completion.
        /// </summary>
        private bool m_downLoadCanceled = false;

        #endregion
        public WebView2Install()
        {
            Status = InstallStatus.Init;
        }

        #region public

        /// <summary>
        /// Awaits only the check and download; installation is started later from the completion
        /// handler or the cached-file branch, and results arrive through the events.
        /// </summary>
        public async Task DownloadAndInstallWebView2()
        {
            await DownloadFileAsync();
        }

        /// <summary>
        /// Does nothing if the file is missing. A new process starts only when none exists or the
        /// previous one has exited, so a second call while an installer runs does not launch
        /// another. The "runas" verb with UseShellExecute requests elevation; if Start throws, for
        /// example when the prompt is declined, the handler is detached and the process cleared.
        /// </summary>
        private void SilentInstall(string filename)
        {
            if (!File.Exists(filename))
                return;

            if (m_installProcess == null || m_installProcess.HasExited)
            {
                m_installProcess = new Process()
                {
                    EnableRaisingEvents = true
                };
                m_installProcess.Exited += M_installProcess_Exited;

                m_installProcess.StartInfo = new ProcessStartInfo
                {
                    FileName = filename,
                    WorkingDirectory = Directory.GetParent(filename).FullName,
                    Verb = "runas",
                    Arguments = " /silent /install",
                    UseShellExecute = true
                };

                try
                {
                    m_installProcess.Start();
                }
                catch (Exception)
                {
                    if (m_installProcess != null)
                    {
                        m_installProcess.Exited -= M_installProcess_Exited;
                        m_installProcess = null;
                    }
                }
            }

            // Reading Id on a cleared or never-started process throws; the catch turns that into
            // Init plus a Canceled event.
            try
            {//关联了exit的时候，立刻返回导致无法进行进一步的操作
                if (m_installProcess.Id > 0)
                {
                    Status = InstallStatus.Installing;
                }
            }
            catch (Exception)
            {
                Status = InstallStatus.Init;
                CardData.sm_log.Error("WebView2 Install faild");
                onDownloadStatusSync?.Invoke(this, new StateEventArgs(WebView2DownloadStatus.Canceled));
            }
        }

        /// <summary>
        /// Runs when the installer exits, whether it succeeded or not; detection of the runtime,
        /// not the exit code, decides the reported outcome.
        /// </summary>
        private async void M_installProcess_Exited(object sender, EventArgs e)
        {
            if (await IsWebview2InstalledAsync(30))//轮询30s
            {
                Status = InstallStatus.Installed;
                onDownloadStatusSync?.Invoke(sender, new StateEventArgs(WebView2DownloadStatus.InstallFinish));
            }
            else
            {
                Status = InstallStatus.Init;
                onDownloadStatusSync?.Invoke(sender, new StateEventArgs(WebView2DownloadStatus.Canceled));
            }
        }

        public bool IsWebview2Installed()
        {
            return NS_CardTools.GlobalTools.IsWebview2Installed();
        }

        /// <summary>
        /// Polls on a thread-pool thread once per second until the runtime is detected, Canceled
        /// sets the flag, or more than the given seconds pass; the answer comes from one final
        /// check. With 30, that is about 31 checks at most.
        /// </summary>
        private async Task<bool> IsWebview2InstalledAsync(int seconds)
        {
            return await Task.Run(() =>
            {
                var sw = new Stopwatch();
                sw.Start();
                while (!IsWebview2Installed())
                {
                    if (m_downLoadCanceled)
                    {
                        break;
                    }
                    Thread.Sleep(TimeSpan.FromSeconds(1));
                    if (sw.ElapsedMilliseconds > seconds * 1000)
                    {
                        break;
                    }
                }

                return IsWebview2Installed();
            });
        }

        #endregion

        /// <summary>
        /// Exceptions not caught by the inner handlers are logged and swallowed, so the returned
        /// task completes without raising any event.
        /// </summary>
        private async Task DownloadFileAsync()
        {
            try
            {
                if (!Directory.Exists(Constant.WebViewDirectory))
                {
                    Directory.CreateDirectory(Constant.WebViewDirectory);
                }

                m_fileName = Path.Combine(Constant.WebViewDirectory, Constant.WebView2File);
                string installUri = "";
                // The link lookup runs on the thread pool so the calling thread is not blocked.
                await Task.Run(() =>
                {
                    installUri = NS_CardTools.GlobalTools.GetWebview2DownloadLink();
                });

                // A cached file is kept only if its link equals the stored link and its hash
                // equals the stored hash; an empty hash from an unreadable file counts as a
                // mismatch. Otherwise the file is deleted so a fresh download follows.
                if (File.Exists(m_fileName))
                {
                    if (installUri.Equals(NS_CardTools.RegeditConfigData.getInstance().getRegedit(m_downloadUri, "HKEY_CURRENT_USER\\Software\\Galvorio\\PCManager\\MiniLauncher\\")))
                    {
                        try
                        {
                            var sha256 = GetSHA256FromFile(m_fileName);
                            m_fileCode = NS_CardTools.RegeditConfigData.getInstance().getRegedit(m_sha256Key, "HKEY_CURRENT_USER\\Software\\Galvorio\\PCManager\\MiniLauncher\\");
                            if (!string.IsNullOrEmpty(sha256) && sha256.Equals(m_fileCode))
                            {
                                Status = InstallStatus.Downloaded;
                            }
                            else
                            {
                                File.Delete(m_fileName);
                            }
                        }
                        catch (IOException)
                        {
                            CardData.sm_log.Warn("Delete temp file is failure.");
                        }
                    }
                    else
                    {
                        try
                        {
                            File.Delete(m_fileName);
                        }
                        catch
                        {
                            CardData.sm_log.Warn("Delete temp file is failure. 2");
                        }
                    }

                }

                // The previous client's handlers are detached first so its late events no longer
                // reach this instance.
                if (Status != InstallStatus.Downloaded)
                {//下载

                    if (downLoadClient != null)
                    {
                        downLoadClient.Clear();
                        downLoadClient.DownloadProgressChanged -= Client_DownloadProgressChanged;
                        downLoadClient.DownloadFileCompleted -= Client_DownloadFileFinished;
                    }

                    // The client is disposed once the awaited download finishes or throws; success
                    // is handled by Client_DownloadFileFinished through DownloadFileCompleted.
                    using (downLoadClient = new CustomizeWebClient(TimeSpan.FromMinutes(10)))
                    {

                        downLoadClient.DownloadProgressChanged += Client_DownloadProgressChanged;
                        downLoadClient.DownloadFileCompleted += Client_DownloadFileFinished;
                        try
                        {
                            // The link is recorded before downloading, so a later run can match it
                            // against the cached file.
                            NS_CardTools.RegeditConfigData.getInstance().setRegedit(m_downloadUri, installUri, "HKEY_CURRENT_USER\\Software\\Galvorio\\PCManager\\MiniLauncher\\", Microsoft.Win32.RegistryValueKind.String);
                            await downLoadClient.DownloadFileTaskAsync(new Uri(installUri), m_fileName);
                        }
                        catch (Exception)
                        {
                            CardData.sm_log.Error("Downloading file with exception");
                            Status = InstallStatus.Init;
                        }
                    };
                }
                else
                {//直接安装
                    // The cached installer is treated as a finished download and installed
                    // directly.
                    onDownloadStatusSync?.Invoke(new object(), new StateEventArgs(WebView2DownloadStatus.DownloadSuccess));
                    SilentInstall(m_fileName);
                }
            }
            catch (Exception)
            {
                CardData.sm_log.Error("Downloading file is failure.");
            }
        }

        /// <summary>
        /// A cancelled download raises Canceled. A WebException error raises DownloadFail and
        /// stops. Otherwise the file's hash is stored in the registry next to its link,
        /// DownloadSuccess is raised and installation starts.
        /// </summary>
        private async void Client_DownloadFileFinished(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            m_downLoadCanceled = false;
            if (e.Cancelled)
            {
                onDownloadStatusSync?.Invoke(sender, new StateEventArgs(WebView2DownloadStatus.Canceled));
                Status = InstallStatus.Init;
            }
            if (e.Error is WebException exception)
            {
                Status = InstallStatus.Init;
                onDownloadStatusSync?.Invoke(sender, new StateEventArgs(WebView2DownloadStatus.DownloadFail));
                return;
            }
            Status = InstallStatus.Downloaded;

            string sha256 = GetSHA256FromFile(m_fileName);

            NS_CardTools.RegeditConfigData.getInstance().setRegedit(m_sha256Key, sha256, "HKEY_CURRENT_USER\\Software\\Galvorio\\PCManager\\MiniLauncher\\", Microsoft.Win32.RegistryValueKind.String);

            onDownloadStatusSync?.Invoke(sender, new StateEventArgs(WebView2DownloadStatus.DownloadSuccess));
            SilentInstall(m_fileName);
        }

        /// <summary>
        /// Ignores progress from senders other than CustomizeWebClient; each accepted report sets
        /// Downloading and forwards the percentage, byte counts and client Id.
        /// </summary>
        private void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            CustomizeWebClient customizeWebClient = sender as CustomizeWebClient;
            if (customizeWebClient == null)
                return;
            Status = InstallStatus.Downloading;
            onPercentChange?.Invoke(sender, new PercentEventArgs(e.ProgressPercentage)
            {
                Guid = customizeWebClient.Id,
                ReceivedBytes = e.BytesReceived,
                TotalBytes = e.TotalBytesToReceive
            });
        }

        /// <summary>
        /// Resets to Init, stops the polling loop, cancels any download and kills an installer that
        /// is still running.
        /// </summary>
        internal void Canceled()
        {
            Status = InstallStatus.Init;
            m_downLoadCanceled = true;
            if (downLoadClient != null)
            {
                downLoadClient.CancelAsync();
            }

            if (m_installProcess != null && !m_installProcess.HasExited)
            {
                m_installProcess.Kill();
            }
        }

        /// <summary>
        /// Reads the whole file into one buffer and hashes it as uppercase hex, two characters per
        /// byte ("X2"), giving 64 characters; a byte 0x0A becomes "0A". Any error is logged and an
        /// empty string returned, which the cache check treats as a mismatch.
        /// </summary>
        public string GetSHA256FromFile(string fileName)
        {
            try
            {
                byte[] buffer = null;
                using (FileStream file = new FileStream(fileName, FileMode.Open))
                {
                    int len = (int)file.Length;
                    buffer = new byte[len];
                    file.Read(buffer, 0, buffer.Length);
                }

                byte[] final = SHA256.Create().ComputeHash(buffer);
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < final.Length; i++)
                {
                    sb.Append(final[i].ToString("X2"));
                }

                return sb.ToString();
            }
            catch (Exception)
            {
                CardData.sm_log.Error("File is not ready");
            }
            return string.Empty;
        }
    }
}
