/*
 * Finds, connects and sets up the one USB device at index iDev, and chooses the protocol and IC
 * handler routines that match the versions the device reports. system_init must run first. It
 * fills two dictionaries that map key strings to MainPortocol and MainICFuntion methods. It then
 * builds AutoSelectTable, whose rows pair a display name with a protocol key and a function key,
 * and copies the names into toolStrip_cb_AutoConnect.item by row index. LocalConnection enumerates
 * the device and reads its versions, which ReturnProtocolName turns into a DataTable filter; the
 * matching row goes to AssignProtocol, and the default row is used when nothing matches.
 * Connection state lives in static GBV fields and the static USBConnectTool, which a connect call
 * must create before DisConnection uses it.
 */
using System.Collections.Generic;
using System.Linq;
using MyTool;

using ThirdPartyTools;
using DrariTra;
using GlobeVariable;
using static DrariTra.USBHID;

using System;
using System.IO;
using System.Data;
using ITS_Studio;

namespace MelvaDor
{
    public class MainForm
    {
        /// <summary>
        /// Index of the one device this class drives. Every per-device lookup here (Globe_M,
        /// TPConsole_M, CDC_M, lsMain_USBDevInfo) uses it, so slot 0 must exist in each of them.
        /// </summary>
        public static readonly int iDev = 0;
        //------------------------------
        private MainICFuntion AssignMainICFuntion = new MainICFuntion(iDev);
        private MainOption AssignMainOption = new MainOption();
        /// <summary>
        /// Its methods are registered in Add_Protocol_Item under the five protocol keys and run
        /// first in AssignProtocol.
        /// </summary>
        private MainPortocol AssignMainPortocol = new MainPortocol(iDev);
        /// <summary>
        /// Loads its INI settings during system_init.
        /// </summary>
        public BridgeSetting fm_BridgeSetting = new BridgeSetting();
        /// <summary>
        /// Holds four string columns in ICTableColumn order and is filled by CreatAutoSelectTable.
        /// A row's position is the index that SelectedIndex and the item keys refer to.
        /// </summary>
        public DataTable AutoSelectTable = new DataTable();
        private string strSettingsINI = string.Concat(Directory.GetCurrentDirectory(), "\\Config\\Setting.ini");
        //----------TP Studio 搬過來-------
        public bool boRunningBLMode = false;
        /// <summary>
        /// Read by both connect methods for DEVICE_ID/VID.
        /// </summary>
        private INI_Tool MY_INI;
        /// <summary>
        /// Static and shared. LocalEnumDevice and LocalConnection each replace it, and it stays
        /// null until one of them runs, so DisConnection and the disconnect branch of
        /// Reset_ConnectionStatus need one of those calls first.
        /// </summary>
        public static USBConnect_forTinyTool USBConnectTool;

        /// <summary>
        /// The INI path is relative to the process's current directory at construction. The console
        /// is stored globally in GBV.myconsole, and every message printed by this class goes to it.
        /// </summary>
        public MainForm(MyTool.Console_Ctrl console)
        {
            string strINIPath = Directory.GetCurrentDirectory() + "\\Config\\Setting.ini";
            MY_INI = new INI_Tool(strINIPath);
            GBV.myconsole = console;
        }

        //-------TP_Studio.cs 搬過來的function，檢查版本-------
        private string ReturnProtocolName(out int[] _MCU_Ver, out int[] _Protocol_Ver)
        {
            // Index 0 of _Protocol_Ver is compared as the major number and index 1 as the minor,
            // matching the V{0}.{1}.{2} text printed for major 2.
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Get_KernelVersion(out _MCU_Ver);
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Get_ProtocolVersion(out _Protocol_Ver);

            // Starts from none so a branch that assigns nothing leaves none rather than the type
            // from an earlier connection.
            GBV.Globe_M[iDev].ProtocolType = GBV.Globe.enPROTOCOL.none;

            if (_Protocol_Ver[0] == 0x01)
            {
                // Major 1 splits on the minor number: 1.8.x and higher give V6, and 1.0.x through
                // 1.7.x give V3.
                if (_Protocol_Ver[1] > 0x07)
                {
                    GBV.Globe_M[iDev].ProtocolType = GBV.Globe.enPROTOCOL.V6;
                }
                else if (_Protocol_Ver[1] <= 0x07)
                {
                    GBV.Globe_M[iDev].ProtocolType = GBV.Globe.enPROTOCOL.V3;
                }
            }
            else if (_Protocol_Ver[0] == 0x02)
            {
                // Only logs. ProtocolType stays none, so the filter returned below names protocol
                // "none", no table row matches, and LocalConnection takes its no-match path.
                System.Console.WriteLine(string.Format("Not Support Protocol : V{0}.{1}.{2}", _Protocol_Ver[0], _Protocol_Ver[1], _Protocol_Ver[2]));
            }
            else
            {
                // Any other major number is compared with the numeric values of enPROTOCOL. A
                // match keeps that member and stops the loop; a loop with no match ends with none.
                foreach (int Value in System.Enum.GetValues(typeof(GBV.Globe.enPROTOCOL)))
                {
                    if (_Protocol_Ver[0].Equals(Value))
                    {
                        GBV.Globe_M[iDev].ProtocolType = (GBV.Globe.enPROTOCOL)System.Enum.Parse(typeof(GBV.Globe.enPROTOCOL), System.Enum.GetName(typeof(GBV.Globe.enPROTOCOL), Value));
                        break;
                    }
                    else
                    {
                        GBV.Globe_M[iDev].ProtocolType = GBV.Globe.enPROTOCOL.none;
                    }
                }
            }

            string InterFace = "";
            // Uses the type of enumerated entry iDev, so lsMain_USBDevInfo must already hold that
            // entry.
            switch (DrariTra.USBHID.lsMain_USBDevInfo[iDev].stDeviceType)
            {
                case DEV_INTERFACE_TYPE.USB_BRIDGE:
                    {
                        InterFace = "I2C";
                        string strBridgeVer = "";
                        GBV.Globe_M[iDev]._DeviceMain_.ReadBridgeVer(out strBridgeVer);
                        break;
                    }
                case DEV_INTERFACE_TYPE.HID_BL:
                case DEV_INTERFACE_TYPE.HID:
                    {
                        InterFace = "HID";
                        break;
                    }
                default:
                    InterFace = "ANY";
                    break;
            }

            // The result is a DataTable.Select filter, not a bare name. The MCU bytes go in
            // reverse index order, so _MCU_Ver {0x10, 0x25} with V3 over a USB bridge gives the
            // prefix followed by 2510_Protocol_V3_I2C, which is the form CreatAutoSelectTable
            // writes.
            return string.Format("UI_ShowName = 'IXBENIX{0:X02}{1:X02}_Protocol_{2}_{3}'", _MCU_Ver[1], _MCU_Ver[0], GBV.Globe_M[iDev].ProtocolType, InterFace);  //	UI_ShowName	Ex:IXBENIX2510_Protocol_V3_HID
        }

