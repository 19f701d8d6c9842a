/*
 * Drives one USB-attached touch IC at device index iDev through the shared GBV globals:
 * enumerating and connecting it, picking its protocol, reading firmware version and mode, showing
 * IC information, and disconnecting. system_init builds two delegate dictionaries, one keyed by
 * protocol name and one by main-function name, then fills AutoSelectTable with the allowed
 * IC/protocol pairings and copies their show names into the toolStrip_cb_AutoConnect index map.
 * During connection, ReturnProtocolName reads the device's protocol version and builds a show-name
 * filter, and the matching row goes to AssignProtocol, which runs that row's two delegates and
 * re-initialises the protocol. Several reads switch the touch mode to I2C_NO_HID, make the call,
 * switch back to IXBENIX_MP_HID and then stop the read monitor. system_init must run before the
 * connection methods, because they depend on the dictionaries and table it builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrariTra;
using ThirdPartyTools;
using ITS_Studio;
using MyTool;
using System.Data;
using System.IO;
using DrariTra.Protocol;
using GlobeVariable;

namespace MelvaDor
{
    /// <summary>
    /// Keeps its per-tool state in instance fields. The connection helper USBConnectTool and the
    /// device index iDev are static, and the field initialisers of AssignMainICFuntion and
    /// AssignMainPortocol read iDev.
    /// </summary>
    public class MainForm
    {
        /// <summary>
        /// Stores the console in GBV.myconsole, which most output methods below write to, and opens
        /// the settings INI that LocalEnumDevice and LocalConnection later read for the VID.
        /// </summary>
        public MainForm(MyTool.Console_Ctrl console)
        {
            // The path is built from the process's current working directory, not the executable's
            // folder, so Config\Setting.ini is looked up relative to wherever the process was
            // started.
            string m_INIpath = System.IO.Directory.GetCurrentDirectory() + "\\Config\\Setting.ini";
            MY_INI = new INI_Tool(m_INIpath);

            //Init Vaariable
            GBV.myconsole = console;
        }

        /// <summary>
        /// Reads the kernel and protocol versions from the device and returns both through the out
        /// parameters. As a side effect it sets ProtocolType on GBV.Globe_M[iDev], then returns a
        /// DataTable.Select filter for the matching AutoSelectTable row. ProtocolVer must have at
        /// least one element, and three on the major-2 path, because those indexes are read without
        /// a length check.
        /// </summary>
        private string ReturnProtocolName(out int[] _MCU_Ver, out int[] _Protocol_Ver)
        {
            //Get the protocol's information to match the selected IC through the dropdown menu
            //MCU Version
            int[] IC_KernelVer;
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Get_KernelVersion(out IC_KernelVer);
            _MCU_Ver = IC_KernelVer;
            int[] ProtocolVer;
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Get_ProtocolVersion(out ProtocolVer);
            _Protocol_Ver = ProtocolVer;
            //Get the protocol version
            GlobeVariable.GBV.Globe_M[iDev].ProtocolType = GlobeVariable.GBV.Globe.enPROTOCOL.enPROTOCOL_DEF;
            if (ProtocolVer[0] == 1)
            {
                // Major version 1 splits on the minor number. Version 1.8 gives V6, while 1.7 or
                // any lower minor gives V3.
                if (ProtocolVer[1] > 7)
                    GlobeVariable.GBV.Globe_M[iDev].ProtocolType = GlobeVariable.GBV.Globe.enPROTOCOL.enPROTOCOL_V6;
                else
                    GlobeVariable.GBV.Globe_M[iDev].ProtocolType = GlobeVariable.GBV.Globe.enPROTOCOL.enPROTOCOL_V3;
            }
            else if (ProtocolVer[0] == 2)
            {
                // Major version 2 is only reported, on System.Console rather than on myconsole,
                // and ProtocolType stays DEF.
                System.Console.WriteLine(string.Format("Not Support Protocol : V{0}.{1}.{2}", ProtocolVer[0], ProtocolVer[1], ProtocolVer[2]));
            }
            else
            {
                // Any other major number is compared with the integer value of each enPROTOCOL
                // member. A non-matching member sets DEF again, and the break keeps the first
                // match, so the loop ends on DEF when no member value equals the major number.
                foreach (int iEnumItem in Enum.GetValues(typeof(GlobeVariable.GBV.Globe.enPROTOCOL)))
                {
                    if (ProtocolVer[0].Equals(iEnumItem))
                    {
                        // Parsing the member's own name gives back the same member that casting
                        // iEnumItem would give.
                        GlobeVariable.GBV.Globe_M[iDev].ProtocolType = (GlobeVariable.GBV.Globe.enPROTOCOL)Enum.Parse(typeof(GlobeVariable.GBV.Globe.enPROTOCOL), Enum.GetName(typeof(GlobeVariable.GBV.Globe.enPROTOCOL), iEnumItem));
                        break;
                    }
                    else
                        GlobeVariable.GBV.Globe_M[iDev].ProtocolType = GlobeVariable.GBV.Globe.enPROTOCOL.enPROTOCOL_DEF;
                }
            }
            string strInterface = "";
            // Picks the interface suffix for the show name: I2C devices give "I2C", both HID-style
            // types give "HID", and any other type gives "ANY". AutoSelectTable pairs "_ANY" only
            // with the default IC, so for these other types the filter finds no row and
            // LocalConnection takes its not-found path.
            switch (USBHID.lsMain_USBDevInfo[iDev].stDeviceType)
            {
                case USBHID.DEV_INTERFACE_TYPE.DEV_INTERFACE_I2C:
                    strInterface = "I2C";
                    string Strbridgever = "";
                    GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_.ReadBridgeVer(out Strbridgever);
                    break;
                case USBHID.DEV_INTERFACE_TYPE.DEV_INTERFACE_HID_ITDEV:
                case USBHID.DEV_INTERFACE_TYPE.DEV_INTERFACE_LEGACY_RAW:
                    strInterface = "HID";
                    break;
                default:
                    strInterface = "ANY";
                    break;
            }
            // Row filter text for DataTable.Select. For example, an I2C device gives UI_ShowName =
            // 'IXBENIX2316_Protocol_V6_I2C'.
            string strSearch = string.Format("UI_ShowName = 'IXBENIX2316_Protocol_V6_{0}'", strInterface);
            // LocalConnection passes this string to AutoSelectTable.Select, which matches on the
            // UI_ShowName column.
            return strSearch;
        }

        /*===========================================================================
         * <Summary> :
         * <Parameter> :
         * <return> :
        ===========================================================================*/
        public bool system_init()
        {
            // The two delegate dictionaries are built before the table. This lets AssignProtocol,
            // which is reached later through the selection handler or LocalConnection, find its
            // keys.
            GBV.InitMultiDevice();
            Add_Protocol_Item();
            Add_MainFunc_Item();

            // The index map must exist before CreatAutoSelectTable adds show names to it, or those
            // Add calls would fail on a null dictionary. Creating a new map on every call also
            // stops a repeat system_init from hitting duplicate keys.
            toolStrip_cb_AutoConnect.item = new Dictionary<int, string>();
            CreatAutoSelectTable();

            // The method returns true whatever the calls above do, unless one of them throws.
            fm_BridgeSetting.Load_INI_Settings();
            return true;
        }

        /*===========================================================================
         * <Summary> : Move toolStripCB_ICNumber_SelectedIndexChanged to MainForm
         * <Parameter> :
         * <return> :
        ===========================================================================*/
        public void toolStripCB_ICNumber_SelectedIndexChanged()
        {
            //Change protocol while already known the solution
            DataRow[] item1 = AutoSelectTable.Select(string.Format("{0} = '{1}'", ICTableColumn.UI_ShowName, toolStrip_cb_AutoConnect.item[toolStrip_cb_AutoConnect.SelectedIndex].ToString()));
            // Looks up the row whose show name is stored under SelectedIndex in the index map.
            // SelectedIndex must therefore be an existing key, so -1 cannot be used here, and
            // AssignProtocol reads element 0 of the result, so the name must be present in the
            // table.
            AssignProtocol(item1);
            // Keeps the full show name, for example "IXBENIX2316_Protocol_V6_I2C", as the current
            // selection.
            GlobeVariable.GBV.Globe.NowSelectedProtocol = string.Format("{0}", toolStrip_cb_AutoConnect.item[toolStrip_cb_AutoConnect.SelectedIndex].ToString());
            if (GlobeVariable.GBV.Globe.NowSelectedProtocol.Contains("Default"))
            {
                GlobeVariable.GBV.Globe.strICType = "Default";
            }
            else
            {
                // Takes the first 11 characters of the show name as the IC type. For example,
                // "IXBENIX2316_Protocol_V6_I2C" gives "IXBENIX2316". The default entry was handled
                // above because its name contains "Default".
                GlobeVariable.GBV.Globe.strICType = toolStrip_cb_AutoConnect.item[toolStrip_cb_AutoConnect.SelectedIndex].Substring(0, 11);
            }
            // Removing "IXBENIX" from "Default" leaves "Default", so the default entry goes to the
            // else branch and gets 0.
            if (GlobeVariable.GBV.Globe.strICType.Replace("IXBENIX", "") != "Default")
            {
                // The digits left after the prefix is removed are read as hexadecimal. For
                // example, "IXBENIX2316" gives "2316", which becomes 0x2316, or 8982.
                GlobeVariable.GBV.Globe.iICType = Convert.ToInt32(GlobeVariable.GBV.Globe.strICType.Replace("IXBENIX", ""), 16);
            }
            else
            {
                GlobeVariable.GBV.Globe.iICType = 0;
            }
        }

        /*===========================================================================
         * <Summary> : Move vbResetAllToolsStatus to MainForm
         * <Parameter> :
         * <return> :
        ===========================================================================*/
        private bool vbResetAllToolsStatus()
        {
            // Clears the running flag and the read-thread enable flag only when the tool is marked
            // as running, and returns true in every case.
            if (true == GlobeVariable.GBV.Console.bRunningStatus)
            {
                GlobeVariable.GBV.Console.bRunningStatus = false;
                GlobeVariable.GBV.Globe_M[iDev].bReadThread_En = false;
            }
            return true;
        }

        /*===========================================================================
         * <Summary> : Move Reset_ConnectionStatus to MainForm
         * <Parameter> :
         * <return> :
        ===========================================================================*/
        private void Reset_ConnectionStatus(GlobeVariable.GBV.TPStudio.DevStatus ToolStyle)
        {
            // IDLE and NO_DEVICE both reset tool status, mark the device as disconnected and stop
            // the USB monitor. READY marks it as connected, and any other status leaves
            // boConnectStatus unchanged. The static USBConnectTool must already have been created
            // by LocalEnumDevice or LocalConnection.
            switch (ToolStyle)
            {
                case GlobeVariable.GBV.TPStudio.DevStatus.DEV_IDLE:
                case GlobeVariable.GBV.TPStudio.DevStatus.DEV_NO_DEVICE:
                    vbResetAllToolsStatus();
                    GlobeVariable.GBV.Globe.boConnectStatus = false;
                    USBConnectTool.vbStopUSBMonitor();
                    break;
                case GlobeVariable.GBV.TPStudio.DevStatus.DEV_READY:
                    GlobeVariable.GBV.Globe.boConnectStatus = true;
                    break;
                default:
                    break;
            }

        }

        /*===========================================================================
         * <Summary> : Seperated from Button_ReadICFW_Click
         * <Parameter> :
         * <return> :
        ===========================================================================*/
        public void ReadICFWVersion()
        {
            // Each byte is shown as 0x plus two uppercase hex digits, joined with dots. For
            // example, {1, 10, 255} becomes "0x01.0x0A.0xFF".
            int[] GetFWVer;

            //===============Function part===============
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Get_FirmwareVersion(out GetFWVer);
            //===============Function part===============

            string strFWVersion = string.Join(".", GetFWVer.Select(x => string.Format("0x{0:X02}", x)).ToArray());
            // Sets the process console colour to green for the labelled write and then to white,
            // not back to the colour it had before.
            Console.ForegroundColor = ConsoleColor.Green;
            GlobeVariable.GBV.myconsole.Write("\nIC FWVersion ：" + strFWVersion.ToString() + "\n\n");
            Console.ForegroundColor = ConsoleColor.White;
            // Also passes the bare version string, without the label, to AddText.
            GlobeVariable.GBV.myconsole.AddText(strFWVersion.ToString());
        }

        /*===========================================================================
         * <Summary> : For GetICInfo
         * <Parameter> :
         * <return> :
        ===========================================================================*/
        public void ReadICFWVer(out int[] returnData)
        {
            // A plain pass-through, with no touch-mode switch and no change to the read monitor,
            // unlike the overload below.
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Get_FirmwareVersion(out returnData);
        }
        /*===========================================================================
 * <Summary> : For GetICInfo
 * <Parameter> :
 * <return> :
===========================================================================*/
        public void ReadICFWVer(SubFunc.IXBENIXDevInfo IXBENIX_DevInfo)
        {
            // Opens the read monitor and switches to I2C_NO_HID before the version request.
            // Afterwards it restores IXBENIX_MP_HID and calls CloseThreshold, which waits 100 ms,
            // stops the monitor and leaves the read thread. The version array is stored on the
            // object the caller passed in.
            USBConnectTool.vfOpenReadMonitor();
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode.I2C_NO_HID, PROTOCOL_DEFAULT.CMD_Def._SWITCH.OFF);
            int[] GetFWVer;
            //===============Function part===============
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Get_FirmwareVersion(out GetFWVer);
            IXBENIX_DevInfo.IXBENIX_FWVer = GetFWVer;

            //===============Function part===============
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode.IXBENIX_MP_HID, PROTOCOL_DEFAULT.CMD_Def._SWITCH.OFF);
            CloseThreshold();
        }
        /// <summary>
        /// Uses the same open-monitor, I2C_NO_HID, request, IXBENIX_MP_HID, CloseThreshold sequence
        /// as the overload above. The -1 starting value does not survive, because the callee must
        /// assign an out argument.
        /// </summary>
        public int ReadDevMode()
        {
            USBConnectTool.vfOpenReadMonitor();
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode.I2C_NO_HID, PROTOCOL_DEFAULT.CMD_Def._SWITCH.OFF);
            int returnValue = -1;
            //===============Function part===============
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Get_FWMode_Check(out returnValue);

            //===============Function part===============
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode.IXBENIX_MP_HID, PROTOCOL_DEFAULT.CMD_Def._SWITCH.OFF);
            CloseThreshold();
            return returnValue;
        }
        /// <summary>
        /// A plain pass-through with no mode switch and no change to the monitor.
        /// </summary>
        public void ReadDevMode(out int returnValue)
        {
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Get_FWMode_Check(out returnValue);
        }



        /// <summary>
        /// Works like ReadICFWVersion but returns the formatted string and does not call AddText.
        /// </summary>
        public string strReadICFWVer()
        {
            int[] GetFWVer;

            //===============Function part===============
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Get_FirmwareVersion(out GetFWVer);
            //===============Function part===============

            string strFWVersion = string.Join(".", GetFWVer.Select(x => string.Format("0x{0:X02}", x)).ToArray());
            Console.ForegroundColor = ConsoleColor.Green;
            GlobeVariable.GBV.myconsole.Write("\nIC FWVersion ：" + strFWVersion.ToString() + "\n\n");
            Console.ForegroundColor = ConsoleColor.White;
            return strFWVersion;
        }
        public string strReadDevMode()
        {
            //===============Function part===============
            string RetuenFWMode = "";
            // The result is read back from the shared GBV.TPStudio.NowDeviceFW_Mode, not from a
            // return value. Any mode other than FW_DEMO_MODE, including FW_MODE_UNKNOWN, is
            // reported as "BLMode".
            GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GlobeVariable.GBV.TPStudio.FW_MODE.FW_DEMO_MODE);

            if (GlobeVariable.GBV.TPStudio.NowDeviceFW_Mode == GlobeVariable.GBV.TPStudio.FW_MODE.FW_DEMO_MODE)
            {
                RetuenFWMode = "APMode";
            }
            else
            {
                RetuenFWMode = "BLMode";
            }

            return RetuenFWMode;
        }

        /*===========================================================================
         * <Summary> : Show the IC information in the console window
         * <Parameter> :
         * <return> :
        ===========================================================================*/
        public void ShowICInformation()
        {
            bool boResultl = true;
            string strReadMessge = "";
            // Both message fields are emptied before the call, so their contents afterwards do not
            // come from an earlier request.
            GlobeVariable.GBV.TPConsole_M[iDev].strInforMessage = "";
            GlobeVariable.GBV.TPConsole_M[iDev].strErrorMessage = "";
            boResultl = GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_.Get_IC_Information(false, ref strReadMessge);

            GlobeVariable.GBV.myconsole.Write(strReadMessge);
            GlobeVariable.GBV.myconsole.Write(GlobeVariable.GBV.TPConsole_M[iDev].strInforMessage);

            // A failure marks the firmware mode as unknown, the status as NO_DEVICE and the
            // connection as down. On success only the status is set to READY, and boConnectStatus
            // is not changed here.
            if (false == boResultl)
            {
                GlobeVariable.GBV.TPStudio.NowDeviceFW_Mode = GlobeVariable.GBV.TPStudio.FW_MODE.FW_MODE_UNKNOWN;
                GlobeVariable.GBV.TPStudio.NowDevStatus = GlobeVariable.GBV.TPStudio.DevStatus.DEV_NO_DEVICE;
                GlobeVariable.GBV.Globe.boConnectStatus = false;
                return;
            }
            GlobeVariable.GBV.TPStudio.NowDevStatus = GlobeVariable.GBV.TPStudio.DevStatus.DEV_READY;
        }
        /// <summary>
        /// Works like ShowICInformation, but sends the text through AddText with a leading CRLF
        /// instead of Write.
        /// </summary>
        public void ShowICInformation_ToLog()
        {
            bool boResultl = true;
            string strReadMessge = "";
            GlobeVariable.GBV.TPConsole_M[iDev].strInforMessage = "";
            GlobeVariable.GBV.TPConsole_M[iDev].strErrorMessage = "";
            boResultl = GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_.Get_IC_Information(false, ref strReadMessge);

            GlobeVariable.GBV.myconsole.AddText("\r\n");
            GlobeVariable.GBV.myconsole.AddText(strReadMessge);
            GlobeVariable.GBV.myconsole.AddText(GlobeVariable.GBV.TPConsole_M[iDev].strInforMessage);

            if (false == boResultl)
            {
                GlobeVariable.GBV.TPStudio.NowDeviceFW_Mode = GlobeVariable.GBV.TPStudio.FW_MODE.FW_MODE_UNKNOWN;
                GlobeVariable.GBV.TPStudio.NowDevStatus = GlobeVariable.GBV.TPStudio.DevStatus.DEV_NO_DEVICE;
                GlobeVariable.GBV.Globe.boConnectStatus = false;
                return;
            }
            GlobeVariable.GBV.TPStudio.NowDevStatus = GlobeVariable.GBV.TPStudio.DevStatus.DEV_READY;
        }
        /*===========================================================================
         * <Summary> : Enumerate the device (Several devices will be found)
         * <Parameter> :
         * <return> :
        ===========================================================================*/
        public bool LocalEnumDevice()
        {
            // Forces the USB domain and clears both raw-data-in decode flags before enumeration.
            bool boResult = true;
            GlobeVariable.GBV.TPStudio.Domin_Selected = GlobeVariable.GBV.TPStudio.DominInterface.enInterface_USB;
            GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bMutualRawDataIn = false;
            GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bSelfRawDataIn = false;

            // The VID comes from section DEVICE_ID, key VID, with "12D1" as the default, and is
            // parsed as hex. A non-hex value throws FormatException, and a value above FFFF throws
            // OverflowException.
            string VID = MY_INI.IniReadValue("DEVICE_ID", "VID", "12D1");
            ushort ushrVID = Convert.ToUInt16(VID, 16);
            // Enumeration is limited to two vendor IDs: the fixed 0x222A and the configured one.
            USBHID.ushrVIDSelect = new ushort[] { 0x222A, ushrVID };

            //Enumerate & USBHID Initial
            if (0 == USBHID.EnumDevice())
            {
                // Zero enumerated devices ends the method with false, before any connection helper
                // is created.
                return false;
            }

            USBHID.NewMainDevInfoBuff();

            //Hook USBDev Notification
            USBConnectTool = new DrariTra.USBConnect_forTinyTool(iDev);
            Tool.Delay_ms(100);
            //Start read thread to get touch information
            USBConnectTool.vfOpenReadMonitor();


            // An I2C device has its bridge set up before vfProtocolInit runs at the end.
            if (USBHID.lsMain_USBDevInfo[iDev].stDeviceType == USBHID.DEV_INTERFACE_TYPE.DEV_INTERFACE_I2C)//I2C
            {
                GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_.BridgeSettingInit();
            }

            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfProtocolInit();

            // boResult is never changed from true, so the method returns false only through the
            // early exit when nothing is enumerated.
            return boResult;
        }

        /// <summary>
        /// Reopens the read monitor after a 100 ms wait. It uses the static USBConnectTool, so a
        /// connect method must have run first.
        /// </summary>
        public void OpenThreshold()
        {
            //Start read thread to get touch information
            Tool.Delay_ms(100);
            USBConnectTool.vfOpenReadMonitor();

        }

        /// <summary>
        /// Stops the monitor first and then leaves the read thread with true. Callers inside this
        /// class call it after switching the touch mode back to IXBENIX_MP_HID.
        /// </summary>
        public void CloseThreshold()
        {
            Tool.Delay_ms(100);
            USBConnectTool.vbStopUSBMonitor();
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.LeaveReadThread(true);
        }

        /*===========================================================================
         * <Summary> : Connect the device by the selected IC type  
         * <Parameter> :
         * <return> :
        ===========================================================================*/
        public bool LocalConnection()
        {
            // Connects in this order: create the helper, enumerate, require exactly one device,
            // set up the I2C bridge, apply the default row if nothing is selected, open the
            // monitor, match the reported protocol to a row, then read the mode and IC
            // information.
            GlobeVariable.GBV.TPStudio.Domin_Selected = GlobeVariable.GBV.TPStudio.DominInterface.enInterface_USB;
            bool boResultl = true;
            string strReadMessge = "";

            // Unlike LocalEnumDevice, this creates the helper before enumeration, so the helper
            // exists even when the method returns false early.
            USBConnectTool = new DrariTra.USBConnect_forTinyTool(iDev);

            string VID = MY_INI.IniReadValue("DEVICE_ID", "VID", "12D1");
            ushort ushrVID = Convert.ToUInt16(VID, 16);
            USBHID.ushrVIDSelect = new ushort[] { 0x222A, ushrVID };

            // Exactly one device is accepted. Zero and two or more both print the count, for
            // example "Find 2 devices", and return false.
            GlobeVariable.GBV.Globe.iNowDeviceCnts = USBHID.EnumDevice();         
            if (GlobeVariable.GBV.Globe.iNowDeviceCnts == 1)
            {
                USBHID.NewMainDevInfoBuff();
            }
            else
            {
                GlobeVariable.GBV.myconsole.Write("[{0}] ==> Waring: Find {1} devices\r\n\n", DateTime.Now, GlobeVariable.GBV.Globe.iNowDeviceCnts);
                return false;
            }

            // A second guard: an empty info list after NewMainDevInfoBuff also returns false, with
            // the device count reset to 0.
            if (USBHID.lsMain_USBDevInfo.Count == 0)
            {
                GlobeVariable.GBV.Globe.iNowDeviceCnts = 0;
                GlobeVariable.GBV.myconsole.Write("[{0}] ==> Waring: lsMain_USBDevInfo.Count == 0\r\n\n", DateTime.Now);
                return false;
            }
            //Hook USBDev Notification
            if (USBHID.lsMain_USBDevInfo[iDev].stDeviceType == USBHID.DEV_INTERFACE_TYPE.DEV_INTERFACE_I2C)//I2C
            {
                GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_.BridgeSettingInit();
               
            }

            if (toolStrip_cb_AutoConnect.SelectedIndex <= 0)
            {
                DataRow[] item1 = AutoSelectTable.Select("UI_ShowName = 'IXBENIXDefault_Protocol_DEF_ANY'");
                toolStrip_cb_AutoConnect.SelectedIndex = AutoSelectTable.Rows.IndexOf(item1[0]);
                toolStripCB_ICNumber_SelectedIndexChanged();
                // After the default protocol is applied, the monitor is stopped and the read
                // thread is left, so that the reopen below starts fresh.
                USBConnectTool.vbStopUSBMonitor();
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.LeaveReadThread(true);
            }

            Tool.Delay_ms(100);
            USBConnectTool.vfOpenReadMonitor();

            int[] Main_IC_version;
            int[] Main_protocol_version;
            // Besides building the filter, this sets ProtocolType on GBV.Globe_M[iDev] and returns
            // the kernel and protocol versions.
            string strSearch = ReturnProtocolName(out Main_IC_version, out Main_protocol_version);
            DataRow[] item = AutoSelectTable.Select(strSearch);
            // The Length check protects AssignProtocol, which reads element 0 of the rows it is
            // given.
            if (item.Length != 0)
                AssignProtocol(item); //Select nothing if not found match protocol.
            if (AutoSelectTable.Select(strSearch).Count() == 0)
            {
                item = AutoSelectTable.Select(string.Format("UI_ShowName = 'IXBENIXDefault_Protocol_DEF_ANY'"));
                // No matching row: the monitor is stopped, an I2C device is disconnected, the
                // selection is cleared to -1, and the protocol is re-initialised.
                USBConnectTool.vbStopUSBMonitor();
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.LeaveReadThread(false);
                if (USBHID.lsMain_USBDevInfo.Count != 0)
                {
                    if (USBHID.lsMain_USBDevInfo[iDev].stDeviceType == USBHID.DEV_INTERFACE_TYPE.DEV_INTERFACE_I2C)//I2C
                    {
                        GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_.vbDisConnect();
                    }
                }
                toolStrip_cb_AutoConnect.SelectedIndex = -1;
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfProtocolInit();
                Console.WriteLine("[{0}] ==> Not found match protocol!\r\n\n", DateTime.Now);
            }
            else
            {
                // Map keys were numbered in row order, so a row's position in the table is also
                // its selection index.
                int FindIndex = AutoSelectTable.Rows.IndexOf(item[0]);
                // SelectedIndex is a plain struct field, so assigning it does not run
                // toolStripCB_ICNumber_SelectedIndexChanged, because AssignProtocol has already
                // applied the row. The monitor is stopped before the change and reopened after it.
                if (toolStrip_cb_AutoConnect.SelectedIndex != FindIndex)
                {
                    USBConnectTool.vbStopUSBMonitor();
                    GlobeVariable.GBV.Globe_M[iDev]._Protocol_.LeaveReadThread(false);
                    toolStrip_cb_AutoConnect.SelectedIndex = FindIndex;
                    USBConnectTool.vfOpenReadMonitor();
                }

                GlobeVariable.GBV.TPConsole_M[iDev].strInforMessage = "";
                GlobeVariable.GBV.TPConsole_M[iDev].strErrorMessage = "";
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode.I2C_NO_HID, PROTOCOL_DEFAULT.CMD_Def._SWITCH.OFF);
                Tool.Delay_ms(200);//For Running BLMode
                boRunningBLMode = false;
                // boRunningBLMode is true whenever the reported mode is anything other than
                // FW_DEMO_MODE.
                if (GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_.GetDevMode() != GlobeVariable.GBV.TPStudio.FW_MODE.FW_DEMO_MODE)
                {
                    boRunningBLMode = true;
                }
               
                boResultl = GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_.Get_IC_Information(false, ref strReadMessge);
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode.IXBENIX_MP_HID, PROTOCOL_DEFAULT.CMD_Def._SWITCH.OFF);
                GlobeVariable.GBV.myconsole.Write(strReadMessge);
                // On a failed read the selection is moved to the default row, which is index 0,
                // the status becomes NO_DEVICE, and the device is marked disconnected.
                if (false == boResultl)
                {

                    GlobeVariable.GBV.myconsole.Write("[{0}] ==> Get IC Information Fail\r\n\n", DateTime.Now);
                    GlobeVariable.GBV.TPStudio.NowDeviceFW_Mode = GlobeVariable.GBV.TPStudio.FW_MODE.FW_MODE_UNKNOWN;
                    GlobeVariable.GBV.TPStudio.NowDevStatus = GlobeVariable.GBV.TPStudio.DevStatus.DEV_NO_DEVICE;
                    item = AutoSelectTable.Select(string.Format("{0} = 'IXBENIXDefault_Protocol_DEF_ANY'", ((ICTableColumn.UI_ShowName).ToString())));
                    toolStrip_cb_AutoConnect.SelectedIndex = AutoSelectTable.Rows.IndexOf(item[0]);
                    GlobeVariable.GBV.Globe.boConnectStatus = false;
                }
                else
                {
                    GlobeVariable.GBV.TPStudio.NowDevStatus = GlobeVariable.GBV.TPStudio.DevStatus.DEV_READY;
                    GlobeVariable.GBV.TPStudio.Domin_Selected = GlobeVariable.GBV.TPStudio.DominInterface.enInterface_USB;
                }

                // NO_DEVICE leads to resetting tool status and stopping the monitor, and READY
                // sets boConnectStatus to true.
                Reset_ConnectionStatus(GlobeVariable.GBV.TPStudio.NowDevStatus);
            }

            // Returns false after the count checks or a failed IC-information read, and otherwise
            // returns the initial true.
            return boResultl;
        }

        /*===========================================================================
         * <Summary> : Disconnect the device
         * <Parameter> :
         * <return> :
        ===========================================================================*/
        public bool DisConnection()
        {
            bool boResultl = true;
            // After a 10 ms wait, the disconnect result becomes the return value. The cleanup
            // below runs whether that result is true or false.
            Tool.Delay_ms(10);

            boResultl = GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_.vbDisConnect();

            GlobeVariable.GBV.Globe.iNowDeviceCnts = 0;
            GlobeVariable.GBV.TPStudio.NowDevStatus = GlobeVariable.GBV.TPStudio.DevStatus.DEV_IDLE;

            // The monitor is stopped and the read thread is left before the device list is synced
            // as removed.
            USBConnectTool.vbStopUSBMonitor();
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.LeaveReadThread(true);
            USBHID.SyncMainDevInfoBuff(USBHID.DevSyncStatus.DEV_SYNC_REMOVED);
            return boResultl;
        }





        /// <summary>
        /// Its INI settings are loaded at the end of system_init.
        /// </summary>
        public ITS_Studio.BridgeSetting fm_BridgeSetting = new ITS_Studio.BridgeSetting();


        // 0227.2016 add.
        private MainICFuntion AssignMainICFuntion = new MainICFuntion(iDev);
        /// <summary>
        /// AssignMainICFuntion and AssignMainPortocol provide the methods that Add_MainFunc_Item
        /// and Add_Protocol_Item store as delegates. Both are created with iDev.
        /// </summary>
        private MainOption AssignMainOption = new MainOption();
        private MainPortocol AssignMainPortocol = new MainPortocol(iDev);

        public delegate void delICFuntion();
        /// <summary>
        /// Keyed by "_MainFunction_" plus an IC enum name, the same text CreatAutoSelectTable
        /// writes in the MainFunction column.
        /// </summary>
        public Dictionary<string, delICFuntion> delMainFuntion;

        public delegate void delICOption();


        public delegate void delProtocolFunc();
        /// <summary>
        /// Keyed by protocol enum names, for example "_Protocol_V6_I2C", the same text as the
        /// Protocol column.
        /// </summary>
        public Dictionary<string, delProtocolFunc> delProtocol;

        /// <summary>
        /// Used in place of a combo box: SelectedIndex is the current position, and item maps each
        /// position to a show name. Because it is a struct held in a field, its members are changed
        /// in place through that field.
        /// </summary>
        public struct _toolStrip_cb_AutoConnect
        {
            public int SelectedIndex;
            public Dictionary<int, string> item;
        }
        public _toolStrip_cb_AutoConnect toolStrip_cb_AutoConnect;

        /// <summary>
        /// Member order sets the column positions 0 to 3, which AssignProtocol reads by number.
        /// </summary>
        public enum ICTableColumn
        {
            UI_ShowName,
            IC_Name,
            Protocol,
            MainFunction,
        };

        /// <summary>
        /// Rebuilt by CreatAutoSelectTable. All selection lookups in this class run Select queries
        /// on it.
        /// </summary>
        public DataTable AutoSelectTable = new DataTable();

        /// <summary>
        /// Set by LocalConnection from the mode read during connection.
        /// </summary>
        public bool boRunningBLMode;

        private delegate void ModeSelectFun();
        private INI_Tool MY_INI;


        /// <summary>
        /// Builds the same path that the constructor builds for MY_INI.
        /// </summary>
        private string strSettingsINI = System.IO.Directory.GetCurrentDirectory() + @"\Config\Setting.ini";

        private delegate void delSpecialfm_Close();
        /// <summary>
        /// Static, so every MainForm shares one helper. A later LocalEnumDevice or LocalConnection
        /// replaces it.
        /// </summary>
        public static USBConnect_forTinyTool USBConnectTool;
        /// <summary>
        /// The only device index used here. Every GBV per-device array and USBHID.lsMain_USBDevInfo
        /// is indexed with it.
        /// </summary>
        public static readonly int iDev = 0;//For 1-device-ver Device Index


        /*===========================================================================
         * <Summary> : Create IC_PROTOCOL_FUN For MainUI LoadData
         * <Parameter> :
         * <return> :
        ===========================================================================*/
        public sealed class IC_PROTOCOL_FUN
        {

            /// <summary>
            /// The key fields come from the names. For example, IXBENIX2316_I2C gives _FunctionKey
            /// "_MainFunction_IXBENIX2316_I2C". The constructor needs at least one extra argument,
            /// because it reads strArr[0] for the protocol key. Both constructors are private, so
            /// only the static fields below create instances.
            /// </summary>
            IC_PROTOCOL_FUN(Object IC_Name, params Object[] strArr)
            {
                _IC_Key = IC_Name.ToString();
                _ProtocolKey = strArr[0].ToString();
                _FunctionKey = string.Format("_MainFunction_{0}", IC_Name.ToString());
            }

            /// <summary>
            /// Only the protocol key is set, so _IC_Key and _FunctionKey stay null for these
            /// instances.
            /// </summary>
            IC_PROTOCOL_FUN(Object inValue)
            {
                _ProtocolKey = inValue.ToString();

            }

            //FunctionKey
            public string _FunctionKey { get; private set; }

            //IC Key
            public String _IC_Key { get; private set; }

            //ProtocolKey
            public String _ProtocolKey { get; private set; }

            //IC_Name
            public enum enum_IC_Name
            {
                /// <summary>
                /// Enum order sets the row order in AutoSelectTable. Keeping IXBENIXDefault_ANY
                /// first makes the default row index 0, which LocalConnection depends on.
                /// </summary>
                IXBENIXDefault_ANY,
                IXBENIX2312_HID, IXBENIX2312_I2C,
                IXBENIX2315_HID, IXBENIX2315_I2C,
                IXBENIX2510_HID, IXBENIX2510_I2C,
                IXBENIX2511_HID, IXBENIX2511_I2C,
                IXBENIX2712_HID, IXBENIX2712_I2C,
                IXBENIX2130_HID, IXBENIX2130_I2C,
                IXBENIX2131_HID, IXBENIX2131_I2C,
                IXBENIX2132_HID, IXBENIX2132_I2C,
                IXBENIX2316_HID, IXBENIX2316_I2C,
                IXBENIX2322_HID, IXBENIX2322_I2C,
                IXBENIX2323_HID, IXBENIX2323_I2C,
                IXBENIX2326_HID, IXBENIX2326_I2C,
                IXBENIX2520_HID, IXBENIX2520_I2C,
                IXBENIX2521_HID, IXBENIX2521_I2C,
            };

            //Protocol_Name
            public enum enum_Protocol_Name
            {
                /// <summary>
                /// DEF_ANY is the only name without an uppercase "V". CreatAutoSelectTable uses
                /// that test to pair it only with the default IC.
                /// </summary>
                _Protocol_DEF_ANY,
                _Protocol_V3_HID,
                _Protocol_V3_I2C,
                _Protocol_V6_HID,
                _Protocol_V6_I2C,
            }

            //IC_PROTOCOL_FUN For MainUI LoadData

            public static readonly IC_PROTOCOL_FUN _ANY_Default = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIXDefault_ANY,
                enum_Protocol_Name._Protocol_DEF_ANY);

            /// <summary>
            /// Add_Mainfunc_Item reads only _FunctionKey from these entries, and that key comes
            /// from the IC name alone.
            /// </summary>
            public static readonly IC_PROTOCOL_FUN _I2C_2312 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2312_I2C,
                enum_Protocol_Name._Protocol_V3_I2C);

            public static readonly IC_PROTOCOL_FUN _HID_2312 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2312_HID,
                enum_Protocol_Name._Protocol_V3_HID);

            public static readonly IC_PROTOCOL_FUN _I2C_2315 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2315_I2C,
                enum_Protocol_Name._Protocol_V3_I2C);

            public static readonly IC_PROTOCOL_FUN _HID_2315 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2315_HID,
                enum_Protocol_Name._Protocol_V3_HID);

            public static readonly IC_PROTOCOL_FUN _I2C_2510 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2510_I2C,
                enum_Protocol_Name._Protocol_V3_I2C);

            public static readonly IC_PROTOCOL_FUN _HID_2510 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2510_HID,
                enum_Protocol_Name._Protocol_V3_HID);

            public static readonly IC_PROTOCOL_FUN _I2C_2511 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2511_I2C,
                enum_Protocol_Name._Protocol_V3_I2C);

            public static readonly IC_PROTOCOL_FUN _HID_2511 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2511_HID,
                enum_Protocol_Name._Protocol_V3_HID);

            public static readonly IC_PROTOCOL_FUN _I2C_2712 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2712_I2C,
                enum_Protocol_Name._Protocol_V3_I2C);

            public static readonly IC_PROTOCOL_FUN _HID_2712 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2712_HID,
                enum_Protocol_Name._Protocol_V3_HID);

            public static readonly IC_PROTOCOL_FUN _I2C_2520 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2520_I2C,
                enum_Protocol_Name._Protocol_V6_I2C);

            public static readonly IC_PROTOCOL_FUN _HID_2520 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2520_HID,
                enum_Protocol_Name._Protocol_V6_HID);

            public static readonly IC_PROTOCOL_FUN _I2C_2316 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2316_I2C,
                enum_Protocol_Name._Protocol_V6_I2C);

            public static readonly IC_PROTOCOL_FUN _HID_2316 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2316_HID,
                enum_Protocol_Name._Protocol_V6_HID);

            public static readonly IC_PROTOCOL_FUN _I2C_2322 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2322_I2C,
                enum_Protocol_Name._Protocol_V6_I2C);

            public static readonly IC_PROTOCOL_FUN _HID_2322 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2322_HID,
                enum_Protocol_Name._Protocol_V6_HID);

            public static readonly IC_PROTOCOL_FUN _I2C_2323 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2323_I2C,
                enum_Protocol_Name._Protocol_V6_I2C);

            public static readonly IC_PROTOCOL_FUN _HID_2323 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2323_HID,
                enum_Protocol_Name._Protocol_V6_HID);

            public static readonly IC_PROTOCOL_FUN _HID_2326 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2326_HID,
                enum_Protocol_Name._Protocol_V6_HID);

            public static readonly IC_PROTOCOL_FUN _I2C_2326 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2326_I2C,
                enum_Protocol_Name._Protocol_V6_I2C);
            public static readonly IC_PROTOCOL_FUN _I2C_2130 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2130_I2C,
                enum_Protocol_Name._Protocol_V6_I2C);

            public static readonly IC_PROTOCOL_FUN _HID_2130 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2130_HID,
                enum_Protocol_Name._Protocol_V6_HID);

            public static readonly IC_PROTOCOL_FUN _I2C_2131 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2131_I2C,
                enum_Protocol_Name._Protocol_V6_I2C);

            public static readonly IC_PROTOCOL_FUN _HID_2131 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2131_HID,
                enum_Protocol_Name._Protocol_V6_HID);

            public static readonly IC_PROTOCOL_FUN _I2C_2132 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2132_I2C,
                enum_Protocol_Name._Protocol_V6_I2C);

            public static readonly IC_PROTOCOL_FUN _HID_2132 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2132_HID,
                enum_Protocol_Name._Protocol_V6_HID);

            public static readonly IC_PROTOCOL_FUN _I2C_2521 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2521_I2C,
                enum_Protocol_Name._Protocol_V6_I2C);

            public static readonly IC_PROTOCOL_FUN _HID_2521 = new IC_PROTOCOL_FUN(enum_IC_Name.IXBENIX2521_HID,
                enum_Protocol_Name._Protocol_V6_HID);

            /// <summary>
            /// These protocol-only entries supply the five keys of delProtocol. Each key is the
            /// enum name, for example "_Protocol_V3_HID".
            /// </summary>
            public static readonly IC_PROTOCOL_FUN Protocol_DEF_ANY = new IC_PROTOCOL_FUN(enum_Protocol_Name._Protocol_DEF_ANY);
            public static readonly IC_PROTOCOL_FUN Protocol_V3_HID = new IC_PROTOCOL_FUN(enum_Protocol_Name._Protocol_V3_HID);
            public static readonly IC_PROTOCOL_FUN Protocol_V3_I2C = new IC_PROTOCOL_FUN(enum_Protocol_Name._Protocol_V3_I2C);
            public static readonly IC_PROTOCOL_FUN Protocol_V6_HID = new IC_PROTOCOL_FUN(enum_Protocol_Name._Protocol_V6_HID);
            public static readonly IC_PROTOCOL_FUN Protocol_V6_I2C = new IC_PROTOCOL_FUN(enum_Protocol_Name._Protocol_V6_I2C);

        };

        /// <summary>
        /// Registers one handler per enum_Protocol_Name member. A fresh dictionary on each call
        /// keeps Add from throwing on repeated keys.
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
        /// Registers 29 handlers, one for each enum_IC_Name member, so every MainFunction value in
        /// the table has a handler.
        /// </summary>
        private void Add_MainFunc_Item()
        {
            delMainFuntion = new Dictionary<string, delICFuntion>();
            delMainFuntion.Add(IC_PROTOCOL_FUN._ANY_Default._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIXDefault_ANY);
            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2312._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2312_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2312._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2312_I2C);
            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2315._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2315_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2315._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2315_I2C);
            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2712._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2712_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2712._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2712_I2C);
            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2510._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2510_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2510._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2510_I2C);
            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2511._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2511_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2511._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2511_I2C);
            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2316._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2316_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2316._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2316_I2C);
            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2322._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2322_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2322._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2322_I2C);
            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2323._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2323_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2323._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2323_I2C);
            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2520._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2520_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2520._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2520_I2C);
            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2326._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2326_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2326._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2326_I2C);
            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2130._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2130_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2130._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2130_I2C);
            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2131._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2131_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2131._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2131_I2C);
            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2132._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2132_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2132._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2132_I2C);
            delMainFuntion.Add(IC_PROTOCOL_FUN._HID_2521._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2521_HID);
            delMainFuntion.Add(IC_PROTOCOL_FUN._I2C_2521._FunctionKey, AssignMainICFuntion._MainFunction_IXBENIX2521_I2C);
        }

        /*===========================================================================
         * <Summary> : Assign Protocol in DataTable
         * <Parameter> :
         * <return> :
        ===========================================================================*/
        private void AssignProtocol(DataRow[] ProtocolItem)
        {
            // Column 2 holds the protocol name and column 3 the main-function key. A key missing
            // from either dictionary is skipped without an error. Only element 0 is used, so the
            // array must not be empty.
            string strTemp = ProtocolItem[0][2].ToString();
            if (delProtocol.ContainsKey(strTemp))
            {
                delProtocol[strTemp]();
            }

            strTemp = ProtocolItem[0][3].ToString();
            if (delMainFuntion.ContainsKey(strTemp))
            {
                delMainFuntion[strTemp]();
            }

            strTemp = ProtocolItem[0][1].ToString();
            // Re-initialisation runs after both handlers, and then the form is marked as
            // initialised.
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfProtocolInit();
            GlobeVariable.GBV.Globe.bofmInitStatus = true;
        }


        private void CreatAutoSelectTable()
        {
            // Removes existing columns when the method runs again, for example after a repeat
            // system_init.
            if (AutoSelectTable.Columns.Count != 0)
            {
                AutoSelectTable.Columns.Clear();
            }
            AutoSelectTable.Columns.Add((ICTableColumn.UI_ShowName).ToString(), typeof(string));
            AutoSelectTable.Columns.Add((ICTableColumn.IC_Name).ToString(), typeof(string));
            AutoSelectTable.Columns.Add((ICTableColumn.Protocol).ToString(), typeof(string));
            AutoSelectTable.Columns.Add((ICTableColumn.MainFunction).ToString(), typeof(string));
            string strICName = "";
            string strProtName = "";
            string strProtNumber = "";
            foreach (IC_PROTOCOL_FUN.enum_IC_Name enum_ICitem in Enum.GetValues(typeof(IC_PROTOCOL_FUN.enum_IC_Name)))
            {
                strICName = enum_ICitem.ToString();
                foreach (IC_PROTOCOL_FUN.enum_Protocol_Name enum_Protitem in Enum.GetValues(typeof(IC_PROTOCOL_FUN.enum_Protocol_Name)))
                {
                    strProtName = enum_Protitem.ToString();
                    // The default IC pairs only with protocols that have no "V", and every other
                    // IC only with those that have one. With the enums as they are, this gives 57
                    // rows: the default row first, then two per IC.
                    if (!(strICName.Contains("Default") && strProtName.Contains("V")))//ANY_Default Only with ANY
                    {
                        if (!(!strICName.Contains("Default") && !strProtName.Contains("V")))//Others without ANY
                        {
                            // The last four characters are the interface suffix ("_HID", "_I2C" or
                            // "_ANY"). An IC pairs only with protocols that carry the same suffix.
                            // For example, IXBENIX2316_I2C matches both _Protocol_V3_I2C and
                            // _Protocol_V6_I2C, which gives two rows.
                            strProtNumber = strICName.Substring(strICName.Length - 4, 4);
                            if (strProtName.Contains(strProtNumber))
                            {
                                // Column order must follow ICTableColumn, because AssignProtocol
                                // reads the columns by position (2 = Protocol, 3 = MainFunction).
                                // For example, IXBENIX2316_I2C with _Protocol_V6_I2C gives the
                                // show name "IXBENIX2316_Protocol_V6_I2C", and
                                // IXBENIXDefault_ANY gives "IXBENIXDefault_Protocol_DEF_ANY".
                                AutoSelectTable.Rows.Add(new string[]
                                {
                                        strICName.Replace(strProtNumber, "") + strProtName,
                                        strICName,
                                        strProtName,
                                        "_MainFunction_" + strICName,
                                });
                            }
                        }
                    }
                }
            }

            // Keys are numbered from 0 in row order, so a key matches its row's position in
            // AutoSelectTable. The map must be empty, as system_init leaves it, or Add throws on
            // the first duplicate key.
            int iComboBoxIndex = 0;
            foreach (DataRow item in AutoSelectTable.Rows)
            {
                toolStrip_cb_AutoConnect.item.Add(iComboBoxIndex++, item["UI_ShowName"].ToString());
            }
            // -1 stands for "nothing selected", which makes LocalConnection apply the default row
            // first.
            toolStrip_cb_AutoConnect.SelectedIndex = -1;
        }


        public void soft_reset()
        {
            // Sends the soft-reset request through the protocol object of device iDev.
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetSoftReset();
        }

    }
}
