/*
 * Gathers usage statistics in memory and sends them as JSON over IPCHelper, each kind under its
 * own report ID. One shared instance holds the models. A one-second dispatcher timer counts usage
 * seconds into usingInfoModel until ReportUsingInfo stops it. Transfer records are reported at
 * once, after which the drag model is replaced so that counts do not carry over. Button-click and
 * usage data are sent together through ReportAll.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Threading;
using TransferStation.Models;
using System.Linq;
using System.Runtime.Serialization.Json;

namespace DalleDex.Common
{
    public class DataReporter
    {
        private const int DRAG_REPORT_ID = 992614000;
        private const int STARTUP_REPORT_ID = 992614001;
        private const int BUTTON_CLICK_TIMES_REPORT_ID = 992614002;
        private const int USING_INFO_REPORT_ID = 992614003;
        /// <summary>
        /// Measured in seconds, because the timer adds one to UsageTime per tick.
        /// </summary>
        private const int VALID_USAGE_TIME = 30;
        private static DataReporter instance;
        /// <summary>
        /// The timer starts here, so usage time counts from the first GetInstance call.
        /// DispatcherTimer ticks only while the creating thread's dispatcher is running.
        /// </summary>
        private DataReporter()
        {
            dragModel = new DragModel();
            usingInfoModel = new UsingInfoModel();
            buttonClickNumModel = new ButtonClickNumModel();
            listBeenUsedId = new List<long>();
            timer = new DispatcherTimer();
            timer.Tick += new EventHandler(TimerTick);
            timer.Interval = new TimeSpan(0, 0, 0, 1);
            timer.Start();
        }

        /// <summary>
        /// Lazily creates the single instance on the first call; later calls return the same
        /// object.
        /// </summary>
        public static DataReporter GetInstance()
        {
            if (instance == null)
            {
                instance = new DataReporter();
            }
            return instance;
        }
        public ButtonClickNumModel buttonClickNumModel = new ButtonClickNumModel();
        public DragModel dragModel = new DragModel();
        public UsingInfoModel usingInfoModel = new UsingInfoModel();
        public OpenModel openModel = new OpenModel();
        public List<long> listBeenUsedId = new List<long>();
        private DispatcherTimer timer = new DispatcherTimer();
        public List<CommonFileInfo> listSendInfo = new List<CommonFileInfo>();
        public void Init()
        {
            IPCHelper.InitTransferStationDataReport();
        }
        //转换DataContractJsonSerializer对象为Json 
        public string Serialize<T>(T obj)
        {
            string jsonString = string.Empty;
            DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(T));
            if (json == null)
            {
                return string.Empty;
            }
            using (MemoryStream stream = new MemoryStream())
            {
                json.WriteObject(stream, obj);
                stream.Position = 0;
                using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
                {
                    jsonString = sr.ReadToEnd();
                    sr.Close();
                    stream.Close();
                    return jsonString;
                }
            }
        }
        private void ReportDragData()
        {
            if (dragModel == null)
            {
                return;
            }
            string sendJson = Serialize(dragModel);
            Logger.Debug("[TS] json = " + sendJson);
            // The length argument is the string's character count, not its UTF-8 byte count.
            IPCHelper.SendTransferStationDataReport(DRAG_REPORT_ID, sendJson, sendJson.Length);
        }
        private void ReportUsingInfo()
        {
            if (usingInfoModel == null)
            {
                return;
            }
            // Stopping the timer freezes UsageTime at the value being reported.
            timer.Stop();
            // Strictly greater than: 30 seconds counts as not valid and 31 as valid.
            if (usingInfoModel.UsageTime > VALID_USAGE_TIME)
            {
                usingInfoModel.IsValidUsage = 1;
            }
            else
            {
                usingInfoModel.IsValidUsage = 0;
            }
            // Reports how many entries listBeenUsedId holds at this moment.
            usingInfoModel.BeenUsedNum = listBeenUsedId.Count;

            string sendJson = Serialize(usingInfoModel);
            IPCHelper.SendTransferStationDataReport(USING_INFO_REPORT_ID, sendJson, sendJson.Length);
        }
        private void ReportButtonClickTimes()
        {
            lock (this)
            {
                if (buttonClickNumModel == null)
                {
                    return;
                }
                // Sends nothing when all six counters add up to zero, meaning there are no clicks
                // to report.
                if (CheckButtonClickTimesData(buttonClickNumModel))
                {
                    return;
                }
                string sendJson = Serialize(buttonClickNumModel);
                if (string.IsNullOrEmpty(sendJson))
                {
                    return;
                }
                IPCHelper.SendTransferStationDataReport(BUTTON_CLICK_TIMES_REPORT_ID, sendJson, sendJson.Length);
            }
        }
        
        private bool CheckButtonClickTimesData(ButtonClickNumModel model)
        {
            return model.History + model.ClipBoard + model.Minimize + model.DeleteAll
                + model.DeleteSelected + model.DeleteSingle == 0;
        }

        /// <summary>
        /// Takes the pending size string from MainControl and clears it there, so the next report
        /// of the same direction does not send it again.
        /// </summary>
        private void SetDfxFileSize(OperationType opModel)
        {
            if (opModel == OperationType.SEND)
            {
                dragModel.FileSize = MainControl.Instance().dfxSendFileSize;
                MainControl.Instance().dfxSendFileSize = "";
            }
            else if (opModel == OperationType.RECIEVE)
            {
                dragModel.FileSize = MainControl.Instance().dfxReciveFileSize;
                MainControl.Instance().dfxReciveFileSize = "";
            }
            else
            {
                dragModel.FileSize = "";
            }
        }

        /// <summary>
        /// The error code is written to the current model before recording. If RecordDragData
        /// returns early, the code stays on that model until the next report.
        /// </summary>
        public void RecordTransferData(OperationType opModel, int result, DeviceType deviceType, 
            List<CommonFileInfo> commonFileInfoList, int errorCode)
        {
            dragModel.ErrorCode = errorCode;
            RecordDragData(opModel, result, deviceType, commonFileInfoList);
        }
        /// <summary>
        /// Non-receive operations need at least one item, while a receive may pass an empty or null
        /// list. Every counter is reset before counting, so only this call's list is reported.
        /// </summary>
        public void RecordDragData(OperationType opModel, int result, DeviceType deviceType, List<CommonFileInfo> commonFileInfoList)
        {
            if (opModel != OperationType.RECIEVE)
            {
                if (commonFileInfoList == null || commonFileInfoList.Count == 0)
                {
                    Logger.Warn("[UpdateDragReportInfo] DragReport Failed");
                    return;
                }
            }
            
            dragModel.OpMode = (int)(opModel);
            dragModel.result = result;
            dragModel.deviceType = (int)deviceType;
            dragModel.TotalNum = commonFileInfoList == null ? 0 : commonFileInfoList.Count;
            dragModel.TextNum = 0;
            dragModel.ImageNum = 0;
            dragModel.ImageAndTextNum = 0;
            dragModel.FolderNum = 0;
            dragModel.FileNum = 0;
            dragModel.FileType = string.Empty;
            SetDfxFileSize(opModel);
            // A null list still sends one report, with TotalNum 0 and no type breakdown.
            if (commonFileInfoList == null)
            {
                ReportDragData();
                dragModel = new DragModel();
                RecordInit();
                return;
            }

            foreach (CommonFileInfo file in commonFileInfoList)
            {
                switch (file.FileType)
                {
                    case FileTypeEnum.DOC:
                        {
                            // Extensions are joined with ';', for example "report.PDF" then
                            // "a.tar.gz" gives ".pdf;.gz". Only the part after the last dot is
                            // used, lower-cased, and a name without a dot gives "unknown".
                            if (dragModel.FileType != string.Empty)
                            {
                                dragModel.FileType += ";";
                            }
                            if (File.Exists(file.FilePath))
                            {
                                if (file.FileName.Split(new[] { '.' }).Length > 1)
                                {
                                    string name = file.FileName.Split(new[] { '.' }).Last();
                                    name = name.ToLower();
                                    dragModel.FileType += "." + name;
                                }
                                else
                                {
                                    dragModel.FileType += "unknown";
                                }
                                dragModel.FileNum++;
                            }
                            else if (Directory.Exists(file.FilePath))
                            {
                                dragModel.FileType += "folder";
                                dragModel.FolderNum++;
                            }
                        }
                        break;
                    case FileTypeEnum.TEXT:
                        {
                            dragModel.TextNum++;
                        }
                        break;
                    case FileTypeEnum.IMAGE:
                        {
                            dragModel.ImageNum++;
                        }
                        break;
                    case FileTypeEnum.HTML:
                        {
                            dragModel.ImageAndTextNum++;
                        }
                        break;
                    default:
                        {
                            // 其他类型的目前不统计
                        }
                        break;
                }
            }
            ReportDragData();
            // A fresh model ensures that the next report starts from zero, including ErrorCode.
            dragModel = new DragModel();
            RecordInit();
        }
        public void RecordInit()
        {
            listSendInfo = new List<CommonFileInfo>();
        }
        public void ReportStartup()
        {
            lock (this)
            {
                string sendJson = Serialize(openModel);
                
                if (string.IsNullOrEmpty(sendJson))
                {
                    return;
                }
                IPCHelper.SendTransferStationDataReport(STARTUP_REPORT_ID, sendJson, sendJson.Length);
            }
        }
        /// <summary>
        /// Sends button clicks first and then usage info, which stops the usage timer. The callees
        /// lock the same object again, which works because Monitor locks are re-entrant on the same
        /// thread.
        /// </summary>
        public void ReportAll()
        {
            lock (this)
            {
                ReportButtonClickTimes();
                ReportUsingInfo();
            }
        }
        private void TimerTick(object sender, EventArgs e)
        {
            usingInfoModel.UsageTime++;
        }
    }
}