        #region Intial Functions and Region

        /// <summary>
        /// The order matters: both delegate dictionaries must exist before any AssignProtocol call,
        /// and item must exist before CreatAutoSelectTable adds to it. The method always returns
        /// true.
        /// </summary>
        public bool system_init()
        {

            GBV.InitMultiDevice();
            Add_Protocol_Item();            //加入自動填值功能的協定選項
            Add_MainFunc_Item();            //加入自動填值功能的修改時序選項
            // toolStrip_cb_AutoConnect is a struct field, so this assignment and later
            // SelectedIndex writes change the stored value directly.
            toolStrip_cb_AutoConnect.item = new Dictionary<int, string>();
            CreatAutoSelectTable();         //創建自動填值表單
            fm_BridgeSetting.Load_INI_Settings();

            return true;
        }
        #endregion
        #region == Event Function ==

        /// <summary>
        /// Holds the selection state: item maps a row position in AutoSelectTable to its
        /// UI_ShowName, and SelectedIndex names the chosen row, with -1 meaning none.
        /// </summary>
        public struct _toolStrip_cb_AutoConnect
        {
            public int SelectedIndex;
            public Dictionary<int, string> item;
        }

        public _toolStrip_cb_AutoConnect toolStrip_cb_AutoConnect;

        /// <summary>
        /// Applies the chosen row, then derives the IC type from its name. SelectedIndex must be a
        /// key of item (0 to row count − 1), or the dictionary lookup throws KeyNotFoundException.
        /// </summary>
        public void toolStripCB_ICNumber_SelectedIndexChanged()
        {
            // Display names are unique per row, so this filter returns exactly the chosen row.
            DataRow[] TargetRow = AutoSelectTable.Select(string.Format("{0} = '{1}'",
                ICTableColumn.UI_ShowName,
                toolStrip_cb_AutoConnect.item[toolStrip_cb_AutoConnect.SelectedIndex].ToString()));
            AssignProtocol(TargetRow);

            GBV.Globe.NowSelectedProtocol = string.Format("{0}", toolStrip_cb_AutoConnect.item[toolStrip_cb_AutoConnect.SelectedIndex].ToString());
            if (GBV.Globe.NowSelectedProtocol.Contains("Default"))
            {
                GBV.Globe.strICType = "Default";
            }
            else
            {
                // The first 11 characters are the seven-character prefix plus the four-digit IC
                // number. Both rows of one IC (V3 and V6) therefore give the same strICType.
                GBV.Globe.strICType = toolStrip_cb_AutoConnect.item[toolStrip_cb_AutoConnect.SelectedIndex].Substring(0, 11);
            }

            if (GBV.Globe.strICType.Replace("IXBENIX", "") != "Default")
            {
                // The digits are parsed as hex, so 2312 becomes 0x2312 = 8978 and 2510 becomes
                // 9488. The default case skips parsing because "Default" is not hex and sets 0
                // instead.
                GBV.Globe.iICType = System.Convert.ToInt32(GBV.Globe.strICType.Replace("IXBENIX", ""), 16);
            }
            else
            {
                GBV.Globe.iICType = 0;
            }

        }
        #endregion
        //TP Studio 搬過來的 function
        #region == Action Event Function ==
        private bool vbResetAllToolsStatus()
        {
            // Changes the flags only while a run is active. The method returns true either way.
            if (GBV.Console.bRunningStatus == true)
            {
                GBV.Console.bRunningStatus = false;
                GBV.Globe_M[iDev].bReadThread_En = false; ;// USB讀取需要停止,不然傳送資料回傳會讀錯
            }

            return true;
        }
        /// <summary>
        /// Only Disconnect, DeviceRemove and Connected change anything. Any other status leaves the
        /// connection flags as they are.
        /// </summary>
        private void Reset_ConnectionStatus(GBV.TPStudio.DevStatus ToolStyle)
        {
            switch (ToolStyle)
            {
                case GBV.TPStudio.DevStatus.Disconnect:
                case GBV.TPStudio.DevStatus.DeviceRemove:
                    {
                        vbResetAllToolsStatus();
                        GBV.Globe.boConnectStatus = false;
                        // Throws NullReferenceException if no connect call has created
                        // USBConnectTool yet.
                        USBConnectTool.vbStopUSBMonitor();
                        break;
                    }

                case GBV.TPStudio.DevStatus.Connected:
                    {
                        GBV.Globe.boConnectStatus = true;
                        break;
                    }
            }
        }
        #endregion
        #region == 功能函式集合 ==
        /// <summary>
        /// Each firmware version number is formatted as two-digit hex and joined with dots, so {1,
        /// 2, 10} becomes 0x01.0x02.0x0A. It prints in green, sets the colour to white rather than
        /// the previous colour, and then adds the bare string as text.
        /// </summary>
        public void ReadICFWVersion()
        {
            int[] _FWVer;
            GBV.Globe_M[iDev]._Protocol_.Get_FirmwareVersion(out _FWVer);
            string strICVer = string.Join(".", _FWVer.Select(x => string.Format("0x{0:X02}", x)).ToArray());

            Console.ForegroundColor = ConsoleColor.Green;
            GBV.myconsole.Write("\nIC FWVersion ：" + strICVer.ToString() + "\n\n");
            Console.ForegroundColor = ConsoleColor.White;

            GBV.myconsole.AddText(strICVer.ToString());
        }

