/*
 * Keeps a transfer's device name and its original total size, and rewrites MainText as reports
 * come in. A send shows a percentage of bytes, a receive shows done over total files, and a finish
 * shows successes over all files. A finish with any failed file swaps the progress display for the
 * failure notice. With no failures, both visibilities stay as they were.
 */
using DalleDex.Common;
using System;
using System.Windows;

namespace DalleDex.Items
{
    /// <summary>
    /// State of one send or receive shown in a TransferView: the device and the progress in one line, and
    /// the failure notice once files failed.
    /// </summary>
    public class TransferModel : NotifyBase
    {
        public TransferState transferState;
        private string deviceName;
        private string allFilesSize;
        private int filesNum;
        private string mainText;
        private Visibility transferringVisibility = Visibility.Visible;
        private Visibility failedVisibility = Visibility.Collapsed;

        public TransferModel(TransferState transferState, string deviceName, string allFilesSize, int filesNum)
        {
            this.transferState = transferState;
            this.deviceName = deviceName;
            this.allFilesSize = allFilesSize;
            this.filesNum = filesNum;
            // Until the first report arrives, the line shows only the device name.
            MainText = deviceName;
        }

        public string MainText
        {
            get { return mainText; }
            set { mainText = value; DoNotify("MainText"); }
        }

        public Visibility TransferringVisibility
        {
            get { return transferringVisibility; }
            set { transferringVisibility = value; DoNotify("TransferringVisibility"); }
        }

        public Visibility FailedVisibility
        {
            get { return failedVisibility; }
            set { failedVisibility = value; DoNotify("FailedVisibility"); }
        }

        /// <summary>
        /// The bytes sent against the total size given at the start, e.g. 512 KB of "1 MB" shows 50%.
        /// </summary>
        public void UpdateSnedProgress(TransmissionTools.SendToRemoteFilesInfo info)
        {
            double total = CommonTools.StrSizeToByte(allFilesSize);
            // A total of zero or below gives 0%, and byte counts beyond the total are capped at
            // 100%. The cast drops fractions, so 999 of 1000 bytes shows 99%.
            int percent = total > 0 ? (int)Math.Min(info.allSendFileSize * 100 / total, 100) : 0;
            MainText = deviceName + " " + percent + "%";
        }

        public void TransferFinish(TransmissionTools.SendToRemoteFilesInfo info)
        {
            ShowResult(info.successFileNum, info.failFileNum);
        }

        public void UpdateRecieveProgress(TransmissionTools.RecieveFromRemoteFilesInfo info)
        {
            // Both succeeded and failed files count as done: 3 succeeded and 1 failed of 10 shows
            // "Name 4/10".
            MainText = deviceName + " " + (info.successFileNum + info.failFileNum) + "/" + info.allFileNum;
        }

        public void RecieveFinish(TransmissionTools.RecieveFromRemoteFilesInfo info)
        {
            ShowResult(info.successFileNum, info.failFileNum);
        }

        private void ShowResult(int successFileNum, int failFileNum)
        {
            // The total here is successes plus failures, not the file count given at the start: 8
            // and 2 shows "Name 8/10".
            MainText = deviceName + " " + successFileNum + "/" + (successFileNum + failFileNum);
            if (failFileNum > 0)
            {
                TransferringVisibility = Visibility.Collapsed;
                FailedVisibility = Visibility.Visible;
            }
        }
    }
}
