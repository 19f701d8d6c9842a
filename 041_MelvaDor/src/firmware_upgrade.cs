/*
 * Flashes a touch controller from a hex file and runs a background USB HID monitor that reads and
 * routes incoming reports. FirmwareUpgradeFm.UpgradeFW decodes the file and prints its signatures,
 * checks that a USB device is listed, and then calls Thread_Upgrade. Thread_Upgrade runs the
 * flash, restores normal touch mode, and re-reads IC information. HomeTool_forTinyTool keeps a
 * keyed table of remote touch-panel values and starts and stops the monitor thread. Reads that
 * thread takes in are handed to a waiting caller or to the protocol parsers. State is shared
 * through per-device GBV arrays, and most of it is exchanged through flags such as
 * bThreadListening, HID_Receive_ACK and bReadThread_En.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DevInterface;
using MyTool;
using GlobeVariable;
using GBV = GlobeVariable;
using DrariTra;

namespace MelvaDor
{
    public class FirmwareUpgradeFm
    {
        /// <summary>
        /// Fixed slot index, so every per-device array lookup in FirmwareUpgradeFm uses entry 0.
        /// </summary>
        private const int iDev = 0;
        public FirmwareUpgradeFm()
        {
        }

        private bool DecodeFile(string strFilePath, ref string strErrorMSG)
        {
            strErrorMSG = "";
            bool bResult = false;
            bool bReloadHexFile = false;

            // Decodes with bReloadHexFile false for the currently connected MCU; on failure
            // strErrorMSG carries the reason and nothing is printed here.
            if (GBV.GBV.Globe_M[iDev]._FWUpgrade_.vbDecodeFile(bReloadHexFile, GBV.GBV.Home_M[iDev].NowConnectedMCU, strFilePath, ref strErrorMSG))
            {
                // MCUs listed in the V3_MCU enum get one CRC and checksum line for the AP code and
                // one for the data code; other MCUs get one CRC line per data block plus the IC
                // count.
                if (Enum.IsDefined(typeof(GBV.GBV.V3_MCU), GBV.GBV.Home_M[iDev].NowConnectedMCU))
                {
                    string sTemp;
                    // {0,8:X8} zero-pads the CRC to eight hex digits, so 0x1A2B prints as
                    // 0x00001A2B, while {1:X} prints the checksum with no padding.
                    sTemp = String.Format("CRC : 0x{0,8:X8} Checksum : 0x{1:X}\n", GBV.GBV.Globe_M[iDev]._FWUpgrade_.GetHexCodeSignature(DevInterface.FirmwareUpgrade.SignatureType.CRC,FirmwareUpgrade.HEX.APCode), GBV.GBV.Globe_M[iDev]._FWUpgrade_.GetHexCodeSignature(FirmwareUpgrade.SignatureType.Checksum, FirmwareUpgrade.HEX.APCode));
                    GBV.GBV.myconsole.Write(sTemp);

                    sTemp = String.Format("CRC : 0x{0,8:X8} Checksum : 0x{1:X}\n", GBV.GBV.Globe_M[iDev]._FWUpgrade_.GetHexCodeSignature(DevInterface.FirmwareUpgrade.SignatureType.CRC,FirmwareUpgrade.HEX.DataCode), GBV.GBV.Globe_M[iDev]._FWUpgrade_.GetHexCodeSignature(FirmwareUpgrade.SignatureType.Checksum, FirmwareUpgrade.HEX.DataCode));
                    GBV.GBV.myconsole.Write(sTemp);
                }
                else
                {
                    String sTemp = "";
                    List<KeyValuePair<String, UInt32>> HexCodeSignature_Data = GBV.GBV.Globe_M[iDev]._FWUpgrade_.GetHexCodeSignature_Data(FirmwareUpgrade.SignatureType.CRC);
                    for (int i = 0; i < HexCodeSignature_Data.Count; i++)
                    {
                        // X4 is a minimum width: 0x5 prints as 0x0005, and values above 0xFFFF
                        // print in full.
                        sTemp += String.Format("Data Block_{0} Range: {1} CRC:0x{2:X4}\r\n", i, HexCodeSignature_Data[i].Key, HexCodeSignature_Data[i].Value);
                    }
                    sTemp += String.Format("IC Counts : {0}\r\n", GBV.GBV.Firmware_M[iDev].HEX_Panel_Info.iIC_Counts);
                    GBV.GBV.myconsole.Write(sTemp);
                }

                bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// Only stores the reader in the shared Firmware_M slot; it is not read or closed here.
        /// </summary>
        public void StreamReader_Hex(StreamReader srHex)
        {
            GBV.GBV.Firmware_M[iDev].srHex = srHex;
        }

        /// <summary>
        /// Runs on the caller's thread; no new thread is created here. It returns true only when
        /// UpgradeAction succeeds and every follow-up step after it succeeds too.
        /// </summary>
        private bool Thread_Upgrade(bool force_grade, bool FW_CheckOnly)
        {
            string strErrorMSG = "";
            string response = "";
            DrariTra.USBHID.DEV_INTERFACE_TYPE stUSB_Type = DrariTra.USBHID.lsMain_USBDevInfo[iDev].stDeviceType;
            // Only I2C-USB and SSH-USB bridges have their device notification turned off for the
            // flash. It is registered again after the flash whatever the result, also when
            // UpgradeAction throws.
            if (stUSB_Type == DrariTra.USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE || stUSB_Type == DrariTra.USBHID.DEV_INTERFACE_TYPE.SSH_USB)
            {
                UsbNotification.UnregisterUsbDeviceNotification();  // change to read mode , need to unregistered USB notification
            }

            bool bRet = false;

            try
            {
                // If UpgradeAction throws, the catch re-registers notification for bridge types
                // and returns false, skipping the mode restore, the flag resets and ReadParams
                // reset further down.
                bRet = GBV.GBV.Globe_M[iDev]._FWUpgrade_.UpgradeAction(ref strErrorMSG, force_grade, FW_CheckOnly);
            }
            catch (Exception)
            {
                Console.Write("Error: UpgradeAction Exception\n");
                if (stUSB_Type == DrariTra.USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE || stUSB_Type == DrariTra.USBHID.DEV_INTERFACE_TYPE.SSH_USB)
                {
                    UsbNotification.RegisterUsbDeviceNotification(GBV.GBV.Globe.MainFormHandle);
                }
                return bRet;
            }

            if (bRet)
            {
                //change back to normal mode
                GBV.GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GBV.GBV.TPStudio.TouchMode.NormalMode, 0x00);

                // IC information is read only when the device reports AP mode, after a one second
                // wait; if the read fails, the response text is printed and the upgrade counts as
                // failed.
                if (GBV.GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GBV.GBV.TPStudio.FW_MODE.AP_MODE))
                {
                    Tool.Delay_ms(1000);
                    if (!GBV.GBV.Globe_M[iDev]._DeviceMain_.Get_IC_Information(false, ref response))
                    {
                        GBV.GBV.myconsole.Write(response);
                        bRet = false;
                    }
                }

                if (!GBV.GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GBV.GBV.TPStudio.TouchMode.NormalMode, 0x00))
                {
                    //Switch TP to normal mode again after upgrading FW
                    GBV.GBV.myconsole.Write("Error: Change to NormalMode failure\n");
                    bRet = false;
                }
            }

            if (stUSB_Type == DrariTra.USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE || stUSB_Type == DrariTra.USBHID.DEV_INTERFACE_TYPE.SSH_USB)
            {
                UsbNotification.RegisterUsbDeviceNotification(GBV.GBV.Globe.MainFormHandle);
            }
            // Half-second pause after re-registration, taken on success and on a normal failure
            // alike.
            Thread.Sleep(500);

            // Clears the running flag whether or not the upgrade succeeded.
            GBV.GBV.Firmware_M[iDev].bRunningStatus = false;

            //以下這行設定為 "false" 以強制讓程式重新 "ReadParams" 一次，讀取 Firmware 更新後的最新資訊
            Console.Write(strErrorMSG);
            GBV.GBV.TuningVariable.bReadParams_done = false;
            return bRet;
        }

        /// <summary>
        /// Loads the reader through SubFunc.m_FWUpdata, then runs a forced upgrade with check-only
        /// off.
        /// </summary>
        public bool UpgradeFW_Sample(string strFilePath, StreamReader srHex)
        {
            SubFunc.m_FWUpdata.StreamReader_Hex(srHex);
            return UpgradeFW(strFilePath, true, false);
        }

        /// <summary>
        /// UpgradeFW does not call this itself, so a caller must do it before upgrading.
        /// </summary>
        public void CloseThreshold()
        {
            //should stop monitor and leave host command R/W thread before upgrade
            GBV.GBV.Globe_M[iDev].USBConnectTool.vbStopUSBMonitor();

            GBV.GBV.Globe_M[iDev]._Protocol_.LeaveReadThread(true);
        }

        public bool UpgradeFW(string strFilePath, bool force_upgrade, bool check_fw)
        {
            FirmwareUpgrade myFirmwareUpgrade = new FirmwareUpgrade(iDev);
            string strErrorMSG = "";
            // The path goes into the shared GBV.Firmware slot, and DecodeFile reads it back from
            // there.
            GBV.GBV.Firmware.strFilePath = strFilePath;
            GBV.GBV.myconsole.Write("\r\n============Upgrade Information============\r\n");
            GBV.GBV.myconsole.Write(String.Format("Hex file: {0}\r\n", GBV.GBV.Firmware.strFilePath));
            // strErrorMSG is printed in both branches; only a decode failure stops the upgrade.
            if (DecodeFile(GBV.GBV.Firmware.strFilePath, ref strErrorMSG))
            {
                GBV.GBV.myconsole.Write(strErrorMSG);
            }
            else
            {
                GBV.GBV.myconsole.Write(strErrorMSG);
                return false;
            }

            // An empty device list clears the firmware and CDC running flags and ThreadFun before
            // failing, so nothing is left marked as active.
            if (DrariTra.USBHID.lsMain_USBDevInfo.Count <= 0)
            {
                //disconnect DVK and connect DVT, leave update process
                GBV.GBV.Firmware_M[iDev].bRunningStatus = false;
                GBV.GBV.Globe_M[iDev].ThreadFun = null;
                GBV.GBV.CDC_M[iDev].bRunningStatus = false;

                GBV.GBV.myconsole.Write("Error: not found device\r\n");
                return false;
            }

            GBV.GBV.Firmware_M[iDev].bRunningStatus = false;  //for thread function ended parameter(prevent)
            #region Thread Upgrade
            if (Thread_Upgrade(force_upgrade, check_fw) == false)
            {
                return false;
            }
            #endregion
            // The CDC running flag is set to true only after a successful upgrade; vbStop clears
            // it.
            GBV.GBV.CDC_M[iDev].bRunningStatus = true;

            return true;
        }

        public void vbStop()
        {
            GBV.GBV.CDC_M[iDev].bRunningStatus = false;
        }
    }

    /// <summary>
    /// Holds a case-insensitive table of remote touch-panel values, and owns the USB monitor thread
    /// for the device slot given to the constructor.
    /// </summary>
    public class HomeTool_forTinyTool
    {
        /// <summary>
        /// Keys are always stored in upper case. Values are the boxed int 0 when added without a
        /// value, otherwise the string passed in.
        /// </summary>
        public SortedList RemoteTPInformation = new SortedList();
        int iFeaturePckSize;
        /// <summary>
        /// Stays -1 until the constructor sets it; every monitor method uses it as the index into
        /// the GBV arrays.
        /// </summary>
        int inDev = -1;

        public HomeTool_forTinyTool(int inDevIndex)
        {
            this.inDev = inDevIndex;
            // Each position 0..Count-1 is cast to RemoteInformation to look up its string, so each
            // of those positions must have an entry.
            for (int i = 0; i < GBV.GBV.Globe.RemoteInformationString.Count; i++)
            {
                this.AddVab(GBV.GBV.Globe.RemoteInformationString[(GBV.GBV.RemoteInformation)i]);
            }
        }
#region RemoteTPInformation

        /// <summary>
        /// Returns false and keeps the old value when the key exists. For example, AddVab("fw")
        /// followed by GetVal("FW") returns "0".
        /// </summary>
        public bool AddVab(string strVab)
        {
            bool bRet = false;
            strVab = strVab.ToUpper();
            if (!RemoteTPInformation.ContainsKey(strVab))
            {
                RemoteTPInformation.Add(strVab, 0);
                bRet = true;
            }
            return bRet;
        }
        public bool AddVab(string strVab, string strVal)
        {
            bool bRet = false;
            strVab = strVab.ToUpper();
            if (!RemoteTPInformation.ContainsKey(strVab))
            {
                RemoteTPInformation.Add(strVab, strVal);
                bRet = true;
            }
            return bRet;
        }
        /// <summary>
        /// Returns String.Empty for a missing key, so a missing entry can't be told apart from an
        /// empty stored string.
        /// </summary>
        public string GetVal(string strVab)
        {
            strVab = strVab.ToUpper();
            if (RemoteTPInformation.ContainsKey(strVab))
            {
                return RemoteTPInformation[strVab].ToString();
            }
            return String.Empty;
        }
        /// <summary>
        /// Removing a key that is absent does nothing.
        /// </summary>
        public void RemoveVab(string strVab)
        {
            strVab = strVab.ToUpper();
            if (RemoteTPInformation.ContainsKey(strVab))
            {
                RemoteTPInformation.Remove(strVab);
            }
        }
        /// <summary>
        /// Only updates existing keys; an unknown key returns false and is not added.
        /// </summary>
        public bool SetVal(string strVab, string strVal)
        {
            strVab = strVab.ToUpper();
            bool bRet = false;
            if (RemoteTPInformation.ContainsKey(strVab))
            {
                RemoteTPInformation[strVab] = strVal;
                bRet = true;
            }
            return bRet;
        }
#endregion

        public void vbStopUSBMonitor()
        {
            // Clearing the listening flag first lets the loop end on its own; Abort is used only
            // when the thread is neither unstarted, stopped nor aborted.
            GBV.GBV.Globe_M[inDev].bThreadListening = false;
            if (GBV.GBV.Globe_M[inDev].ThreadUSBMonitor != null && (GBV.GBV.Globe_M[inDev].ThreadUSBMonitor.ThreadState & (ThreadState.Unstarted | ThreadState.Stopped | ThreadState.Aborted)) == 0)
            {
                GBV.GBV.Globe_M[inDev].ThreadUSBMonitor.Abort();
            }
            GBV.GBV.Globe_M[inDev].ThreadUSBMonitor = null;

            GBV.GBV.Home_M[inDev].bUSBMonitor_Opened = false;
        }

        private void vfOpenUSBMonitor()
        {
            // Does nothing while a monitor thread is already alive, which prevents a second reader
            // on the same device.
            if (GBV.GBV.Globe_M[inDev].ThreadUSBMonitor != null && (GBV.GBV.Globe_M[inDev].ThreadUSBMonitor.ThreadState & (ThreadState.Unstarted | ThreadState.Stopped | ThreadState.Aborted)) == 0)
            {
                return;
            }

            if (!GBV.GBV.Home_M[inDev].bUSBMonitor_Opened)
            {
                GBV.GBV.Globe_M[inDev].HIDHandle.Open_USBMonitor(inDev);
                // HID_Receive_ACK true means no caller is waiting for a reply when reading begins.
                GBV.GBV.Home_M[inDev].HID_Receive_ACK = true;
                GBV.GBV.Globe_M[inDev].bThreadListening = true;
                GBV.GBV.Globe_M[inDev].ThreadUSBMonitor = null;
                GBV.GBV.Globe_M[inDev].ThreadUSBMonitor = new Thread(new ThreadStart(USBMonitor));
                GBV.GBV.Globe_M[inDev].ThreadUSBMonitor.Name = "USBMonitor";
                GBV.GBV.Globe_M[inDev].ThreadUSBMonitor.Priority = ThreadPriority.Highest;
                GBV.GBV.Globe_M[inDev].ThreadUSBMonitor.Start();
            }
        }

        private void Replace_GetFeature(ref byte[] InBuffer, out bool bNeedContinue)
        {
            // Little-endian size from bytes 3 and 4. For example, byte 3 = 0x40 and byte 4 = 0x01
            // give 0x140, which is 320.
            iFeaturePckSize = (InBuffer[4] << 8) + InBuffer[3];
            byte[] input = new byte[4096];
            input = Enumerable.Repeat<byte>(0x00, input.Length).ToArray();
            input[0] = 0x04;

            if (GBV.GBV.Globe_M[inDev].HIDHandle.vbUSBMonitor_GetFeature(inDev, ref input))
            {
                // On a successful feature read, the caller's 64-byte buffer is replaced by the
                // 4096-byte one, and the rest of the loop checks byte 1 of the new data. If the
                // read fails, the original buffer is kept.
                InBuffer = new byte[input.Length];
                Array.Copy(input, 0, InBuffer, 0, input.Length);
            }
            // Always false, so after a feature read the loop goes on to the 0xF0 check instead of
            // skipping ahead.
            bNeedContinue = false;
        }

        public void USBMonitor()
        {
            while (GBV.GBV.Globe_M[inDev].bThreadListening)
            {
                // A fresh zeroed 64-byte buffer is used for each read, with 0x03 placed in byte 0
                // before the read.
                byte[] InBuffer = Enumerable.Repeat<byte>(0x00, 64).ToArray();
                InBuffer[0] = 0x03;
                if (GBV.GBV.Globe_M[inDev].HIDHandle.Thread_ReadData(inDev, ref InBuffer))
                {
                    if (InBuffer[1] == 0xA4)
                    {
                        bool bNeedContinue = false;
                        Replace_GetFeature(ref InBuffer, out bNeedContinue);
                        if (bNeedContinue)
                        {
                            continue;
                        }
                    }
                    // Byte 1 equal to 0xF0 stops the monitor once: the global flag is set, so
                    // later 0xF0 reports fall through to the normal branch. Message 1030 is sent
                    // only when none of the three sensor-test flags is set.
                    if (InBuffer[1] == 0xF0 && !GBV.GBV.Globe.bI2C_ERROR_RETURN_HOME)
                    {
                        GBV.GBV.Globe_M[inDev].bReadThread_En = false;
                        GBV.GBV.Globe.bI2C_ERROR_RETURN_HOME = true;
                        GBV.GBV.Globe_M[inDev].HIDHandle.Close_USBMonitor(inDev);
                        GBV.GBV.Globe_M[inDev].bThreadListening = false;
                        if (GBV.GBV.SenTest_M[inDev].bRunningStatus == false && GBV.GBV.SenTest_S.bRunningStatus == false && GBV.GBV.SenTest_S.bTriggerByBridge == false)
                        {
                            Tool.SendMessage(GBV.GBV.Globe.MainFormHandle, 1030, (IntPtr)8, "I2C Interface Error (0xF0)");
                        }
                    }
                    else
                    {
                        // HID_Receive_ACK false means a caller is waiting for a reply. The report
                        // is copied into DCS.g_InBuffer, which must be at least as long as
                        // InBuffer (64 bytes, or 4096 after a feature read), and then the flag is
                        // set.
                        if (!GBV.GBV.Home_M[inDev].HID_Receive_ACK)
                        {
                            Array.Copy(InBuffer, 0, GBV.GBV.Globe_M[inDev].DCS.g_InBuffer, 0, InBuffer.Length);
                            GBV.GBV.Home_M[inDev].HID_Receive_ACK = true;
                        }

                        #region Monitor the Interrupt In raw data
                        // Reports are parsed only while bReadThread_En is set. Painting and
                        // sensor-test painting modes go to the paint parser, and any other mode
                        // goes to the interrupt parser.
                        if ( GBV.GBV.Globe_M[inDev].bReadThread_En )
                        {
                            if ( GBV.GBV.Globe_M[inDev].Int_InDataType == GBV.GBV.Globe.enInt_InDataType.PaintingMode || GBV.GBV.Globe_M[inDev].Int_InDataType == GBV.GBV.Globe.enInt_InDataType.SenTest_PaintingMode )
                            {
                                GBV.GBV.Globe_M[inDev]._Protocol_.Parse_Paint_Data(InBuffer);
                            }
                            else
                            {
                                GBV.GBV.Globe_M[inDev]._Protocol_.Parse_InterruptInData(InBuffer);
                            }
                        }
                        #endregion
                    }
                }
                else
                {
                    // A failed read closes the monitor, sets HID_Receive_ACK so no reply is still
                    // awaited, and turns off parsing. The monitor is reopened while listening
                    // continues, but bReadThread_En stays false until set elsewhere.
                    GBV.GBV.Globe_M[inDev].HIDHandle.Close_USBMonitor(inDev);
                    GBV.GBV.Home_M[inDev].HID_Receive_ACK = true;
                    GBV.GBV.Globe_M[inDev].bReadThread_En = false;
                    if (GBV.GBV.Globe_M[inDev].bThreadListening)
                    {
                        GBV.GBV.Globe_M[inDev].HIDHandle.Open_USBMonitor(inDev);
                    }
                }
            }
        }

        /// <summary>
        /// Public entry point to vfOpenUSBMonitor, with the same no-op when a monitor thread is
        /// already alive.
        /// </summary>
        public void vfOpenReadMonitor()
        {
            vfOpenUSBMonitor();
        }
    }
}
