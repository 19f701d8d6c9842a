/*
 * Exercises the touch-controller tool through MainForm, the API class, firmware upgrade and
 * command decoding, with the TOUCH_STANDIN environment variable set. Enumeration then yields a
 * device object whose firmware version, AP CRC and busy byte the tests read or change. Static
 * state in GBV, MainForm and USBHID is shared between tests. Several tests therefore replace
 * USBHID.lsMain_USBDevInfo with a RecordingPort that keeps every written report. The firmware
 * tests must load a one-block image into GBV.Firmware_M[0] before upgrading or downloading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrariTra;
using DrariTra.Protocol;
using GlobeVariable;
using Xunit;

namespace MelvaDor.Tests
{
    public class TouchStackTests : IDisposable
    {
        private readonly MainForm main;

        public TouchStackTests()
        {
            // Set before the form is built and initialised, because later tests cast the first
            // enumerated port to TouchControllerStandIn.
            Environment.SetEnvironmentVariable("TOUCH_STANDIN", "1");
            main = new MainForm(new MyTool.Console_Ctrl(false, "", false));
            main.system_init();
        }

        public void Dispose()
        {
            // ApiCommandWithoutDeviceFails nulls the static connection tool, so DisConnection is
            // only called when a tool still exists.
            if (MainForm.USBConnectTool != null)
            {
                main.DisConnection();
            }
        }

        [Fact]
        public void FirmwareVersion_IsReadFromTheDevice()
        {
            Assert.True(main.LocalEnumDevice());
            // Enumeration fills lsMain_USBDevInfo, and entry 0 is cast back to read the version
            // the device reports.
            var device = (TouchControllerStandIn)USBHID.lsMain_USBDevInfo[0].Port;

            main.ReadICFWVer(out int[] version);

            // The device holds bytes, so they are widened to int before the element-by-element
            // comparison.
            Assert.Equal(device.FirmwareVersion.Select(x => (int)x), version);
        }

        [Fact]
        public void SelectingAnIcEntry_SetsItsIcType()
        {
            // Finds the combo entry whose text starts with "IXBENIX2326" and selects it by its
            // key. Calling the handler directly must then set iICType to 0x2326.
            main.toolStrip_cb_AutoConnect.SelectedIndex = main.toolStrip_cb_AutoConnect.item.First(x => x.Value.StartsWith("IXBENIX2326")).Key;

            main.toolStripCB_ICNumber_SelectedIndexChanged();

            Assert.Equal(0x2326, GBV.Globe.iICType);
        }

        [Fact]
        public void ApiConnectsReadsThePanelAndSwitchesTouch()
        {
            SubFunc.SetConsoleCtrl(false, "", false);

            Assert.True(API.API_ShowICInfo());
            Assert.Equal(1, GBV.Firmware_M[0].iIC_Counts);
            // The panel read from the device must come out as 18 by 32 raw-data nodes in the first
            // CDC entry.
            Assert.Equal(new[] { 18, 32 }, new[] { GBV.CDC_M[0].iAA_RawData_X, GBV.CDC_M[0].iAA_RawData_Y });
            Assert.Contains("Master : AP_MODE", GBV.TPConsole_M[0].strInforMessage);
            Assert.True(API.API_Disable_Touch());
            Assert.True(API.API_Enable_Touch());
        }

        [Fact]
        public void ApiSwitchModeIsSetAndReadBack()
        {
            SubFunc.SetConsoleCtrl(false, "", false);
            int mode = -1;

            Assert.True(API.API_SetSwitchMode(2));
            Assert.True(API.API_GetSwitchMode(ref mode));
            Assert.Equal(2, mode);
            // Mode 2 is accepted and read back through the ref argument, while mode 3 is refused.
            Assert.False(API.API_SetSwitchMode(3));
        }

        [Fact]
        public void ApiCommandWithoutDeviceFails()
        {
            // Clearing both the variable and the static tool leaves API_CmdCtrl without a device,
            // so it has to return false.
            Environment.SetEnvironmentVariable("TOUCH_STANDIN", null);
            MainForm.USBConnectTool = null;   // as in a process that has not connected yet
            SubFunc.SetConsoleCtrl(false, "", false);

            Assert.False(API.API_CmdCtrl("0x03,0xA3,0x01,0x08,0x40"));
        }

        // A firmware file whose first block carries the controller's AP CRC but names the given chip
        // in its panel information (offset 6 and 7 of the information at 0x10).
        private static void LoadFirmware(int chip, ushort apCrc)
        {
            var data = Enumerable.Repeat((byte)0xFF, 100).ToArray();
            // For chip 0x2312 this stores 0x12 at 0x16 and 0x23 at 0x17, low byte first. Every
            // other byte stays 0xFF.
            data[0x16] = (byte)chip;
            data[0x17] = (byte)(chip >> 8);
            GBV.Firmware_M[0].HEX_Panel_Info.iHexInfo_StartAddr = 0x10;
            GBV.Firmware_M[0].CodeBlock = new List<GBV.Firmware.HEX_CONTENT>
            {
                new GBV.Firmware.HEX_CONTENT { OneBlockData = data, BlockSize = data.Length, Block_CRC16 = apCrc, HexRealData_EndAddress = (uint)data.Length - 1 }
            };
        }

        /// <summary>
        /// Built with 0 and exposes HID_StartProgramCode(0, 1024, ...) so a test can run the
        /// download step by itself and read its message.
        /// </summary>
        private class DownloadProbe : DevInterface.FirmwareUpgrade_V6
        {
            public DownloadProbe() : base(0) { }
            public bool Download(ref string message) => HID_StartProgramCode(0, 1024, ref message);   // HID packets are 1024 bytes
        }

        [Fact]
        public void FirmwareUpgrade_ThatCannotEnterTheBootloader_FailsWithItsReason()
        {
            Assert.True(main.LocalConnection());
            var device = (TouchControllerStandIn)USBHID.lsMain_USBDevInfo[0].Port;
            LoadFirmware(0x2312, device.ApCrc);   // AP code current; the file is for another chip

            string v3Message = "";
            // Both upgrade paths must fail. The V3 path only has to report "Upgrade Fail", while
            // the 2326 HID path must also give the version mismatch.
            Assert.False(GBV.Globe_M[0]._V3_New_FWUpgrade.UpgradeAction(ref v3Message, false, false));
            Assert.Contains("Upgrade Fail", v3Message);

            string v6Message = "";
            Assert.False(GBV.Globe_M[0]._2326_HID_FWUpgrade.UpgradeAction(ref v6Message, false, false));
            Assert.Contains("IC Version and hex files version mismatch", v6Message);
            Assert.Contains("Upgrade Fail", v6Message);
        }

        [Fact]
        public void FirmwareDownload_WithoutAckWhileTheDeviceStaysBusy_Fails()
        {
            Assert.True(main.LocalConnection());
            var device = (TouchControllerStandIn)USBHID.lsMain_USBDevInfo[0].Port;
            LoadFirmware(0x2326, device.ApCrc);
            // 0x51 keeps the device answering busy, so the download's polling times out. The
            // finally block restores 0x50 even after a failed assertion, because the device object
            // stays in the shared list.
            device.Busy = 0x51;
            try
            {
                string message = "";
                Assert.False(new DownloadProbe().Download(ref message));
                Assert.Contains("Polling busy Time Out", message);
            }
            finally
            {
                device.Busy = 0x50;
            }
        }

        /// <summary>
        /// Write stores a copy made with ToArray, so reuse of the caller's buffer cannot alter what
        /// was recorded. Read always fails, and Write and GetFeature always succeed.
        /// </summary>
        private class RecordingPort : USBHID.IHidPort
        {
            public readonly List<byte[]> Written = new List<byte[]>();
            public string Path => "test";
            public ushort VID => 0x222A;
            public ushort PID => 0;
            public bool IsBridge => false;
            public bool Write(byte[] report) { Written.Add(report.ToArray()); return true; }
            public bool Read(byte[] report) { return false; }
            public bool GetFeature(byte[] report) { return true; }
            public void Flush() { }
            public void Close() { }
        }

        [Fact]
        public void CommandScript_IsDecodedIntoReports()
        {
            var port = new RecordingPort();
            USBHID.lsMain_USBDevInfo = new List<USBHID.USB_DevInfo> { new USBHID.USB_DevInfo { Port = port, stDeviceType = USBHID.DEV_INTERFACE_TYPE.HID } };
            var protocol = GBV.Globe_M[0]._Protocol_;
            // Column 0 holds the script type and column 1 its argument. vbDecode is asked for 3 of
            // the 4 rows, and the Delay row between the two writes sends nothing, so exactly two
            // reports must reach the port.
            string[,] rows = new string[4, 2];
            rows[0, 0] = PROTOCOL_DEFAULT.Script_Type.USB_Write.ToString();
            rows[0, 1] = protocol.vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, 1, 0, 0x40);
            rows[1, 0] = PROTOCOL_DEFAULT.Script_Type.Delay.ToString();
            rows[1, 1] = "1";
            rows[2, 0] = PROTOCOL_DEFAULT.Script_Type.USB_Write.ToString();
            rows[2, 1] = protocol.vsCMDString(GBV.REPORT_ID._0x0E, new byte[] { 0xA3, 0x01, 0x00, 0xC0 });

            // vsCMDString puts the report ID first and gives the same "0x.." text whether the
            // bytes are passed one by one or as an array.
            Assert.Equal("0x0E,0xA3,0x01,0x00,0x40", rows[0, 1]);
            Assert.True(GBV.Globe_M[0].DCS.vbDecode(3, rows));

            Assert.Equal(2, port.Written.Count);
            Assert.Equal(new byte[] { 0x0E, 0xA3, 0x01, 0x00, 0x40 }, port.Written[0].Take(5));
            Assert.Equal(new byte[] { 0x0E, 0xA3, 0x01, 0x00, 0xC0 }, port.Written[1].Take(5));
        }

        [Fact]
        public void ConsoleCommandWithCommaAndSpace_IsSentAsTyped()
        {
            var port = new RecordingPort();
            USBHID.lsMain_USBDevInfo = new List<USBHID.USB_DevInfo> { new USBHID.USB_DevInfo { Port = port, stDeviceType = USBHID.DEV_INTERFACE_TYPE.HID } };

            // The spaces after the commas must not change the bytes: the first five written bytes
            // must equal the typed values.
            new Consolefm().vfWriteUSB("0x03, 0xA3, 0x01, 0x00, 0x60");

            Assert.Equal(new byte[] { 0x03, 0xA3, 0x01, 0x00, 0x60 }, port.Written[0].Take(5));
        }
    }
}