        /// <summary>
        /// Returns the raw array without printing.
        /// </summary>
        public void ReadICFWVer(out int[] returnData)
        {
            GBV.Globe_M[iDev]._Protocol_.Get_FirmwareVersion(out returnData);
        }

        /// <summary>
        /// The result reaches the caller only through the passed object, whose array is replaced.
        /// </summary>
        public void ReadICFWVer(SubFunc.IXBENIXDevInfo IXBENIX_DevInfo)
        {
            int[] _FWVer;
            GBV.Globe_M[iDev]._Protocol_.Get_FirmwareVersion(out _FWVer);
            IXBENIX_DevInfo.IXBENIX_FWVer = _FWVer;
        }

        /// <summary>
        /// Same query as the parameterless overload, returned through an out value.
        /// </summary>
        public void ReadDevMode(out int returnValue)
        {
            GBV.Globe_M[iDev]._Protocol_.Get_FWMode_Check(out returnValue);
        }
        public int ReadDevMode()
        {
            int returnValue = -1;
            GBV.Globe_M[iDev]._Protocol_.Get_FWMode_Check(out returnValue);
            return returnValue;
        }

        /// <summary>
        /// Same formatting and green output as ReadICFWVersion, but it returns the string and does
        /// not call AddText.
        /// </summary>
        public string strReadICFWVer()
        {
            int[] _FWVer;
            GBV.Globe_M[iDev]._Protocol_.Get_FirmwareVersion(out _FWVer);
            string strICVer = string.Join(".", _FWVer.Select(x => string.Format("0x{0:X02}", x)).ToArray());
            Console.ForegroundColor = ConsoleColor.Green;
            GBV.myconsole.Write("\nIC FWVersion ：" + strICVer.ToString() + "\n\n");
            Console.ForegroundColor = ConsoleColor.White;
            return strICVer;
        }

        public string strReadDevMode()
        {
            string strMode = "";
            GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GBV.TPStudio.FW_MODE.AP_MODE);
            // Reads the shared NowDeviceFW_Mode after the call rather than a return value, so any
            // mode other than AP_MODE, including UNKNOW_MODE, is reported as BLMode.
            if (GBV.TPStudio.NowDeviceFW_Mode == GBV.TPStudio.FW_MODE.AP_MODE)
            {
                strMode = "APMode";
            }
            else
            {
                strMode = "BLMode";
            }
            return strMode;
        }

