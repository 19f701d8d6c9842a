/*
 * Bridges a native transfer module loaded from TransferStationUITrans.dll and the WPF window. It
 * imports the module's functions, hands it managed callbacks, and parses the text messages those
 * callbacks deliver into device lists, transfer views and progress updates. No handler here is
 * reached until StartMonitor initializes the module and registers every delegate. Handlers read
 * and write shared singletons such as MainControl and MainWindow, and post visual changes through
 * Application.Current.Dispatcher.BeginInvoke, so those changes run after the handler returns.
 * Receive progress is kept in one field and meets the save-directory handler through
 * MainControl.IsReceiveFinish; the order in which that flag is set and checked decides whether a
 * newly created receive view is finished at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Security.Policy;
using DalleDex.Items;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using TransferStation.Models;

namespace DalleDex.Common
{
    /// <summary>
    /// GetInstance creates an instance on first call and returns it afterwards; its fields carry
    /// state from one native callback to the next, such as the sender's device type and the latest
    /// receive progress.
    /// </summary>
    class IPCHelper
    {
        /// <summary>
        /// Raised from OnRecvWndShow with the integer the native side passed, on the thread that
        /// invoked the callback rather than through the dispatcher.
        /// </summary>
        public delegate void OnRecvWndShowEventHandler(int DataIn);
        public event OnRecvWndShowEventHandler OnRecvWndShowEvent;

        /// <summary>
        /// Raised from OnRecvWndShowFile with the file name the native side passed, again without
        /// switching to the dispatcher.
        /// </summary>
        public delegate void OnRecvWndShowFileEventHandler(string fileName);
        public event OnRecvWndShowFileEventHandler OnRecvWndShowFileEvent;

        /// <summary>
        /// Each Register function takes a delegate that the runtime marshals to a native function
        /// pointer; the native side can call it later, so the delegate must stay reachable for as
        /// long as it is registered.
        /// </summary>
        [DllImport("TransferStationUITrans.dll")]
        public static extern bool RegisterWndShowCallback(WndShowCallback ptr);
        [DllImport("TransferStationUITrans.dll")]
        public static extern bool RegisterWndShowFileCallback(WndShowFileCallback ptr);
        [DllImport("TransferStationUITrans.dll")]
        public static extern bool RegisterWndShowDeviceCallback(WndShowDeviceCallback ptr);
        [DllImport("TransferStationUITrans.dll")]
        public static extern bool RegisterWndShowSendFilesCallback(WndShowSendFilesCallback ptr);
        [DllImport("TransferStationUITrans.dll")]
        public static extern bool RegisterWndShowRecieveFilesCallback(WndShowRecieveFilesCallback ptr);
        [DllImport("TransferStationUITrans.dll")]
        public static extern bool RegisterWndShowRecieveFindSaveFileCallback(WndShowRecieveFindSaveFileCallback ptr);
        [DllImport("TransferStationUITrans.dll")]
        public static extern bool RegisterWndShowRecieveFindDeviceTypeCallback(WndShowRecieveFindDeviceTypeCallback ptr);
        [DllImport("TransferStationUITrans.dll")]
        public static extern bool RegisterWndShowRecieveFilesProgressCallback(WndShowRecieveFilesProgressCallback ptr);
        [DllImport("TransferStationUITrans.dll")]
        public static extern bool IsITVersion();
        /// <summary>
        /// Called by StartMonitor before any callback is registered; its result is only logged.
        /// </summary>
        [DllImport("TransferStationUITrans.dll")]
        public static extern bool InitIPCModule();
        [DllImport("TransferStationUITrans.dll")]
        public static extern bool UninitIPCModule();
        [DllImport("TransferStationUITrans.dll")]
        public static extern void WndShowFinsh();
        [DllImport("TransferStationUITrans.dll")]
        public static extern void SendWindowClose();
        [DllImport("TransferStationUITrans.dll")]
        private static extern void SendRecentToMessageUI();
        [DllImport("TransferStationUITrans.dll")]
        private static extern void SendToOpenSettingCenter();
        [DllImport("TransferStationUITrans.dll")]
        private static extern void SendToOpenUseMachineSkills();
        [DllImport("TransferStationUITrans.dll")]
        public static extern void SendDeviceGetToFilesystem();
        /// <summary>
        /// LPWStr strings reach the native side as pointers to null-terminated UTF-16 text.
        /// </summary>
        [DllImport("TransferStationUITrans.dll")]
        public static extern void SendFileInfoAllToFilesystem([MarshalAs(UnmanagedType.LPWStr)] string dir);
        [DllImport("TransferStationUITrans.dll")]
        public static extern void SendFinishTransferMesseage();
        /// <summary>
        /// The count arrives as decimal text, for example "9", built by OnRecvFilesinfoFromRemote.
        /// </summary>
        [DllImport("TransferStationUITrans.dll")]
        public static extern void SendArrayNumToFilesystem([MarshalAs(UnmanagedType.LPWStr)] string num);
        [DllImport("TransferStationUITrans.dll")]
        public static extern void SendCanAddArrayNumToFilesystem([MarshalAs(UnmanagedType.LPWStr)] string num);
        [DllImport("TransferStationUITrans.dll")]
        public static extern void SendSaveFileToFilesystem([MarshalAs(UnmanagedType.LPWStr)] string savePath);

        
        /// <summary>
        /// The native side writes up to len characters into the memory of the passed string;
        /// GetUserName, GetSaveFilePath and GetSaveDbPath supply a string of MAX_PATH_LEN null
        /// characters and trim it afterwards.
        /// </summary>
        [DllImport("TransferStationUITrans.dll", CharSet = CharSet.Unicode)]
        public static extern void GetCurrentUserName([MarshalAs(UnmanagedType.LPWStr)] string name, [MarshalAs(UnmanagedType.I4)] int len);
        [DllImport("TransferStationUITrans.dll", CharSet = CharSet.Unicode)]
        public static extern void GetSaveFileDir([MarshalAs(UnmanagedType.LPWStr)] string dir, [MarshalAs(UnmanagedType.I4)] int len);
        [DllImport("TransferStationUITrans.dll", CharSet = CharSet.Unicode)]
        public static extern void GetSaveDbDir([MarshalAs(UnmanagedType.LPWStr)] string dir, [MarshalAs(UnmanagedType.I4)] int len);

        [DllImport("TransferStationUITrans.dll")]
        public static extern void InitTransferStationDataReport();
        [DllImport("TransferStationUITrans.dll")]
        public static extern void SendTransferStationDataReport(
            [MarshalAs(UnmanagedType.I4)] int id, [MarshalAs(UnmanagedType.LPWStr)] string msg, [MarshalAs(UnmanagedType.I4)] int length);


        [DllImport("TransferStationUITrans.dll")]
        public static extern bool IsSupportFileType([MarshalAs(UnmanagedType.LPWStr)] string msg);
        [DllImport("TransferStationUITrans.dll")]
        public static extern bool IsAgreeClause();
        [DllImport("TransferStationUITrans.dll")]
        public static extern bool ExecuteDragDrop(DragDropParam param);

        /// <summary>
        /// The Winapi convention is the platform default, stdcall on 32-bit Windows, and each
        /// signature here has to match the native callback type because the native side calls
        /// through the raw pointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public delegate void WndShowCallback(int DataIn);
        /// <summary>
        /// DevicesInfoList is marshaled by value; OnRecvDeviceinfo reads its deviceCount and its
        /// devices entries, each a pointer to a SingleDeviceInfo.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void WndShowDeviceCallback(TransmissionTools.DevicesInfoList devicesInfoList);
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void WndShowFileCallback([MarshalAs(UnmanagedType.LPWStr)] string fileName);
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void WndShowRecieveFilesCallback([MarshalAs(UnmanagedType.LPWStr)] string messageInfo);
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void WndShowRecieveFilesProgressCallback([MarshalAs(UnmanagedType.LPWStr)] string messageInfo);
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void WndShowRecieveFindDeviceTypeCallback([MarshalAs(UnmanagedType.LPWStr)] string messageInfo);
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void WndShowRecieveFindSaveFileCallback([MarshalAs(UnmanagedType.LPWStr)] string messageInfo);
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void WndShowSendFilesCallback([MarshalAs(UnmanagedType.LPWStr)] string messageInfo);

        /// <summary>
        /// Buffer length in characters for the three string getters at the end of the class.
        /// </summary>
        const int MAX_PATH_LEN = 1024;
        /// <summary>
        /// Field count of a send progress message; receive progress messages carry five, with no
        /// error code.
        /// </summary>
        const int SEND_FILES_INFO_LENGTH = 6;
        const int RECIEVE_FILES_INFO_LENGTH = 5;
        /// <summary>
        /// Indexes into a colon-split progress message, shared by the send and receive parsers; in
        /// the receive message index 1 is read as the total file count rather than a size, and
        /// index 5 exists only in the send message.
        /// </summary>
        const int CONST_IS_SEED_FINISH = 0;
        const int CONST_ALL_SEED_FILE_SIZE = 1;
        const int CONST_SUCCESS_FILE_NUM = 2;
        const int CONST_FAIL_FILE_NUM = 3;
        const int CONST_ERROR_TYPE = 4;
        const int CONST_ERROR_CODE = 5;
        /// <summary>
        /// Set from each OnRecvDeviceType message, PHONE unless the text is "1", and passed with
        /// every batch of received files that AddItem adds.
        /// </summary>
        public TransferStation.Models.DeviceType sendDeviceType;

        /// <summary>
        /// Last receive progress parsed by ParseProgressInfo; OnRecvFindSaveFile reads it to finish
        /// a receive view when progress reported completion before that view existed.
        /// </summary>
        TransmissionTools.RecieveFromRemoteFilesInfo recieveFromRemoteFilesInfo;

        /// <summary>
        /// Keeping every callback delegate in an instance field stops the garbage collector from
        /// reclaiming it while the native module still holds its pointer.
        /// </summary>
        private WndShowCallback wndShowCallback;
        private WndShowFileCallback wndShowFileCallback;
        private WndShowDeviceCallback wndShowDeviceCallback;
        private WndShowSendFilesCallback wndShowSendFilesCallback;
        private WndShowRecieveFilesCallback wndShowRecieveFilesCallback;
        private WndShowRecieveFindSaveFileCallback wndShowRecieveFindSaveFileCallback;
        private WndShowRecieveFindDeviceTypeCallback wndShowRecieveFindDeviceTypeCallback;
        private WndShowRecieveFilesProgressCallback wndShowRecieveFilesProgressCallback;

        public Dispatcher Dispacher { get; set; }

        private static IPCHelper instance;

        public void StartMonitor()
        {
            // The module is initialized first; a false result is logged and registration still
            // goes ahead.
            bool bRet = InitIPCModule();
            Logger.Debug("Init IPC ui module" + bRet.ToString());
            // Method group conversions create delegates bound to this instance, so every callback
            // runs against this object's fields.
            wndShowCallback = OnRecvWndShow;
            wndShowFileCallback = OnRecvWndShowFile;
            wndShowDeviceCallback = OnRecvDeviceinfo;
            wndShowSendFilesCallback = OnRecvSendFilesToRemote;
            wndShowRecieveFilesCallback = OnRecvFilesinfoFromRemote;
            wndShowRecieveFindSaveFileCallback = OnRecvFindSaveFile;
            wndShowRecieveFindDeviceTypeCallback = OnRecvDeviceType;
            wndShowRecieveFilesProgressCallback = OnRecvRecieveFilesProgress;

            RegisterWndShowCallback(wndShowCallback);
            RegisterWndShowFileCallback(wndShowFileCallback);
            RegisterWndShowDeviceCallback(wndShowDeviceCallback);
            RegisterWndShowSendFilesCallback(wndShowSendFilesCallback);
            RegisterWndShowRecieveFilesCallback(wndShowRecieveFilesCallback);
            RegisterWndShowRecieveFindSaveFileCallback(wndShowRecieveFindSaveFileCallback);
            RegisterWndShowRecieveFindDeviceTypeCallback(wndShowRecieveFindDeviceTypeCallback);
            RegisterWndShowRecieveFilesProgressCallback(wndShowRecieveFilesProgressCallback);
        }
        public void StopMonitor()
        {
            // Only uninitializes the module; the delegate fields stay set.
            bool bRet = UninitIPCModule();
            Logger.Debug("Uninit IPC ui module" + bRet.ToString());
        }

        public void ShowEnd()
        {
            // Tells the native side the window has finished showing.
            WndShowFinsh();
            Logger.Debug("WndShowFinsh");
        }

        public void WindowClose()
        {
            // Notifies the native side that the window is closing.
            SendWindowClose();
            Logger.Debug("SendWindowClose");
        }
        //发送消息给消息中心，让其打开边缘数据推荐
        public void SendRecentToUI()
        {
            SendRecentToMessageUI();
            Logger.Debug("SendRecentToUI");
        }
        //发送消息给设置中心，让其打开互传工具
        public void SendToOpenSettingUI()
        {
            SendToOpenSettingCenter();
            Logger.Debug("SendToOpenSettingUI");
        }
        //发送消息给设置中心，让其打开互传秘籍
        public void SendToOpenUseSkillsCard()
        {
            SendToOpenUseMachineSkills();
            Logger.Debug("SendToOpenUseSkillsCard");
        }

        //发送消息给files，获取files的DeviceId
        public void SendDeviceIdGetToFilesystem()
        {
            SendDeviceGetToFilesystem();
            Logger.Warn("SendDeviceIdGetToFilesystem");
        }
        //发送消息给files，列表头个信息前面的两条消息，包含列表类型，DeviceId，Path
        public void SendFileToFilesystem(string messageInfo)
        {
            Logger.Debug("[TS] Start Send messageInfo : " + messageInfo);
            // The text is passed on unchanged; SendFilesToDevice builds it, and text in the same
            // shape from the other side is parsed by AddItem.
            SendFileInfoAllToFilesystem(messageInfo);
            Logger.Warn("SendFileInoToFilesystem");
        }
        /// <summary>
        /// The send message in the form the receive side parses (AddItem): the paths and the type joined by
        /// "&gt;&gt;", then "///" and the device id, e.g. "C:\a.txt&gt;&gt;C:\b.png&gt;&gt;0///phone-1".
        /// </summary>
        public void SendFilesToDevice(List<string> paths, FileTypeEnum fileType, string deviceId)
        {
            // The enum is sent as its integer value so that AddItem can read it back with
            // Convert.ToInt32 from the last ">>" segment; AddItem accepts only 0 to 3 and needs at
            // least one path before the type.
            SendFileToFilesystem(string.Join(">>", paths) + ">>" + (int)fileType + "///" + deviceId);
        }
        //通知files发送完毕，告知其索引扫描
        public void SendFinishTransferMessage()
        {
            Logger.Warn("[TS] Start send finish transfer messeageInfo");
            SendFinishTransferMesseage();
            // The flag is cleared at once on the calling thread, while re-enabling the circulation
            // control is posted to the dispatcher and so happens later.
            MainControl.Instance().IsTransfering = false;

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                MainWindow.GetInstance().SetCirculationEnabled();
            }));
        }

        private void OnRecvWndShow(int flag)
        {
            Logger.Debug("IPChelper c# receive message");

            // The null check skips raising when nothing has subscribed; without it the call would
            // throw NullReferenceException.
            if (OnRecvWndShowEvent != null)
            {
                OnRecvWndShowEvent(flag);
            }
        }

        private void OnRecvWndShowFile(string fileName)
        {
            Logger.Debug("Recv Wnd Show File :" + fileName);

            if (OnRecvWndShowFileEvent != null)
            {
                OnRecvWndShowFileEvent(fileName);
            }
        }
        //获取设备信息
        private void OnRecvDeviceinfo(TransmissionTools.DevicesInfoList devicesInfoList)
        {
            try
            {
                Logger.Warn("[ts] OnRecvDeviceinfo Enter count:" + devicesInfoList.deviceCount);
                // Without a current window the message is dropped and the device list keeps its
                // old contents.
                if (App.curWindow == null)
                {
                    Logger.Debug("App.curWindow == null");
                    return;
                }

                // The shared list is replaced by an empty collection right away, off the
                // dispatcher; the filled list is assigned only when the posted action runs, so
                // observers can see the empty list in between.
                MainControl.Instance().ListDeviceInfo = new ObservableCollection<DeviceModel>();
                ObservableCollection<DeviceModel> tempList = new ObservableCollection<DeviceModel>();
                // deviceCount bounds the loop, so entries of devices past that count are never
                // read.
                for (int i = 0; i < devicesInfoList.deviceCount; i++)
                {
                    DeviceModel deviceInfo = ConvertPtr2DeviceInfo(devicesInfoList.devices[i]);
                    Logger.Debug("[ts] OnRecvDeviceinfo deviceInfo name：" + deviceInfo.DeviceName 
                        + ";id：" + deviceInfo.DeviceId + ";type：" + deviceInfo.DeviceType);
                    // Entries lacking a name or id are dropped, as are types other than 0 and 1;
                    // three named devices of types 0, 1 and 2 yield two entries, one with the
                    // phone icon and one with the pad icon.
                    if (!string.IsNullOrEmpty(deviceInfo.DeviceName) && !string.IsNullOrEmpty(deviceInfo.DeviceId))
                    {
                        if (0 == deviceInfo.DeviceType)
                        {
                            deviceInfo.DeviceTypeIcon = @"pack://application:,,,/DalleDex;component/Resources/images/2x/ic_phone@2x.png";
                        }
                        else if (1 == deviceInfo.DeviceType)
                        {
                            deviceInfo.DeviceTypeIcon = @"pack://application:,,,/DalleDex;component/Resources/images/2x/ic_pad@2x.png";
                        }
                        else
                        {
                            Logger.Warn("[ts] OnRecvDeviceinfo deviceInfo deviceType is empty");
                            continue;
                        }

                        tempList.Add(deviceInfo);
                    }
                    else
                    {
                        Logger.Warn("[ts] OnRecvDeviceinfo deviceInfo has empty info");
                    }
                }

                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MainControl.Instance().ListDeviceInfo = tempList;
                    // The searching hint stays visible until at least one valid device is listed,
                    // and comes back when a later message lists none.
                    if (tempList.Count > 0)
                    {
                        MainWindow.GetInstance().findingTextGrid.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        MainWindow.GetInstance().findingTextGrid.Visibility = Visibility.Visible;
                    }
                }));
                Logger.Debug("[ts] OnRecvDeviceinfo Success");
            }
            catch (Exception e)
            {
                // Only the HResult is logged, and the list keeps whatever was assigned before the
                // exception.
                Logger.Error("[ts] OnRecvDeviceinfo failed : " + e.HResult);
            }
        }
        //消息转换
        private DeviceModel ConvertPtr2DeviceInfo(IntPtr ptr)
        {
            // Copies the native structure at ptr into a managed SingleDeviceInfo before any field
            // is read.
            TransmissionTools.SingleDeviceInfo tempInfo = (TransmissionTools.SingleDeviceInfo)Marshal.PtrToStructure(ptr, typeof(TransmissionTools.SingleDeviceInfo));
            DeviceModel device = new DeviceModel();

            // Every public field is copied by reflection into the DeviceModel property named by
            // upper-casing the field's first letter, so a field deviceName fills DeviceName.
            FieldInfo[] infoList = typeof(TransmissionTools.SingleDeviceInfo).GetFields();
            try
            {
                foreach (FieldInfo info in infoList)
                {
                    string varible = info.Name;
                    if (string.IsNullOrWhiteSpace(varible))
                    {
                        continue;
                    }

                    // Remove(1) keeps only the first character, which is upper-cased and joined to
                    // the rest of the name.
                    varible = varible.Remove(1).ToUpper() + varible.Substring(1);
                    // When no such property exists, GetProperty returns null and the call throws,
                    // as it also does when the types differ; the catch then ends the loop, and the
                    // device comes back with the remaining properties at their defaults.
                    device.GetType().GetProperty(varible).SetValue(device, info.GetValue(tempInfo));
                }
            }
            catch (Exception e)
            {
                Logger.Error("[ts] ConvertPtr2DeviceInfo failed : " + e.HResult);
            }

            return device;
        }
        //发送端进度消息
        private void OnRecvSendFilesToRemote(string messageInfo)
        {
            // Send progress arrives as six colon-separated numbers: finish flag, total size,
            // succeeded count, failed count, error type and error code; "0:1048576:3:0:0:0" is an
            // unfinished transfer of size 1048576 with three files done.
            TransmissionTools.SendToRemoteFilesInfo sendToRemoteFilesInfo = new TransmissionTools.SendToRemoteFilesInfo();
            Logger.Warn("[ts] OnRecvSendFilesToRemote messageInfo : " + messageInfo);
            char[] spChar = { ':' };
            string[] arrayStr = messageInfo.Split(spChar);
            // A message with any other field count, or with any field that fails to parse, is
            // dropped after logging, so a partly parsed result never reaches the view.
            if (arrayStr.Length != SEND_FILES_INFO_LENGTH)
            {
                Logger.Warn("[ts] OnRecvSendFilesToRemote arrayStr Length : " + arrayStr.Length);
                return;
            }
            if (!int.TryParse(arrayStr[CONST_IS_SEED_FINISH], out sendToRemoteFilesInfo.isSendFinish))
            {
                Logger.Error("TryParse isSendFinish fail!");
                return;
            }
            if (!long.TryParse(arrayStr[CONST_ALL_SEED_FILE_SIZE], out sendToRemoteFilesInfo.allSendFileSize))
            {
                Logger.Error("TryParse allSendFileSize fail!");
                return;
            }
            if (!int.TryParse(arrayStr[CONST_SUCCESS_FILE_NUM], out sendToRemoteFilesInfo.successFileNum))
            {
                Logger.Error("TryParse successFileNum fail!");
                return;
            }
            if (!int.TryParse(arrayStr[CONST_FAIL_FILE_NUM], out sendToRemoteFilesInfo.failFileNum))
            {
                Logger.Error("TryParse failFileNum fail!");
                return;
            }
            if (!int.TryParse(arrayStr[CONST_ERROR_TYPE], out sendToRemoteFilesInfo.errorType))
            {
                Logger.Error("TryParse errorType fail!");
                return;
            }
            if (!int.TryParse(arrayStr[CONST_ERROR_CODE], out sendToRemoteFilesInfo.errorCode))
            {
                Logger.Error("TryParse errorType fail!");
                return;
            }
            Logger.Warn("[ts] OnRecvSendFilesToRemote isSendFinish : " + sendToRemoteFilesInfo.isSendFinish
                + " allSendFileSize : " + sendToRemoteFilesInfo.allSendFileSize
                + " successFileNum : " + sendToRemoteFilesInfo.successFileNum
                + " failFileNum : " + sendToRemoteFilesInfo.failFileNum
                + " errorType : " + sendToRemoteFilesInfo.errorType
                + " errorCode : " + sendToRemoteFilesInfo.errorCode);

            int isFinishFlag = sendToRemoteFilesInfo.isSendFinish;
            if (App.curWindow == null)
            {
                Logger.Debug("App.curWindow == null");
                return;
            }
            // The update goes to the first transfer view in SEND state; without such a view the
            // message is dropped.
            if (MainControl.Instance().TransferItem.Count == 0)
            {
                Logger.Warn("[OnRecvSendFilesToRemote] TransferItem is null");
                return;
            }
            TransferView transferView = null;
            foreach (TransferView item in MainControl.Instance().TransferItem)
            {
                if (item.transferModel.transferState == Items.TransferState.SEND)
                {
                    transferView = item;
                    break;
                }
            }
            if (transferView == null)
            {
                Logger.Warn("transferView is null");
                return;
            }

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Flag values other than not-finished and finished are ignored; the parsed values
                // are captured by the lambda and applied on the dispatcher.
                if (isFinishFlag == (int)FileInofFinish.IS_NOT_FINISH)
                {
                    Logger.Warn("[ts] SendFilesSize : " + sendToRemoteFilesInfo.allSendFileSize);
                    transferView.transferModel.UpdateSnedProgress(sendToRemoteFilesInfo);
                }
                else if (isFinishFlag == (int)FileInofFinish.IS_FINISHED)
                {
                    Logger.Warn("[ts] Transfer Finish");
                    transferView.transferModel.TransferFinish(sendToRemoteFilesInfo);
                }
            }));
        }

        private void OnRecvFilesinfoFromRemote(string messageInfo)
        {
            Logger.Warn("Start Recieve Files From Remote");
            // A message containing "request group remain" carries no files and is not parsed; both
            // branches still report the remaining capacity below.
            if (messageInfo.Contains("request group remain"))
            {
                Logger.Warn("[ts] OnRecvFilesinfoFromRemote messageInfo : empty");
            }
            else
            {
                Logger.Debug("[ts] OnRecvFilesinfoFromRemote messageInfo : " + messageInfo);
                AddItem(messageInfo);
            }
            // Reports how many more items fit, 15 minus the current item count, e.g. "9" with six
            // items; the count is read before the add posted by AddItem has run, and goes negative
            // above 15 items.
            SendArrayNumToFilesystem((15 - MainControl.Instance().ListItem.Count).ToString());
        }

        private void OnRecvDeviceType(string messsageInfo)
        {
            Logger.Debug("[ts] Device type is " + messsageInfo);
            // Reset to PHONE on every message, so only the text "1" selects PAD, and unparsable or
            // other text leaves PHONE.
            sendDeviceType = TransferStation.Models.DeviceType.PHONE;
            int type = 0;

            if (int.TryParse(messsageInfo, out type) && type == 1)
            {
                sendDeviceType = TransferStation.Models.DeviceType.PAD;
            }
        }

        //保存目录
        private void OnRecvFindSaveFile(string messsageInfo)
        {
            // Runs when the native side asks where to store incoming files; without a current
            // window no directory is sent back.
            if (App.curWindow == null)
            {
                Logger.Debug("App.curWindow == null");
                return;
            }

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                MainWindow.GetInstance().ShowIpcWindow(false);
            }));
            // Cleared before the receive view is set up, so only a finish report from
            // OnRecvRecieveFilesProgress arriving after this line makes the posted action below
            // finish the view.
            MainControl.Instance().IsReceiveFinish = false;

            // The directory is sent to the native side even when it is empty; in that case a
            // failure tip is also shown.
            string savePath = ContentSaveHelper.GetInstance().GetSaveFileDirectory();
            SendSaveFileToFilesystem(savePath);

            Logger.Debug("savePath : " + savePath + ";messsageInfo" + messsageInfo);

            bool empty = string.IsNullOrEmpty(savePath);
            if (empty)
            {
                string tips = UITools.GetResourceValue("TRANSFERSTATION_TIPS_TRANSFER_FAILED_ADD_FILE_FAILED").ToString();
                MainWindow.GetInstance().ShowToastTip(tips);
            }

            // An existing RECIEVE view is reused and re-initialized with the message text;
            // otherwise a new one is created on the dispatcher and added to the transfer list.
            TransferView recieveView = null;
            foreach (TransferView item in MainControl.Instance().TransferItem)
            {
                if (item.transferModel.transferState == Items.TransferState.RECIEVE)
                {
                    recieveView = item;
                    break;
                }
            }
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                MainWindow.GetInstance().SetScrollToTopOrDown(true);
                if (recieveView == null)
                {
                    recieveView = new TransferView(Items.TransferState.RECIEVE, messsageInfo, "", 0);
                    MainControl.Instance().TransferItem.Add(recieveView);
                }
                else
                {
                    recieveView.Init(Items.TransferState.RECIEVE, messsageInfo, "", 0);
                }
                MainControl.Instance().TransferVisibility = Visibility.Visible;

                // Finishes the view at once when completion was reported before this action ran,
                // using the progress stored in recieveFromRemoteFilesInfo.
                if (true == MainControl.Instance().IsReceiveFinish)
                {
                    recieveView.transferModel.RecieveFinish(recieveFromRemoteFilesInfo);
                }
            }));
        }

        private void ParseProgressInfo(string messageInfo)
        {
            // Receive progress has five colon-separated numbers: finish flag, total file count,
            // succeeded, failed and error type; "0:10:4:1:0" means four of ten files received and
            // one failed.
            char[] spChar = { ':' };
            string[] arrayStr = messageInfo.Split(spChar);
            // On a wrong field count the stored progress keeps its earlier values; a non-numeric
            // field makes Convert.ToInt32 throw FormatException, which this method does not catch.
            if (arrayStr.Length != RECIEVE_FILES_INFO_LENGTH)
            {
                Logger.Warn("[ts] OnRecvSendFilesToRemote arrayStr Length : " + arrayStr.Length);
                return;
            }

            recieveFromRemoteFilesInfo.isSendFinish = Convert.ToInt32(arrayStr[CONST_IS_SEED_FINISH]);
            recieveFromRemoteFilesInfo.allFileNum = Convert.ToInt32(arrayStr[CONST_ALL_SEED_FILE_SIZE]);
            recieveFromRemoteFilesInfo.successFileNum = Convert.ToInt32(arrayStr[CONST_SUCCESS_FILE_NUM]);
            recieveFromRemoteFilesInfo.failFileNum = Convert.ToInt32(arrayStr[CONST_FAIL_FILE_NUM]);
            recieveFromRemoteFilesInfo.errorType = Convert.ToInt32(arrayStr[CONST_ERROR_TYPE]);
        }

        private void OnRecvRecieveFilesProgress(string messageInfo)
        {
            Logger.Debug("[ts] Recieve files progress update start. messageInfo : " + messageInfo);
            if (App.curWindow == null)
            {
                Logger.Debug("App.curWindow == null");
                return;
            }

            // Marks a transfer as running; SendFinishTransferMessage clears the flag again.
            MainControl.Instance().IsTransfering = true;
            TransferView recieveView = null;
            foreach (TransferView item in MainControl.Instance().TransferItem)
            {
                if (item.transferModel.transferState == Items.TransferState.RECIEVE)
                {
                    recieveView = item;
                    break;
                }
            }

            // Parsed before the view check so the finished flag is recorded even while no receive
            // view exists yet.
            ParseProgressInfo(messageInfo);
            if (recieveFromRemoteFilesInfo.isSendFinish == (int)FileInofFinish.IS_FINISHED)
            {
                MainControl.Instance().IsReceiveFinish = true;
            }

            // Without a receive view only the finished flag is kept, for OnRecvFindSaveFile to use
            // when it creates the view.
            if (recieveView == null)
            {
                Logger.Warn("[ts] before recieve");
                return;
            }

            Logger.Warn("[ts] OnRecvRecieveFilesProgress isSendFinish : " + recieveFromRemoteFilesInfo.isSendFinish
                + " allFileNum : " + recieveFromRemoteFilesInfo.allFileNum
                + " successFileNum : " + recieveFromRemoteFilesInfo.successFileNum
                + " failFileNum : " + recieveFromRemoteFilesInfo.failFileNum
                + " errorType : " + recieveFromRemoteFilesInfo.errorType);
            TransmissionTools.RecieveFromRemoteFilesInfo progressInfo = recieveFromRemoteFilesInfo;
            // The lambda reads the local progressInfo rather than the field; flag values other
            // than not-finished and finished leave the view unchanged.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (recieveView != null)
                {
                    if (progressInfo.isSendFinish == (int)FileInofFinish.IS_NOT_FINISH)
                    {
                        Logger.Warn("[ts] Recieve UpdateRecieveProgress");
                        recieveView.transferModel.UpdateRecieveProgress(progressInfo);
                    }
                    else if (progressInfo.isSendFinish == (int)FileInofFinish.IS_FINISHED)
                    {
                        Logger.Warn("[ts] Recieve Finish");
                        recieveView.transferModel.RecieveFinish(progressInfo);
                    }
                }
            }));
        }

        private void GetReceiveDfxFileSize(string[] splitPath)
        {
            List<string> path = new List<string>();
            // Every element except the last, which holds the file type, is treated as a path;
            // ["C:\a", "C:\b", "0"] gives two paths.
            for (int i = 0; i < splitPath.Length - 1; i++)
            {
                path.Add(splitPath[i]);
            }
            MainControl.Instance().dfxReciveFileSize = CommonTools.GetDfxFilesSize(path);
        }

        private void AddItem(string messageInfo)
        {
            // Expected text is the paths and the type joined by ">>", then "///" and the device
            // id; only the part before the first "///" is used here.
            string[] stringSeparatorStr = new string[] { "///" };
            string[] ChildseparatorChars = new string[] { ">>" };
            //(待接收文件路径>>文件数量>>类型)///设备id(///文件名)
            string[] splitTemp = messageInfo.Split(stringSeparatorStr, StringSplitOptions.RemoveEmptyEntries);
            // RemoveEmptyEntries drops empty pieces, so a message made only of separators fails
            // this check.
            if (splitTemp == null || splitTemp.Length < 1)
            {
                Logger.Warn("splitTemp not contains enough info");
                return;
            }

            string[] splitPath = splitTemp[0].Split(ChildseparatorChars, StringSplitOptions.RemoveEmptyEntries);
            // At least two pieces are needed, one path and the type.
            if (splitPath == null || splitPath.Length < 2)
            {
                Logger.Warn("splitPath not contains enough info");
                return;
            }

            // Runs before the type is validated, so the received size is updated even for a
            // message rejected below.
            GetReceiveDfxFileSize(splitPath);
            // A non-numeric last piece makes Convert.ToInt32 throw FormatException, which is
            // caught neither here nor in OnRecvFilesinfoFromRemote.
            int type = Convert.ToInt32(splitPath.Last());
            if (type != 0 && type != 1 && type != 2 && type != 3)
            {
                Logger.Warn("Type is not true. Type : " + type);
                return;
            }
            FileTypeEnum fileType = (FileTypeEnum)type;
            List<CommonFileInfo> commonFileInfoList = new List<CommonFileInfo>();
            // HTML entries are built by CreateHtmlInfo and every other accepted type by
            // CreateNonHtmlInfo, each from the full split including the type.
            if (fileType != FileTypeEnum.HTML)
            {
                commonFileInfoList = CommonTools.CreateNonHtmlInfo(splitPath, fileType);
            }
            else
            {//html
                commonFileInfoList = CommonTools.CreateHtmlInfo(splitPath, fileType);
            }

            if (commonFileInfoList.Count <= 0)
            {
                Logger.Warn("[ts] commonFileInfoList count is 0");
                return;
            }

            Logger.Warn("[ts] Start Add Item");
            //添加文件
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // sendDeviceType is read when the action runs, so a device-type message handled
                // before then decides the type used.
                DragEventControl.GetInstance().RevievedFileInfoToAddItem(commonFileInfoList, sendDeviceType);
            }));

        }

        public static IPCHelper GetInstance()
        {
            // Creates the instance on first call; later calls return the same object.
            if (instance == null)
            {
                instance = new IPCHelper();
            }
            return instance;
        }


        public string GetUserName()
        {
            // A string of MAX_PATH_LEN null characters serves as the buffer the native call writes
            // into.
            string userName = "".PadRight(MAX_PATH_LEN, '\0');
            GetCurrentUserName(userName, MAX_PATH_LEN);

            // Keeps the text up to the first null; if the native side fills all 1024 characters,
            // IndexOf returns -1 and Substring throws ArgumentOutOfRangeException.
            userName = userName.Substring(0, userName.IndexOf('\0'));
            return userName;
        }
        public string GetSaveFilePath()
        {
            // Same buffer scheme as GetUserName, here for the save directory.
            string savefile = "".PadRight(MAX_PATH_LEN, '\0');
            GetSaveFileDir(savefile, MAX_PATH_LEN);

            savefile = savefile.Substring(0, savefile.IndexOf('\0'));
            return savefile;
        }
        public string GetSaveDbPath()
        {
            // Same buffer scheme for the database directory; an empty string comes back when the
            // native side writes nothing.
            string savedb = "".PadRight(MAX_PATH_LEN, '\0');
            GetSaveDbDir(savedb, MAX_PATH_LEN);

            savedb = savedb.Substring(0, savedb.IndexOf('\0'));
            return savedb;
        }
    }
}