        /// <summary>
        /// Clears both message buffers before the query so the printed info message holds only this
        /// call's output. On failure it marks the mode unknown and the device disconnected. Unlike
        /// LocalConnection, it leaves the selection and the USB monitor alone.
        /// </summary>
        public void ShowICInformation()
        {
            bool boResult = true;
            string strICInfoMessage = "";
            {
                GBV.TPConsole_M[iDev].strInforMessage = "";
                GBV.TPConsole_M[iDev].strErrorMessage = "";
                boResult = GBV.Globe_M[iDev]._DeviceMain_.Get_IC_Information(false, ref strICInfoMessage);
                GBV.myconsole.Write(strICInfoMessage);
                GBV.myconsole.Write(GBV.TPConsole_M[iDev].strInforMessage);
            }

            if (boResult == false)
            {
                GBV.TPStudio.NowDeviceFW_Mode = GBV.TPStudio.FW_MODE.UNKNOW_MODE;
                GBV.TPStudio.NowDevStatus = GBV.TPStudio.DevStatus.Disconnect;
                GBV.Globe.boConnectStatus = false;
            }
            else
            {
                GBV.TPStudio.NowDevStatus = GBV.TPStudio.DevStatus.Connected;
            }
        }
        /// <summary>
        /// Same query and status handling as ShowICInformation, but the text goes through AddText
        /// after a leading CRLF instead of Write.
        /// </summary>
        public void ShowICInformation_ToLog()
        {
            bool boResult = true;
            string strICInfoMessage = "";
            {
                GBV.TPConsole_M[iDev].strInforMessage = "";
                GBV.TPConsole_M[iDev].strErrorMessage = "";
                boResult = GBV.Globe_M[iDev]._DeviceMain_.Get_IC_Information(false, ref strICInfoMessage);
                GBV.myconsole.AddText("\r\n");
                GBV.myconsole.AddText(strICInfoMessage);
                GBV.myconsole.AddText(GBV.TPConsole_M[iDev].strInforMessage);
            }

            if (boResult == false)
            {
                GBV.TPStudio.NowDeviceFW_Mode = GBV.TPStudio.FW_MODE.UNKNOW_MODE;
                GBV.TPStudio.NowDevStatus = GBV.TPStudio.DevStatus.Disconnect;
                GBV.Globe.boConnectStatus = false;
            }
            else
            {
                GBV.TPStudio.NowDevStatus = GBV.TPStudio.DevStatus.Connected;
            }
        }
        #endregion
        #region == USB功能 ==
        /// <summary>
        /// Enumerates and reopens the device without protocol detection: it never consults
        /// AutoSelectTable or changes SelectedIndex. It returns false only when EnumDevice reports
        /// no device, and true otherwise.
        /// </summary>
        public bool LocalEnumDevice()
        {
            bool boResult = true;
            GBV.TPStudio.Domin_Selected = GBV.TPStudio.DominInterface.Local;
            GBV.CDC_M[iDev].CDC_Decode_Type.bMutualRawDataIn = false;
            GBV.CDC_M[iDev].CDC_Decode_Type.bSelfRawDataIn = false;

            // The VID list holds the fixed 0x222A and the INI value, which is hex text defaulting
            // to 222A, so by default both entries are equal. A value that is not hex or exceeds
            // FFFF makes Convert.ToUInt16 throw.
            string vid_string = MY_INI.IniReadValue("DEVICE_ID", "VID", "222A");
            ushort vid_ushort = Convert.ToUInt16(vid_string, 16);
            DrariTra.USBHID.ushrVIDSelect = new ushort[2] { 0x222A, vid_ushort };

            // Made before the device check, as LocalConnection does, so DisConnection has it after a failed enumeration.
            USBConnectTool = new USBConnect_forTinyTool(iDev);

            // Any nonzero count passes here, unlike LocalConnection, which demands exactly one
            // device.
            if (DrariTra.USBHID.EnumDevice() == 0) return false;

            DrariTra.USBHID.NewMainDevInfoBuff();

            // Stops the monitor and the read thread, waits 100 ms, and then reopens reading on the
            // newly enumerated entry.
            USBConnectTool.vbStopUSBMonitor();

            GBV.Globe_M[iDev]._Protocol_.LeaveReadThread(true);
            MyTool.Tool.Delay_ms(100);
            USBConnectTool.vfOpenReadMonitor();

            // The bridge setup applies only to the USB bridge interface. HID devices skip it.
            if (DrariTra.USBHID.lsMain_USBDevInfo[iDev].stDeviceType == DrariTra.USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
            {
                GBV.Globe_M[iDev]._DeviceMain_.BridgeSettingInit();
            }
            // Protocol init runs last, after the read monitor is open again.
            GBV.Globe_M[iDev]._Protocol_.vfProtocolInit();

            return boResult;
        }
        /// <summary>
        /// Returns false only when enumeration does not find exactly one device or leaves the
        /// device list empty. Every later outcome returns true, including no matching protocol or a
        /// failed IC query. The real result is in NowDevStatus, boConnectStatus and SelectedIndex,
        /// which is -1 when no protocol matched.
        /// </summary>
        public bool LocalConnection()
        {
            GBV.TPStudio.Domin_Selected = GBV.TPStudio.DominInterface.Local;
            bool boResult = true;
            string strICInfoMessage = "";
            // Created before enumeration, as in LocalEnumDevice, so later teardown calls find an
            // instance.
            USBConnectTool = new USBConnect_forTinyTool(iDev);
            string vid_string = MY_INI.IniReadValue("DEVICE_ID", "VID", "222A");
            ushort vid_ushort = Convert.ToUInt16(vid_string, 16);
            DrariTra.USBHID.ushrVIDSelect = new ushort[2] { 0x222A, vid_ushort };
            GBV.Globe.iNowDeviceCnts = DrariTra.USBHID.EnumDevice();
            // Exactly one device is required: 0 or 2 or more print a warning and return false.
            if (GBV.Globe.iNowDeviceCnts == 1)
            {
                DrariTra.USBHID.NewMainDevInfoBuff();
            }
            else
            {
                GBV.myconsole.Write("Waring: Find {0} devices\n", GBV.Globe.iNowDeviceCnts);
                return false;
            }

            string strInterFace = "ANY";
            // Guards the lsMain_USBDevInfo[iDev] lookups that follow.
            if (DrariTra.USBHID.lsMain_USBDevInfo.Count == 0)
            {
                GBV.Globe.iNowDeviceCnts = 0;
                GBV.myconsole.Write("Waring: lsMain_USBDevInfo.Count == 0\n");
                return false;
            }
            if (DrariTra.USBHID.lsMain_USBDevInfo[iDev].stDeviceType == DrariTra.USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
            {
                GBV.Globe_M[iDev]._DeviceMain_.BridgeSettingInit();
            }

            DataRow[] TargetRow;
            // Row 0 is the default row, which CreatAutoSelectTable builds first, so both 0 and -1
            // count as having no specific IC chosen. The default row's handlers are applied, and
            // reading is stopped, before the version reads below.
            if (toolStrip_cb_AutoConnect.SelectedIndex <= 0)
            {
                TargetRow = AutoSelectTable.Select("UI_ShowName = 'IXBENIXDefault_Protocol_DEF_ANY'");
                // IndexOf finds the default row, so SelectedIndex becomes 0.
                toolStrip_cb_AutoConnect.SelectedIndex = AutoSelectTable.Rows.IndexOf(TargetRow[0]);
                toolStripCB_ICNumber_SelectedIndexChanged();
                USBConnectTool.vbStopUSBMonitor();
                GBV.Globe_M[iDev]._Protocol_.LeaveReadThread(true);
            }

            // Reading must be reopened after the 100 ms pause because ReturnProtocolName queries
            // the device next.
            MyTool.Tool.Delay_ms(100);
            USBConnectTool.vfOpenReadMonitor();
            int[] _MCU_Ver;
            int[] _Protocol_Ver;
            string strProtocolKey = ReturnProtocolName(out _MCU_Ver, out _Protocol_Ver);

            // Finds no rows when ProtocolType is none (for example major 2) or when the MCU number
            // is not in the IC enum.
            DataRow[] ProtocolItem = AutoSelectTable.Select(strProtocolKey);
            if (ProtocolItem.Count() != 0)
                AssignProtocol(ProtocolItem);

            // With no match, it stops reading, disconnects a bridge, clears the selection to -1
            // and reinitializes the protocol. Connection status fields are not changed on this
            // path.
            if (ProtocolItem.Count() == 0)
            {
                string strMessage = string.Format("MCU:{1:X2}{0:X2}\nProtocol:V{2:X2}.{3:X2}.{4:X2}\nInterFace:{5}", _MCU_Ver[0], _MCU_Ver[1], _Protocol_Ver[0], _Protocol_Ver[1], _Protocol_Ver[2], strInterFace);

                ProtocolItem = AutoSelectTable.Select(string.Format("UI_ShowName = 'IXBENIXDefault_Protocol_DEF_ANY'"));
                USBConnectTool.vbStopUSBMonitor();
                GBV.Globe_M[iDev]._Protocol_.LeaveReadThread(false);

                // Checks the device list again before indexing it for the bridge check.
                if (DrariTra.USBHID.lsMain_USBDevInfo.Count != 0)
                {
                    if (DrariTra.USBHID.lsMain_USBDevInfo[iDev].stDeviceType == DrariTra.USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
                    {
                        GBV.Globe_M[iDev]._DeviceMain_.vbDisConnect();
                    }
                }

                // -1 makes the next LocalConnection take the default-row path at the top again.
                toolStrip_cb_AutoConnect.SelectedIndex = -1;
                GBV.Globe_M[iDev]._Protocol_.vfProtocolInit();
                Console.WriteLine(string.Format("Not found match protocol!\n"));
            }
            else
            {
                // If the matched row differs from the current selection, reading is stopped while
                // SelectedIndex changes and then reopened. The handlers were already applied
                // above.
                int index = AutoSelectTable.Rows.IndexOf(ProtocolItem[0]);
                if (toolStrip_cb_AutoConnect.SelectedIndex != index)
                {
                    USBConnectTool.vbStopUSBMonitor();
                    GBV.Globe_M[iDev]._Protocol_.LeaveReadThread(false);
                    toolStrip_cb_AutoConnect.SelectedIndex = index;
                    USBConnectTool.vfOpenReadMonitor();
                }

                boRunningBLMode = false;

                // Any mode other than AP_MODE counts as bootloader mode for boRunningBLMode.
                if (GBV.Globe_M[iDev]._DeviceMain_.GetDevMode() != GBV.TPStudio.FW_MODE.AP_MODE)
                {
                    boRunningBLMode = true;
                }

                {
                    GBV.TPConsole_M[iDev].strInforMessage = "";
                    GBV.TPConsole_M[iDev].strErrorMessage = "";
                    boResult = GBV.Globe_M[iDev]._DeviceMain_.Get_IC_Information(false, ref strICInfoMessage);

                    GBV.myconsole.Write(strICInfoMessage);
                }

                // On failure, SelectedIndex points at the default row (index 0) without calling
                // toolStripCB_ICNumber_SelectedIndexChanged, so the handlers of the detected row
                // stay assigned.
                if (boResult == false)
                {
                    GBV.TPStudio.NowDeviceFW_Mode = GBV.TPStudio.FW_MODE.UNKNOW_MODE;
                    GBV.TPStudio.NowDevStatus = GBV.TPStudio.DevStatus.Disconnect;
                    TargetRow = AutoSelectTable.Select(string.Format("{0} = 'IXBENIXDefault_Protocol_DEF_ANY'",
                        ICTableColumn.UI_ShowName.ToString()));
                    toolStrip_cb_AutoConnect.SelectedIndex = AutoSelectTable.Rows.IndexOf(TargetRow[0]);
                    GBV.Globe.boConnectStatus = false;
                }
                else
                {
                    GBV.TPStudio.NowDevStatus = GBV.TPStudio.DevStatus.Connected;
                    GBV.TPStudio.Domin_Selected = GBV.TPStudio.DominInterface.Local;
                }

                // Connected only sets boConnectStatus. Disconnect also clears the running flags
                // and stops the USB monitor.
                Reset_ConnectionStatus(GBV.TPStudio.NowDevStatus);
            }

            return true;
        }
        /// <summary>
        /// Tears down in a fixed order: device disconnect, count and status reset, monitor stop,
        /// read-thread exit, and the device list marked as empty. The later steps run whatever
        /// vbDisConnect returns, and that result is the return value.
        /// </summary>
        public bool DisConnection()
        {
            bool boResult = true;
            MyTool.Tool.Delay_ms(10);
            boResult = GBV.Globe_M[iDev]._DeviceMain_.vbDisConnect();
            GBV.Globe.iNowDeviceCnts = 0;
            GBV.TPStudio.NowDevStatus = GBV.TPStudio.DevStatus.Disconnect;
            // Needs USBConnectTool from an earlier connect call.
            USBConnectTool.vbStopUSBMonitor();
            GBV.Globe_M[iDev]._Protocol_.LeaveReadThread(true);
            DrariTra.USBHID.SyncMainDevInfoBuff(DrariTra.USBHID.DevSyncStatus.NoDevice);

            return boResult;
        }
        #endregion
        #region == AssignProtocol ==
        /// <summary>
        /// Maps the five protocol keys, which are the member names of enum_Protocol_Name, to
        /// MainPortocol methods. These are the same strings CreatAutoSelectTable writes into the
        /// Protocol column. Dictionary.Add throws on a repeated key, so a new entry needs a new
        /// key.
        /// </summary>
        private void Add_Protocol_Item()
        {
            delProtocol = new Dictionary<string, delProtocolFunc>();

            delProtocol.Add(IC_PROTOCOL_FUN.Protocol_DEF_ANY._ProtocolKey, AssignMainPortocol.vfProtocol_DEF_ANY);
            delProtocol.Add(IC_PROTOCOL_FUN.Protocol_V6_HID._ProtocolKey, AssignMainPortocol.vfProtocol_V6_HID);
            delProtocol.Add(IC_PROTOCOL_FUN.Protocol_V6_I2C._ProtocolKey, AssignMainPortocol.vfProtocol_V6_I2C);
            delProtocol.Add(IC_PROTOCOL_FUN.Protocol_V3_HID._ProtocolKey, AssignMainPortocol.vfProtocol_V3_HID);
            delProtocol.Add(IC_PROTOCOL_FUN.Protocol_V3_I2C._ProtocolKey, AssignMainPortocol.vfProtocol_V3_I2C);
        }


        /// <summary>
        /// Registers one key per enum_IC_Name member (29 in all), each "_MainFunction_" followed by
        /// the IC name, which is the same text as the table's MainFunction column, so every row
        /// finds a handler. The default, 2312, 2315, 2510, 2511, 2712 and 2326 have their own
        /// methods.
        /// </summary>
        private void Add_MainFunc_Item()
        {
            delMainFuntion = new Dictionary<string, delICFuntion>();

            delMainFuntion.Add(IC_PROTOCOL_FUN._ANY_Default._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIXDefault_ANY);

            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2312._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2312_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2312._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2312_I2C);

            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2315._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2315_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2315._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2315_I2C);

            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2510._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2510_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2510._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2510_I2C);

            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2511._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2511_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2511._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2511_I2C);

            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2712._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2712_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2712._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2712_I2C);

            // 2316, 2322, 2323, 2520, 2130, 2131, 2132 and 2521 share the generic V6 HID and I2C
            // handlers.
            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2316._FunctionKey, AssignMainICFuntion._MainFunction_V6_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2316._FunctionKey, AssignMainICFuntion._MainFunction_V6_I2C);

            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2322._FunctionKey, AssignMainICFuntion._MainFunction_V6_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2322._FunctionKey, AssignMainICFuntion._MainFunction_V6_I2C);

            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2323._FunctionKey, AssignMainICFuntion._MainFunction_V6_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2323._FunctionKey, AssignMainICFuntion._MainFunction_V6_I2C);

            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2520._FunctionKey, AssignMainICFuntion._MainFunction_V6_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2520._FunctionKey, AssignMainICFuntion._MainFunction_V6_I2C);

            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2326._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2326_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2326._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2326_I2C);

            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2130._FunctionKey, AssignMainICFuntion._MainFunction_V6_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2130._FunctionKey, AssignMainICFuntion._MainFunction_V6_I2C);

            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2131._FunctionKey, AssignMainICFuntion._MainFunction_V6_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2131._FunctionKey, AssignMainICFuntion._MainFunction_V6_I2C);

            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2132._FunctionKey, AssignMainICFuntion._MainFunction_V6_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2132._FunctionKey, AssignMainICFuntion._MainFunction_V6_I2C);

            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2521._FunctionKey, AssignMainICFuntion._MainFunction_V6_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2521._FunctionKey, AssignMainICFuntion._MainFunction_V6_I2C);
        }


        private delegate void ModeSelectFun();
        private delegate void delSpecialfm_Close();
        public delegate void delProtocolFunc();
        /// <summary>
        /// Null until system_init runs Add_Protocol_Item, so calling AssignProtocol earlier throws.
        /// </summary>
        public Dictionary<string, delProtocolFunc> delProtocol;
        public Dictionary<string, delICFuntion> delMainFuntion;
        public delegate void delICOption();
        public delegate void delICFuntion();

        //------------------Talling for AuotSelectFuntion-----------------
        private void AssignProtocol(DataRow[] ProtocolItem)
        {
            // Reads only the first row, so the caller must pass at least one row. Columns are
            // indexed by position, which relies on ICTableColumn's numbers matching the order the
            // columns were added. The protocol handler runs before the IC handler, and a key
            // missing from either dictionary is skipped without error.
            string strKey = ProtocolItem[0][2].ToString();              //Protocol                     => _Protocol_V3_HID
            if (delProtocol.ContainsKey(strKey))
            {
                delProtocol[strKey]();
            }

            strKey = ProtocolItem[0][3].ToString();                     //MainFunction                 => _MainFunction_IXBENIX2312_I2C
            if (delMainFuntion.ContainsKey(strKey))
            {
                delMainFuntion[strKey]();
            }

            strKey = ProtocolItem[0][1].ToString();                     //IC_Name                      => IXBENIX2312_I2C
            // Protocol init runs after both handlers are assigned, then the shared init flag is
            // set.
            GBV.Globe_M[iDev]._Protocol_.vfProtocolInit();
            GBV.Globe.bofmInitStatus = true;
        }

        /// <summary>
        /// Each value equals the position of its column in AutoSelectTable, and ToString gives the
        /// column name, so code can use either form.
        /// </summary>
        public enum ICTableColumn
        {
            UI_ShowName = 0,
            IC_Name = 1,
            Protocol = 2,
            MainFunction = 3
        }


        //-----
        private void CreatAutoSelectTable()
        {
            // Clears only the columns.
            if (AutoSelectTable.Columns.Count != 0)
                AutoSelectTable.Columns.Clear();

            AutoSelectTable.Columns.Add(ICTableColumn.UI_ShowName.ToString(), Type.GetType("System.String"));
            AutoSelectTable.Columns.Add(ICTableColumn.IC_Name.ToString(), Type.GetType("System.String"));
            AutoSelectTable.Columns.Add(ICTableColumn.Protocol.ToString(), Type.GetType("System.String"));
            AutoSelectTable.Columns.Add(ICTableColumn.MainFunction.ToString(), Type.GetType("System.String"));

            string strICName = "";
            string strProtocol = "";
            string strSubStr = "";

            // Pairs every IC name with every protocol name and then filters the pairs. The default
            // IC keeps only protocols without "V", which means DEF_ANY; other ICs keep only those
            // with "V". The IC's last four characters (_HID, _I2C or _ANY) must also appear in the
            // protocol name. Each IC therefore gets a V3 row and a V6 row for its interface: 1 +
            // 28 × 2 = 57 rows, default first.
            foreach (IC_PROTOCOL_FUN.enum_IC_Name enumIC in (IC_PROTOCOL_FUN.enum_IC_Name[])System.Enum.GetValues(typeof(IC_PROTOCOL_FUN.enum_IC_Name)))
            {
                strICName = ((object)enumIC).ToString();

                foreach (IC_PROTOCOL_FUN.enum_Protocol_Name enumProtocol in (IC_PROTOCOL_FUN.enum_Protocol_Name[])System.Enum.GetValues(typeof(IC_PROTOCOL_FUN.enum_Protocol_Name)))
                {
                    strProtocol = "";
                    strProtocol = ((object)enumProtocol).ToString();

                    if (strICName.Contains("Default"))
                    {
                        if (strProtocol.Contains("V"))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (!strProtocol.Contains("V"))
                        {
                            continue;
                        }
                    }

                    // For an IC ending 2312_HID the suffix is _HID. The display name drops it and
                    // appends the protocol, giving the prefix with 2312_Protocol_V3_HID and
                    // 2312_Protocol_V6_HID. The default IC yields the Default_Protocol_DEF_ANY row
                    // that LocalConnection looks up by literal name.
                    strSubStr = strICName.Substring(strICName.Length - 4, 4);
                    if (!strProtocol.Contains(strSubStr))
                    {
                        continue;
                    }

                    // The MainFunction value depends only on the IC name, so both rows of one IC
                    // share an IC handler and differ only in protocol.
                    AutoSelectTable.Rows.Add(new object[] {
                        string.Format("{0}{1}", strICName.Replace(strSubStr,""), strProtocol),
                        strICName,
                        strProtocol,
                        string.Format("_MainFunction_{0}", strICName)
                    });

                }
            }

            // Keys count up in row order, so item keys, Rows.IndexOf results and SelectedIndex all
            // refer to the same rows.
            int i = 0;
            foreach (DataRow row in AutoSelectTable.Rows)
            {
                toolStrip_cb_AutoConnect.item.Add(i++, row["UI_ShowName"].ToString());
            }
            // Starts with nothing selected, so the first LocalConnection applies the default row.
            toolStrip_cb_AutoConnect.SelectedIndex = -1;
        }

        /// <summary>
        /// Holds key strings. Private constructors mean only the static instances below exist. IC
        /// instances carry an IC key, a protocol key, and "_MainFunction_" plus the IC name;
        /// protocol-only instances set just _ProtocolKey and leave the other two null. The protocol
        /// paired in each IC instance does not affect AutoSelectTable, which is built from the two
        /// enums.
        /// </summary>
        public sealed class IC_PROTOCOL_FUN
        {
            /// <summary>
            /// These member names are what the table stores. Each must end in _HID, _I2C or _ANY
            /// for CreatAutoSelectTable's suffix match, and the non-default names need four digits
            /// after the seven-character prefix for the IC type parse.
            /// </summary>
            public enum enum_IC_Name
            {
                IXBENIXDefault_ANY = 0x0,
                IXBENIX2312_HID = 0x1,
                IXBENIX2312_I2C = 0x2,
                IXBENIX2315_HID = 0x3,
                IXBENIX2315_I2C = 0x4,
                IXBENIX2510_HID = 0x5,
                IXBENIX2510_I2C = 0x6,
                IXBENIX2511_HID = 0x7,
                IXBENIX2511_I2C = 0x8,
                IXBENIX2712_HID = 0x9,
                IXBENIX2712_I2C = 0xa,
                IXBENIX2130_HID = 0xb,
                IXBENIX2130_I2C = 0xc,
                IXBENIX2131_HID = 0xd,
                IXBENIX2131_I2C = 0xe,
                IXBENIX2132_HID = 0xf,
                IXBENIX2132_I2C = 0x10,
                IXBENIX2316_HID = 0x11,
                IXBENIX2316_I2C = 0x12,
                IXBENIX2322_HID = 0x13,
                IXBENIX2322_I2C = 0x14,
                IXBENIX2323_HID = 0x15,
                IXBENIX2323_I2C = 0x16,
                IXBENIX2326_HID = 0x17,
                IXBENIX2326_I2C = 0x18,
                IXBENIX2520_HID = 0x19,
                IXBENIX2520_I2C = 0x1a,
                IXBENIX2521_HID = 0x1b,
                IXBENIX2521_I2C = 0x1c
            }

            /// <summary>
            /// Names containing "V" mark versioned protocols, and the last part must match an IC
            /// suffix for the pair to reach the table.
            /// </summary>
            public enum enum_Protocol_Name
            {
                _Protocol_DEF_ANY = 0x0,
                _Protocol_V3_HID = 0x1,
                _Protocol_V3_I2C = 0x2,
                _Protocol_V6_HID = 0x3,
                _Protocol_V6_I2C = 0x4
            }


            /// <summary>
            /// Only strArr[0] is used as the protocol, and any further arguments are ignored. Every
            /// call here passes exactly one.
            /// </summary>
            private IC_PROTOCOL_FUN(object IC_Name, params object[] strArr)
            {

                _IC_Key = IC_Name.ToString();
                _ProtocolKey = strArr[0].ToString();
                _FunctionKey = string.Format("_MainFunction_{0}", IC_Name.ToString());
            }

            /// <summary>
            /// Used for the protocol-only instances, whose _IC_Key and _FunctionKey stay null.
            /// </summary>
            private IC_PROTOCOL_FUN(object inValue)
            {
                _ProtocolKey = inValue.ToString();
            }

            public string _FunctionKey { get; private set; }
            public string _IC_Key { get; private set; }
            public string _ProtocolKey { get; private set; }



            /// <summary>
            /// Its _FunctionKey is "_MainFunction_" plus the default IC name, the key
            /// Add_MainFunc_Item registers for the default handler.
            /// </summary>
            public static readonly IC_PROTOCOL_FUN _ANY_Default = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIXDefault_ANY, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_DEF_ANY);
            public static readonly IC_PROTOCOL_FUN _I2C_2312 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2312_I2C, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V3_I2C);
            public static readonly IC_PROTOCOL_FUN _HID_2312 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2312_HID, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V3_HID);
            public static readonly IC_PROTOCOL_FUN _I2C_2315 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2315_I2C, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V3_I2C);
            public static readonly IC_PROTOCOL_FUN _HID_2315 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2315_HID, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V3_HID);
            public static readonly IC_PROTOCOL_FUN _I2C_2510 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2510_I2C, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V3_I2C);
            public static readonly IC_PROTOCOL_FUN _HID_2510 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2510_HID, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V3_HID);
            public static readonly IC_PROTOCOL_FUN _I2C_2511 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2511_I2C, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V3_I2C);
            public static readonly IC_PROTOCOL_FUN _HID_2511 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2511_HID, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V3_HID);
            public static readonly IC_PROTOCOL_FUN _I2C_2712 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2712_I2C, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V3_I2C);
            public static readonly IC_PROTOCOL_FUN _HID_2712 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2712_HID, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V3_HID);
            public static readonly IC_PROTOCOL_FUN _I2C_2520 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2520_I2C, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V6_I2C);
            public static readonly IC_PROTOCOL_FUN _HID_2520 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2520_HID, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V6_HID);
            public static readonly IC_PROTOCOL_FUN _I2C_2316 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2316_I2C, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V6_I2C);
            public static readonly IC_PROTOCOL_FUN _HID_2316 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2316_HID, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V6_HID);
            public static readonly IC_PROTOCOL_FUN _I2C_2322 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2322_I2C, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V6_I2C);
            public static readonly IC_PROTOCOL_FUN _HID_2322 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2322_HID, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V6_HID);
            public static readonly IC_PROTOCOL_FUN _I2C_2323 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2323_I2C, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V6_I2C);
            public static readonly IC_PROTOCOL_FUN _HID_2323 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2323_HID, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V6_HID);
            public static readonly IC_PROTOCOL_FUN _HID_2326 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2326_HID, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V6_HID);
            public static readonly IC_PROTOCOL_FUN _I2C_2326 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2326_I2C, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V6_I2C);
            public static readonly IC_PROTOCOL_FUN _I2C_2130 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2130_I2C, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V6_I2C);
            public static readonly IC_PROTOCOL_FUN _HID_2130 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2130_HID, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V6_HID);
            public static readonly IC_PROTOCOL_FUN _I2C_2131 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2131_I2C, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V6_I2C);
            public static readonly IC_PROTOCOL_FUN _HID_2131 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2131_HID, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V6_HID);
            public static readonly IC_PROTOCOL_FUN _I2C_2132 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2132_I2C, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V6_I2C);
            public static readonly IC_PROTOCOL_FUN _HID_2132 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2132_HID, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V6_HID);
            public static readonly IC_PROTOCOL_FUN _I2C_2521 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2521_I2C, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V6_I2C);
            public static readonly IC_PROTOCOL_FUN _HID_2521 = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_IC_Name.IXBENIX2521_HID, IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V6_HID);
            /// <summary>
            /// These protocol-only instances supply the keys Add_Protocol_Item registers.
            /// </summary>
            public static readonly IC_PROTOCOL_FUN Protocol_DEF_ANY = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_DEF_ANY);
            public static readonly IC_PROTOCOL_FUN Protocol_V3_HID = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V3_HID);
            public static readonly IC_PROTOCOL_FUN Protocol_V3_I2C = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V3_I2C);
            public static readonly IC_PROTOCOL_FUN Protocol_V6_HID = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V6_HID);
            public static readonly IC_PROTOCOL_FUN Protocol_V6_I2C = new IC_PROTOCOL_FUN(IC_PROTOCOL_FUN.enum_Protocol_Name._Protocol_V6_I2C);
        }

        #endregion

        /// <summary>
        /// Sends the soft reset through the protocol object currently assigned to device iDev.
        /// </summary>
        public void soft_reset()
        {
            GBV.Globe_M[iDev]._Protocol_.SetSoftReset();
        }
    }
}
