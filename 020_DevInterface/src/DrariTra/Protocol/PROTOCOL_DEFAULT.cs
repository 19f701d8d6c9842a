/*
 * Builds and runs command scripts for a touch controller reached over USB HID or through a USB
 * bridge, for the device at index iDev. Each script row holds a Script_Type name and a hex packet
 * made by vsCMDString. A query row is followed by a reply descriptor, built from vsCMDString_Q
 * plus ReturnCommand or ReturnDataFormat, that names the fields to capture and their byte offsets.
 * Methods taking ref inCMDLen and strData append rows, and some of them also run the whole script;
 * the rest build a local array and pass it to DCS.vbDecode. Captured fields are then read by name
 * from the shared ICMemory dictionary through GetVal, after vfProtocolInit has registered the enum
 * names.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using MyTool;
using System.Windows.Forms;
using System.Diagnostics;
using GlobeVariable;
using MelvaDor;
using DrariTra;

namespace DrariTra.Protocol
{
    /// <summary>
    /// Many virtual members here do nothing in the base class or return fixed values such as false,
    /// true, null or an empty array without touching the device; subclasses can override them. The
    /// non-virtual helpers build packets, poll flags and read or write the named values that every
    /// caller shares.
    /// </summary>
    public class PROTOCOL_DEFAULT
    {

        /// <summary>
        /// Column 0 of each row stores one of these names through ToString, so the member names
        /// themselves are the script vocabulary handed to vbDecode. Renaming a member changes the
        /// text that every row carries.
        /// </summary>
        public enum Script_Type
        {
            USB_Write,
            USB_Query,
            USB_QueryRespons,
            USB_QueryFeatureRespons,
            Delay,
            USB_WriteAC,

            USB_CDCData,//for CDC向下撈資料

            /// <summary>
            /// vfGetNoiseFre_Data_V6 builds rows of this type on the HID path. Their field list
            /// checks the report ID at byte 0 and 0xF2 at byte 1.
            /// </summary>
            USBReadFeature,
            Continue_Interrupt_In
        }
        /// <summary>Columns of a script row: strData[row, Script_Type] and strData[row, Packet].
        /// </summary>
        public enum Step_Inf
        {
            Script_Type = 0,
            Packet = 1
        }
        /// <summary>Reply layouts: Format2 puts the command code at byte 2, as ReturnDataFormat(0x02, ...).
        /// </summary>
        public enum packet
        {
            Format2 = 2
        }
        /// <summary>Different touch panel size
        /// <para>Multiple column packet</para>
        /// </summary>
        public enum Screen
        {
            /// <summary>
            /// vfProtocolInit registers each of these eight names in ICMemory with the value 0, so
            /// SetVal can store them and GetVal can read them back.
            /// </summary>
            ScreenInfoXmin,
            ScreenInfoYmin,
            ScreenInfoXmax,
            ScreenInfoYmax,

            AAXmin,
            AAYmin,
            AAXmax,
            AAYmax,
        }
        /// <summary>Command setting definition
        /// </summary>
        public class CMD_Def
        {
            /// <summary>
            /// Command byte that Get_BusyFlag sends. The reply must echo this value at byte 2
            /// before SystemBusy is taken from byte 4.
            /// </summary>
            public readonly int TPCMD_SystemBusy = 0x80;
            /// <summary>
            /// SetTestMode, SetEngineerMode and SetBridgeRepeatStart send this value as a single
            /// byte. SetTouchMode shifts it into the high byte of its two-byte parameter.
            /// </summary>
            public enum _SWITCH
            {
                Dis = 0x00,
                En = 0x01
            }

            /// <summary> packet structure
            /// </summary>
            public struct _Key_Template_
            {
                public int _FingerID;
                public Point Start_Point;
                public int Btn_W;
                public int Btn_H;

                public _Key_Template_(int _ID, Point Start_Point, int Btn_W, int Btn_H)
                {
                    this._FingerID = _ID;
                    this.Start_Point = Start_Point;
                    this.Btn_W = Btn_W;
                    this.Btn_H = Btn_H;
                }
            }

            public enum enKey_Mode
            {
                NO_Key = 0x00,
                HW_Key_1 = 0x01,
                HW_Key_2 = 0x02,
                Virtual_Key = 0x03,
                FW_disable = 0xFF,
            }

            /// <summary>Objequest destination setting
            /// </summary>
            public enum DevObject
            {
                Master = 0xFF,
                Slave = 0x00,
            }
            /// <summary>I2C trigger mode setting
            /// </summary>
            public enum I2C_TRIGER_CONFIG
            {
                /// <summary>
                /// vfSetI2CAddConfig0 sends the chosen value as the third byte of its trailing
                /// 0x01,0x10 block.
                /// </summary>
                LowLevel_Trigger = 0x00,
                FallingEdge_Trigger = 0x81,
                RisingEdge_Trigger = 0x83,
                HighLevel_Trigger = 0x84,
            }
            /// <summary>Engineering parameter commands
            /// </summary>
            public enum TP_CMD_0X2
            {
                Get_PanelInfo_20 = 0x20,
                Get_ScreenInfo_21 = 0x21,
                Get_KeyInfo_22 = 0x22,
                Get_CDC_DataBytes_25 = 0x25,
            }
            /// <summary>Engineering parameter commands
            /// </summary>
            public enum TP_CMD_0X4
            {
                /// <summary>
                /// Get_ProtocolVersion and Get_TuningVersion send members of this enum.
                /// Get_FirmwareVersion sends the literal 0x40, and the dual-USB variant expects
                /// 0x45, the value of Get_FirmwareVersion_DualUSB, in the reply.
                /// </summary>
                Get_FirmwareVersion_40 = 0x40,
                Get_ProtocolVersion_42 = 0x42,
                Get_CorelVersion_43 = 0x43,
                Get_TuningVersion_44 = 0x44,
                Get_FirmwareVersion_DualUSB = 0x45,
            }

            /// <summary>Engineering parameter commands
            /// </summary>
            public enum TP_CMD_0X6
            {
                /// <summary>
                /// Several methods send these codes as literals rather than through the enum: 0x60
                /// in SetSoftReset, 0x63 in Set_EraseDataFlash and EndTurningParameter, 0x68 in
                /// Get_FWSupportModes and Set_FW_Tuning_Mode, and 0x6A, 0x6C and 0x6D in the
                /// test-info setters. Get_TuningCRC_6502 sends R_W_Parameter_65 through the enum.
                /// </summary>
                Set_SWReset_60 = 0x60,
                Get_MCU_KernelVersion_61 = 0x61,

                Set_TurningParameter_63 = 0x63,
                Set_BlockBox_64 = 0x64,
                R_W_Parameter_65 = 0x65,
                Set_ScanChannelInfo_67 = 0x67,
                Get_FWSupportMode_68 = 0x68,
                Set_FreqScanInfo_69 = 0x69,
                Set_ShortTest_Para_6A = 0x6a,//En/Dis
                Set_P2PTest_Info_6C = 0x6c,
                Set_Open_Delta_Info_6D = 0x6D,
            }
            /// <summary>Engineering parameter commands
            /// </summary>
            public enum TP_CMD_0XC
            {
                /// <summary>0xC0(Verify Firmware Mode)
                /// </summary>
                Get_CheckMode_C0 = 0xC0,
                /// <summary>0xC1(APP Mode Enable)
                /// </summary>
                Set_AP_Mode_C1 = 0xC1,
                /// <summary>0xC2(Bootloader Mode Enable)
                /// </summary>
                Set_BL_Mode_C2 = 0xC2,

                /// <summary>0xC3(R/C driver IC Firmware Access Mode)
                /// </summary>
                Write_ROM_Data_C3 = 0xC3,

                /// <summary>0xC4(Enable Access Mode)
                /// </summary>
                Set_Write_En_C4 = 0xC4,
                /// <summary>0xC5(ROM Read Enalbe)
                /// </summary>
                Set_ROM_En_C5 = 0xC5,
                /// <summary>0xC7(Get Verification Code Mode)
                /// </summary>
                Get_Verify_Code_C7 = 0xC7,
                /// <summary>0xC8(Set ROM Read StartAddr)
                /// </summary>
                Set_ROM_Read_StartAddr_C8 = 0xC8,
                /// <summary>0xC9(Set DLE Buff Size)
                /// </summary>
                Set_Single_Write_Len_C9 = 0xC9,
                /// <summary>0xCA(Get Data Checksum)
                /// </summary>
                Get_Data_ChkSum_CA = 0xCA,

                /// <summary>0xCB(Set Slave IC System Function 0x00 : Release reset 0x01 : Erase blockbox 0xFF: SW reset)
                /// </summary>
                Set_Slave_Func_CB = 0xCB,
                /// <summary>0xCC(Set Write_En 0x5A)
                /// </summary>
                Set_Write_En_CC = 0xCC,
                /// <summary>0xCD(Get CRC16)
                /// </summary>
                Get_RangeCRC16_CD = 0xCD,
                /// <summary>0xCE(Set Erase)
                /// </summary>
                Set_FlashErase_CE = 0XCE,
                /// <summary>0xCF(for blockbox)
                /// </summary>
                BlockCRC_CF = 0xCF,

                /// <summary>0xB0(Set Write_En Command for 6502 only)
                /// </summary>
                Write_ROM_Data_B0 = 0xB0,
                /// <summary>(Set Firmware SW Reset for DualUSB Only) 
                /// </summary>
                Set_FW_Reset_DualUSB_AB = 0x60,
            }
            /// <summary>Engineering parameter commands
            /// </summary>
            public enum TP_CMD_0XE
            {
                Get_AllDriven_X_Data = 0xE0,
                Get_AllDriven_Y_Data = 0xE1,
                /// <summary>(0xE8)Disable all agents except CDC
                /// </summary>
                Get_Key_CDC_E8 = 0xE8,
                Set_NoiseFreq_E4 = 0xE4,
                Get_FrameDataX_E6 = 0xE6,
                Set_Initial_EF = 0xEF,
            }
            /// <summary>Engineering parameter commands
            /// </summary>
            public enum TP_CMD_0XF
            {
                /// <summary>(0xF0)Master End commands
                /// <para>01:DRV_LINE_MONITOR</para>
                /// <para>02:IU Test Mode</para>
                /// <para>04:LowPower</para>
                /// <para>05:SuspendMode</para>
                /// <para>09:SelfBypassMode</para>
                /// <para>0B:CalcDelta</para>
                /// <para>0C:Ssre resolution</para>
                /// <para>0D:LineTimeMode</para>
                /// <para>0E:DumpV0toVref</para>
                /// <para>0F:Check_key_Mode</para>
                /// <para>10:Turningparameter</para>
                /// <para>11:Sensing</para>
                /// <para>13:BL_Demo_Mode</para>
                /// <para>14:IPIOperatingMode</para>
                /// <para>16:Repeat Mode</para>
                /// <para>17:CSV1MonitorMode</para>
                /// <para>18:CSV2MonitorMode</para>
                /// <para>19:TestMode</para>
                /// <para>1A:socket_Assembly/ITO short</para>
                /// <para>1B:IQKEY_FFT_LCMTest</para>
                /// <para>1C:Proprietary information dump</para>
                /// <para>1D:Proprietary information Write</para>
                /// <para>1E:Voltage made use of standard</para>
                /// <para>1F:Engineering mode</para>
                /// <para>20:Pen mode</para>
                /// <para>21:LowPower sleep mode</para>
                /// <para>22:Mutual open</para>
                /// <para>23:Mutual open long gen2</para>
                /// </summary>
                Set_Mode_Control_F0 = 0xF0,
                /// <summary>(0xF1)Slave End commands
                /// <para>01:TestMode</para>
                /// </summary>
                Set_CDC_Initial_F1 = 0xF1,
                /// <summary>(0xF2)
                /// </summary>
                Get_CDC_Raw_Data_F2 = 0xF2,
                /// <summary>(0xF3)
                /// <para>D3:RelativeMode</para>
                /// </summary>
                Set_AllPoint_F3 = 0xF3,
                /// <summary>(0xF3)
                /// <para>D3:RelativeMode</para>
                /// </summary>
                Get_CurMode_V6_F3 = 0xF3,
                /// <summary>
                /// vfSetProtocolMode sends this code followed by one ProtocolMode byte, then queues
                /// a delay row with the text "3".
                /// </summary>
                Set_ProtocolMode = 0xF4,
                /// <summary>(0xF5)設定TP強制進入測試指令
                /// <para>0x00: Disable For wins7</para>
                /// <para>0xFA : Enable For wins7</para>
                /// <para>0x55 : Disable For wins8</para>
                /// <para>0xAA : Enable For wins8</para>
                /// <para>0x01 : Disable For winsxp</para>
                /// <para>0x10 : Enable For winsxp</para>
                /// </summary>
                Set_TPEnhanceTestMode = 0xF5,
                Set_ScanChannelInfo_V3_FA = 0xFA,
                /// <summary>(0xFE)Slave(Hidden) End commands
                /// </summary>
                Set_Key_SMB_Freq_FE = 0xFE
            }

            /// <summary>MCU 溝通狀態
            /// </summary>
            public enum enum_STATUS
            {
                /// <summary>
                /// Member names double as ICMemory keys, and vfProtocolInit registers all of them.
                /// Some readers build names from a pattern (ModeCheck_n, MODE_MSG_n, GetCRC16_Hn,
                /// GetCRC16_Ln). A built name only matches a registered key for indices that exist
                /// here: 0 to 4 for the mode pair and 0 to 7 for the CRC pair.
                /// </summary>
                TouchMode = 0,
                ModeCheck_0 = 1,
                MODE_MSG_0 = 2,
                ModeCheck_1 = 3,
                MODE_MSG_1 = 4,
                ModeCheck_2 = 5,
                MODE_MSG_2 = 6,
                ModeCheck_3 = 7,
                MODE_MSG_3 = 8,
                ModeCheck_4 = 9,
                MODE_MSG_4 = 10,
                /// <summary>
                /// Holds the byte that Get_BusyFlag reads. The PollingBusy variants return true on
                /// 0x50. Two of them stop at once on 0, and all three substitute 0x51 when the
                /// global I2C error flag is set.
                /// </summary>
                SystemBusy = 11,
                /// <summary>
                /// SetWaitAckFlag resets this value to 0 before an acknowledged request. WaitAck
                /// and WaitAck_CDC_ do not test this value; they test HID_Receive_ACK and input
                /// byte 4.
                /// </summary>
                HID_ACK = 12,
                FWSupportModes = 13,
                GetCRC16_L0 = 14,
                GetCRC16_H0 = 15,
                GetCRC16_L1 = 16,
                GetCRC16_H1 = 17,
                GetCRC16_L2 = 18,
                GetCRC16_H2 = 19,
                GetCRC16_L3 = 20,
                GetCRC16_H3 = 21,
                GetCRC16_L4 = 22,
                GetCRC16_H4 = 23,
                GetCRC16_L5 = 24,
                GetCRC16_H5 = 25,
                GetCRC16_L6 = 26,
                GetCRC16_H6 = 27,
                GetCRC16_L7 = 28,
                GetCRC16_H7 = 29,

                /// <summary>
                /// ReadChecksum_CA maps these four names to reply bytes 4 through 7 and prints them
                /// from B3 down to B0.
                /// </summary>
                GetCheckSum_B0 = 30,
                GetCheckSum_B1 = 31,
                GetCheckSum_B2 = 32,
                GetCheckSum_B3 = 33,


            }

            /// <summary>TP version information
            /// </summary>
            public enum enum_VERSION
            {
                /// <summary>Bridge version information
                /// </summary>
                BrgVer0,
                BrgVer1,
                BrgVer2,
                BrgVer3,
                /// <summary>MCU Kernel version information
                /// </summary>
                MCU_Kernel_Ver0,
                MCU_Kernel_Ver1,
                MCU_Kernel_Ver2,
                MCU_Kernel_Ver3,
                MCU_Kernel_Ver4,
                MCU_Kernel_Ver5,
                /// <summary>Module version information
                /// </summary>
                ModuleName_0,
                ModuleName_1,
                ModuleName_2,
                ModuleName_3,
                ModuleName_4,
                ModuleName_5,
                ModuleName_6,
                ModuleName_7,
                ModuleName_8,
                ModuleName_9,
                ModuleName_10,
                ModuleName_11,
                ModuleName_12,
                ModuleName_13,
                ModuleName_14,
                ModuleName_15,
                ModuleName_16,
                ModuleName_17,
                ModuleName_18,
                ModuleName_19,
                ModuleName_20,
                ModuleName_21,
                ModuleName_22,
                ModuleName_23,
                ModuleName_24,
                ModuleName_25,

                /// <summary>Protocol version
                /// </summary>
                Protocol_Ver0,
                Protocol_Ver1,
                Protocol_Ver2,
                /// <summary>Firmware version
                /// </summary>
                Firmware_Ver0,
                Firmware_Ver1,
                Firmware_Ver2,
                Firmware_Ver3,
                Firmware_Ver4,
                Firmware_Ver5,
                Firmware_Ver6,
                Firmware_Ver7,
                /// <summary>Core core version
                /// </summary>
                Core_Ver0,
                Core_Ver1,
                Core_Ver2,
                Core_Ver3,
                Core_Ver4,
                Core_Ver5,
                Core_Ver6,
                Core_Ver7,
                /// <summary>
                /// ReturnCommand selects members by substring, so "Tuning_Ver" picks only these
                /// four names and not the Tuning_Mode entries below. Adding a member whose name
                /// contains an existing keyword, such as Firmware_Ver or BrgVer, lengthens the
                /// field list of every reader that passes a count of 0.
                /// </summary>
                Tuning_Ver0,
                Tuning_Ver1,
                Tuning_Ver2,
                Tuning_Ver3,
                /// <summary>Tunning Protocol Mode
                /// </summary>
                Tuning_Mode0,
                Tuning_Mode1,
                Tuning_Mode2,
            }

            /// <summary>Scanning Channel setting
            /// </summary>
            public enum enum_ScanChInfo_v3
            {
                D0 = 0x00,
                D1 = 0x01,
                D2_NC = 0x02,
                D3 = 0x03,
                D4_NC = 0x04,
                D5_NC = 0x05,
                D6_NC = 0x06,
                D7_NC = 0x07,
                D8_NC = 0x08,
                D9_NC = 0x09,
                D10_NC = 0x0A,
                D11_NC = 0x0B,
                D12_NC = 0x0C,
                D13_NC = 0x0D,
                D14_NC = 0x0E,
                D15_NC = 0x0F,
                D16_NC = 0x10,
                D17_NC = 0x11,
                D18 = 0x12,
                D19 = 0x13,
                D20 = 0x14,
                D21 = 0x15,
                D22 = 0x16,
                D23 = 0x17,
                D24 = 0x18,
                D25 = 0x19,
            }
            public enum enum_ScanChInfo_v6
            {
                D0 = 0x00,
                D1 = 0x01,
                D2 = 0x02,
                D3 = 0x03,
                D4 = 0x04,
                D5 = 0x05,
                D6 = 0x06,
                D7 = 0x07,
            }
            /// <summary>Key information setting(v3.3)
            /// </summary>
            public enum enum_KeyInfo_v3
            {
                /// <summary>
                /// Offsets within a key-information block. A shared width and height come first as
                /// high/low byte pairs at 0 to 3. Each of the ten keys then takes five bytes (ID, X
                /// high/low, Y high/low), so key n starts at 4 + 5*(n-1) and key 10 starts at 49.
                /// </summary>
                Key_Width_H = 0,
                Key_Width_L = 1,
                Key_Height_H = 2,
                Key_Height_L = 3,
                Key_ID_1 = 4,
                Key_X1_H = 5,
                Key_X1_L = 6,
                Key_Y1_H = 7,
                Key_Y1_L = 8,
                Key_ID_2 = 9,
                Key_X2_H = 10,
                Key_X2_L = 11,
                Key_Y2_H = 12,
                Key_Y2_L = 13,
                Key_ID_3 = 14,
                Key_X3_H = 15,
                Key_X3_L = 16,
                Key_Y3_H = 17,
                Key_Y3_L = 18,
                Key_ID_4 = 19,
                Key_X4_H = 20,
                Key_X4_L = 21,
                Key_Y4_H = 22,
                Key_Y4_L = 23,
                Key_ID_5 = 24,
                Key_X5_H = 25,
                Key_X5_L = 26,
                Key_Y5_H = 27,
                Key_Y5_L = 28,
                Key_ID_6 = 29,
                Key_X6_H = 30,
                Key_X6_L = 31,
                Key_Y6_H = 32,
                Key_Y6_L = 33,
                Key_ID_7 = 34,
                Key_X7_H = 35,
                Key_X7_L = 36,
                Key_Y7_H = 37,
                Key_Y7_L = 38,
                Key_ID_8 = 39,
                Key_X8_H = 40,
                Key_X8_L = 41,
                Key_Y8_H = 42,
                Key_Y8_L = 43,
                Key_ID_9 = 44,
                Key_X9_H = 45,
                Key_X9_L = 46,
                Key_Y9_H = 47,
                Key_Y9_L = 48,
                Key_ID_10 = 49,
                Key_X10_H = 50,
                Key_X10_L = 51,
                Key_Y10_H = 52,
                Key_Y10_L = 53,
            }
            /// <summary>v2.0 USB bridge related commands
            /// </summary>
            public enum Bridge_CMD
            {
                /// <summary>Customer inside the information block search for bridge IC information
                /// </summary>
                _0XAD = 0xAD,
                /// <summary>Reply to the Report ID command (0x0F)
                /// </summary>
                _0XAC = 0Xac,
                /// <summary>Get the current firmware version
                /// </summary>
                Get_Bridge_Version_02 = 0X02,
                /// <summary>Enable / Disable engineering mode
                /// </summary>
                Set_EngineerMode_F1 = 0xF1,
                /// <summary>Enable / Disable testing
                /// </summary>
                Set_TestMode_F2 = 0xF2,
                /// <summary>GPIO set to Interrupt mode
                /// </summary>
                Set_IntMonitor_F3 = 0XF3,
                /// <summary>Bridge IC mode set to passthrough mode
                /// <para>0x00: Disable</para>
                /// <para>0x01: Enable</para>
                /// </summary>
                Set_BridgeAckMode_F4 = 0XF4,

                /// <summary>Initial UM Bridge (0.11/ 0.13um) I2C of GPIO 0 and 1 as isr & sclk.(For Outside)
                /// </summary>
                Key_I2C_Config_B7_V2X_81 = 0x81,
                /// <summary>Initial UM Bridge (28nm) I2C of GPIO 0 and 1 as isr & sclk.
                /// <para>B3,FW_Address</para>
                /// <para>B4,I2C_Trigger_Mode per the following settings.
                /// <para>0x00:Low Level Trigger.</para>
                /// <para>0x81:Falling Edge Trigger.</para>
                /// <para>0x83:Rising Edge Trigger.</para>
                /// <para>0x84:High Level Trigger.</para>
                /// </para>
                /// </summary>
                Key_I2C_Config_B7_V3X_82 = 0x82,
                /// <summary>Initial UM Bridge (28nm) I2C of GPIO 1 and 3 as isr & sclk.
                /// <para>B3,FW_Address</para>
                /// <para>B4,I2C_Trigger_Mode per the following settings.
                /// <para>0x00:Low Level Trigger.</para>
                /// <para>0x81:Falling Edge Trigger.</para>
                /// <para>0x83:Rising Edge Trigger.</para>
                /// <para>0x84:High Level Trigger.</para>
                /// </para>
                /// </summary>
                Key_I2C_Config_B7_V3012X_87 = 0x87,

                /// <summary>Disable I2C module.
                /// <para>0x00: Don't Wait ready_isr</para>
                /// <para>0x01: Wait Ready_isr</para>
                /// </summary>
                Key_I2C_Pwr_Dis_05 = 0x05,
                /// <summary>Re-initialize I2C module.
                /// </summary>
                Key_I2C_Pwr_En_0B = 0x0B,
                /// <summary>there are two Modis for I2C.
                /// </summary>
                Key_I2C_WStopControl_12 = 0x12,
                /// <summary>IO power setting.
                /// <para>B2,VCC 1.8v = 0x01, VCC 3.3v = 0x00.</para>
                /// <para>B3_4,adjust voltage value (x10mv).</para>
                /// </summary>
                Key_IO_Power_0E = 0x0E,
                /// <summary>HOST Delay Time setting.
                /// </summary>
                Key_HostDelay_06 = 0x06,
                /// <summary>New UM Bridge IC has only one I2C.(When use this setting, there are only CMD_I2C_CONFIG_XX.)
                /// <para>B2,FW_Address</para>
                /// <para>B3,I2C_Trigger_Mode per the following settings.
                /// <para>CMD_I2C_CONFIG_RST_LOW = 0x00,</para>
                /// <para>CMD_I2C_CONFIG_INT_TRI_FullChipInt = 0x80,</para>
                /// <para>CMD_I2C_CONFIG_INT_TRI_FullChipInt_En = 0x81,</para>
                /// <para>CMD_I2C_CONFIG_INT_TRI_NONE = 0x82</para>
                /// </para>
                /// </summary>
                Key_I2C_Config_01 = 0x01,
                Key_I2C_Config_00 = 0x00,
                Key_I2C_Config_B4_V1X_09 = 0x09,
                /// <summary>Master Initial UM Old Bridge (0.11/ 0.13um)  I2C of GPIO0 and GPIO1 as isr & sclk.(V2.X)
                /// <para>B3,FW_Address</para>
                /// <para>B4,I2C_Trigger_Mode per the following settings.
                /// <para>0x00:Low Level Trigger.</para>
                /// <para>0x80:Falling Edge Trigger.</para>
                /// <para>0x82:Rising Edge Trigger.</para>
                /// <para>0x83:High Level Trigger.</para>
                /// </para>
                /// </summary>
                Key_I2C_Config_B4_V2X_01 = 0x01,
                /// <summary>Bridge IC I2C of GPIO1 and GPIO3 as isr & sclk. (V3.X)
                /// <para>B3,FW_Address</para>
                /// <para>B4,I2C_Trigger_Mode per the following settings.
                /// <para>0x00:Low Level Trigger.</para>
                /// <para>0x80:Falling Edge Trigger.</para>
                /// <para>0x82:Rising Edge Trigger.</para>
                /// <para>0x83:High Level Trigger.</para>
                /// </para>
                /// </summary>
                Key_I2C_Config_B4_V3X_1F = 0x1f,
                /// <summary>Bridge IC I2C of GPIO2 and GPIO3 as isr & sclk.(V3.X)
                /// <para>B3,FW_Address</para>
                /// <para>B4,I2C_Trigger_Mode per the following settings.
                /// <para>0x00:Low Level Trigger.</para>
                /// <para>0x80:Falling Edge Trigger.</para>
                /// <para>0x82:Rising Edge Trigger.</para>
                /// <para>0x83:High Level Trigger.</para>
                /// </para>
                /// </summary>
                Key_I2C_Config_B4_V3012_20 = 0x20,
                /// <summary>Master Initial I2C of GPIO0 and GPIO1 as "isr & sclk" (call Master's API "Setup what INT trigger mode Master I2C have.
                /// <para>Don't Use this command, use instead Handheld_Vxx_I2C_Config</para>
                /// </summary>
                Key_I2C_Config_B5_10 = 0x10,
            }

            /// <summary>Report ID1 Respone bylen
            /// </summary>
            public enum en_InBufferSize
            {
                /// <summary>
                /// ReturnCommand has a separate branch for this type. It parses the keyword as a
                /// member name and numbers the fields keyword0, keyword1 and so on up to Counts.
                /// </summary>
                Size_4096_ = 4096
            }
        }

        /// <summary>Key light information
        /// </summary>
        public class _Key_Prototype_
        {
            /// <summary>
            /// The constructor unboxes inKey_Mode to this type, so the argument must box an
            /// enKey_Mode or an int, or the cast throws InvalidCastException.
            /// </summary>
            public CMD_Def.enKey_Mode Key_Mode;
            public CMD_Def._Key_Template_[] Key_Template;
            /// <summary>
            /// Nothing in this class assigns this field, so it stays null until set from outside.
            /// </summary>
            public CMD_Def._Key_Template_[] Key_ScreenPosition;
            public _Key_Prototype_(object inKey_Mode, object KeyArry)
            {
                Key_Mode = (CMD_Def.enKey_Mode)inKey_Mode;
                // KeyArry must be null or a List<_Key_Template_>; a null leaves Key_Template null.
                if (KeyArry != null)
                {
                    Key_Template = ((List<CMD_Def._Key_Template_>)KeyArry).ToArray();
                }
            }
        }
        /// <summary>
        /// SetBridge_INT_Status sends INT_DISABLE as F3,00 and the two edge values as F3,01
        /// followed by the value. SetEngineerMode appends the value as a byte when it disables
        /// engineer mode on a bridge.
        /// </summary>
        public enum GPIO_INT_TYPE
        {
            INT_DISABLE = 0xFF,
            RISING_EDGE = 0x01,
            FALLING_EDGE = 0x00,
        }
        /// <summary>
        /// vfSetProtocolMode sends the chosen member as the single parameter byte of the 0xF4
        /// command.
        /// </summary>
        public enum ProtocolMode
        {
            DefaultMode = 0x50,
            IlitekMode = 0x51,
            WelrovikMode = 0x51
        }


        public string ProtocolName = "";
        /// <summary>
        /// Within this class, this instance is read only for its TPCMD_SystemBusy value in
        /// Get_BusyFlag.
        /// </summary>
        public CMD_Def Default_CMD = new CMD_Def();
        public int m_iMaxPacketSize;
        /// <summary>
        /// Index into the per-device global tables (Globe_M, CDC_M, Home_M, Firmware_M,
        /// bBridges_Pwr_En, lsMain_USBDevInfo). The constructor sets it, and every device access in
        /// this class goes through it.
        /// </summary>
        private int iDev = -1;
        /// <summary>Constructor
        /// </summary>
        public PROTOCOL_DEFAULT(int inIndex)
        {
            iDev = inIndex;
            ProtocolName = "Default Protocol";

        }
        /// <summary>Leave the interrupt.
        /// </summary>
        public void Stop_ListenInterrupt()
        {
            // Only clears bReadThread_En. Int_InDataType keeps its last value until
            // Start_ListenInterrupt sets it again.
            GBV.Globe_M[iDev].bReadThread_En = false;
        }

        /// <summary>Fields of ReportID
        /// </summary>
        public virtual int GetReportID()
        {
            // The base class returns 0. The methods shown here take their report bytes from
            // GBV.REPORT_ID values or literals rather than from this.
            return 0x00;
        }

        /// <summary>Bridge Handshaking Procedure
        /// </summary>
        public virtual bool Get_BridgeVersion(ref int inCMDLen, ref string[,] strData, out int[] Parameter)
        {
            // The bridge version request is 0xA2 with the single parameter 0x02. It does not use
            // the 0xA3 write/read header that the controller commands use.
            strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA2, 0x02);
            inCMDLen++;
            // Dropping the last character of "BrgVer0" gives the prefix "BrgVer". ReturnCommand
            // matches it to four names: "BrgVer0,4;BrgVer1,5;BrgVer2,6;BrgVer3,7:".
            string enumType = CMD_Def.enum_VERSION.BrgVer0.ToString();
            enumType = enumType.Remove(enumType.Length - 1);
            string strExItemCMD = ReturnCommand(typeof(CMD_Def.enum_VERSION), enumType, 4);
            strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();
            // The reply must carry 0x02 at byte 2 and a length of 4 at byte 3; the four version
            // bytes are then taken from byte 4 onward.
            strData[inCMDLen, 1] = vsCMDString_Q((int)CMD_Def.Bridge_CMD.Get_Bridge_Version_02, 0x02, 0x04, 0x03) + strExItemCMD;
            inCMDLen++;
            // vbDecode receives the full row count, so any rows the caller queued in strData
            // before this call run in the same pass.
            bool T = GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);

            // ClearBuff reassigns the caller's inCMDLen and strData through its out parameters, so
            // whatever the caller held before is replaced.
            MyTool.Tool.ClearBuff(out inCMDLen, out strData);

            // Splitting on ';' leaves the final ':' on the last offset, not on the name, so
            // Split(',')[0] still yields clean names. Parameter receives BrgVer0 to BrgVer3 in
            // order.
            string[] strG_Array = strExItemCMD.Split(';');

            Parameter = new int[strG_Array.Length];
            for (int i = 0; i < strG_Array.Length; i++)
            {
                string strVa = strG_Array[i].Split(',')[0];
                Parameter[i] = GetVal(strVa);
            }
            return T;
        }
        #region CRC & CheckSum
        /// <summary>
        /// The base class returns false and an empty array without sending anything.
        /// </summary>
        public virtual bool ReadBlockCRC(int iBlock, out int[] returnData)
        {
            returnData = new int[] { };
            return false;
        }

        /// <summary>
        /// Only queues the erase; the caller runs it. The count 0x06 covers 0xCE, three address
        /// bytes and two count bytes, and the read length is 0.
        /// </summary>
        public virtual void SetSectorErase(ref int inCMDLen, ref string[,] strData, uint StartAddress, int SectorCounts)
        {
            int iReadDataLength = 0x06;
            int iReadLength = 0x00;
            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            // Address and count go low byte first. Bits above 24 of the address and above 16 of
            // the count are dropped. For address 0x012345 and 2 sectors the tail is
            // 0xCE,0x45,0x23,0x01,0x02,0x00. The masked address parts are uint values, which
            // vsCMDString handles in its last branch.
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, iReadDataLength, iReadLength,
                       (int)CMD_Def.TP_CMD_0XC.Set_FlashErase_CE, (StartAddress & 0xFF), ((StartAddress & 0xFF00) >> 8), ((StartAddress & 0xFF0000) >> 16), (SectorCounts & 0xFF), ((SectorCounts & 0xFF00) >> 8));
             inCMDLen++;
        }

        /// <summary>Read CRC
        /// </summary>
        public bool Read_AP_CRC_C7(int iIC_Mounts, out string returnStrData)
        {

            // Each IC returns a two-byte CRC, so the read length is twice the IC count. One byte,
            // 0xC7, is written.
            int iReadDataLength = iIC_Mounts * 2;
            int iReadLengrh = 0x01;

            int TotalLen = 0;
            string[,] strData = new string[20, 2];
            strData[TotalLen, 0] = Script_Type.USB_Query.ToString();
            strData[TotalLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, iReadLengrh, iReadDataLength, 0xC7);
            TotalLen++;
            string strRawData = "";

            // Fields start at byte 4, two per IC, low byte first. IC 1 gives GetCRC16_H1 at 5 and
            // GetCRC16_L1 at 4; IC 2 gives H2 at 7 and L2 at 6. Names start at index 1, and
            // vfProtocolInit registers indices only up to 7.
            for (int i = 1; i <= iIC_Mounts; i++)
            {
                strRawData += string.Format("GetCRC16_H{0},{1};GetCRC16_L{0},{2};", i, 0x04 + ((i - 1) * 0x02) + 1, 0x04 + ((i - 1) * 0x02));
            }
            // Drops the final ';'. The closing ':' is added when the response row is built.
            strRawData = strRawData.Remove(strRawData.Length - 1, 1);

            strData[TotalLen, 0] = Script_Type.USB_QueryRespons.ToString();
            strData[TotalLen, 1] = vsCMDString_Q(0xC7, 0x02, iReadDataLength, 0x03) + strRawData + ":";
            TotalLen++;
            bool bReturn = GBV.Globe_M[iDev].DCS.vbDecode(TotalLen, strData);

            MyTool.Tool.ClearBuff(out TotalLen, out strData);
            string[] strG_Array = strRawData.Split(';');
            returnStrData = "";
            // Each CRC is printed as "0x", then the high byte, then the low byte, then a space.
            // Two ICs reading 0x1234 and 0xABCD give "0x1234 0xABCD ". Any name with no stored
            // value reads as 0.
            foreach (string field in strG_Array)
            {
                string strVa = field.Split(',')[0];

                if (strVa.Contains("_H"))
                {
                    returnStrData += "0x";
                }
                returnStrData += string.Format("{0:X2}", GBV.Globe_M[iDev]._Protocol_.GetVal(strVa));

                if (strVa.Contains("_L"))
                {
                    returnStrData += " ";
                }
            }

            return bReturn;

        }

        /// <summary>
        /// The base class returns false and an empty string.
        /// </summary>
        public virtual bool Read_DualUSB_Checksum_C7(int iDelay, out string returnStrData)
        {
            returnStrData = "";
            return false;
        }

        #endregion CRC & CheckSum
        #region Version
        /// <summary>Get TP FW version
        /// </summary>
        public bool Get_FirmwareVersion(out int[] returnData)
        {
            // Runs at once with its own 40-row array. It writes one byte (0x40) and reads eight
            // back.
            int TotalLen = 0;
            string[,] strData = new string[40, 2];

            int inReadLen = 0x08;
            var enSM_Num = 0x40;
            int inReportID = 0x01;


            strData[TotalLen, 0] = Script_Type.USB_Query.ToString();
            strData[TotalLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, inReportID, inReadLen, enSM_Num);


            TotalLen++;
            // With Counts 0, every enum_VERSION name containing "Firmware_Ver" is used, giving
            // Firmware_Ver0 to Firmware_Ver7 at bytes 4 to 11.
            string strRawData = ReturnCommand(typeof(CMD_Def.enum_VERSION), "Firmware_Ver", 4);

            strData[TotalLen, 0] = Script_Type.USB_QueryRespons.ToString();
            strData[TotalLen, 1] = vsCMDString_Q(enSM_Num, 0x02, inReadLen, 0x03) + strRawData;
            TotalLen++;
            bool bReturn = GBV.Globe_M[iDev].DCS.vbDecode(TotalLen, strData);

            MyTool.Tool.ClearBuff(out TotalLen, out strData);
            var strG_Array = strRawData.Split(';');
            var strTmp = new string[strG_Array.Length];
            // The copy gives the eight bare names. returnData holds their stored values in order
            // whether or not vbDecode succeeded.
            Array.Copy(strG_Array.Select(x => x.Split(',')[0]).ToArray(), 0, strTmp, 0, strTmp.Length);
            returnData = strTmp.Select(x => GetVal(x)).ToArray();
            return bReturn;
        }

        public virtual bool Get_FirmwareVersion_DualUSB(ref int inCMDLen, ref string[,] strData, out int[] returnData)
        {
            int inReadLen = 0x08;
            int inReportID = 0x03;
            var enSM_Num = 0xCB;

            strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();
            // Three bytes are written: 0xCB, 0x80 and 0x40. The variable inReportID holds that
            // byte count of 3.
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, inReportID, inReadLen, enSM_Num, 0x80, 0x40);


            inCMDLen++;
            string strRawData = ReturnCommand(typeof(CMD_Def.enum_VERSION), "Firmware_Ver", 4);

            strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();
            // The reply must carry 0x45 (0x40 + 0x05) at byte 2, not the 0x40 that was sent.
            strData[inCMDLen, 1] = vsCMDString_Q(0x40 + 0x05, 0x02, inReadLen, 0x03) + strRawData;
            inCMDLen++;
            bool bReturn = GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);

            MyTool.Tool.ClearBuff(out inCMDLen, out strData);
            var strG_Array = strRawData.Split(';');
            var strTmp = new string[strG_Array.Length];
            Array.Copy(strG_Array.Select(x => x.Split(',')[0]).ToArray(), 0, strTmp, 0, strTmp.Length);
            returnData = strTmp.Select(x => GetVal(x)).ToArray();
            return bReturn;
        }

        /// <summary>Get TP kernel version
        /// </summary>
        public virtual bool Get_KernelVersion(out int[] returnData)
        {
            int TotalLen = 0;
            int inReadLen = 0x06;
            string[,] strData = new string[40, 2];
            var enSM_Num = 0x61;
            // In AP mode the read grows from 6 to 32 bytes, so the module-name bytes can follow
            // the kernel version.
            if (GBV.TPStudio.NowDeviceFW_Mode == GBV.TPStudio.FW_MODE.AP_MODE)
            {
                inReadLen = 32;
            }
            int inReportID = 0x01;


            strData[TotalLen, 0] = Script_Type.USB_Query.ToString();
            strData[TotalLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, inReportID, inReadLen, enSM_Num);


            TotalLen++;
            string strRawData = "";
            // Counts 4 takes only MCU_Kernel_Ver0 to MCU_Kernel_Ver3 at bytes 4 to 7, although six
            // kernel names exist.
            strRawData = ReturnCommand(typeof(CMD_Def.enum_VERSION), "MCU_Kernel_Ver", 4);

            if (GBV.TPStudio.NowDeviceFW_Mode == GBV.TPStudio.FW_MODE.AP_MODE)
            {
                // Turning the closing ':' into ';' lets the module-name list continue the same
                // descriptor. ModuleName_0 to ModuleName_25 land at bytes 10 to 35, leaving bytes
                // 8 and 9 uncaptured, and returnData then holds 30 values instead of 4.
                strRawData = strRawData.Replace(":", ";");
                strRawData += ReturnCommand(typeof(CMD_Def.enum_VERSION), "ModuleName", 10, 26);
            }

            strData[TotalLen, 0] = Script_Type.USB_QueryRespons.ToString();
            strData[TotalLen, 1] = vsCMDString_Q(enSM_Num, 0x02, inReadLen, 0x03) + strRawData;
            TotalLen++;
            bool bReturn = GBV.Globe_M[iDev].DCS.vbDecode(TotalLen, strData);

            MyTool.Tool.ClearBuff(out TotalLen, out strData);
            var strG_Array = strRawData.Split(';');
            var strTmp = new string[strG_Array.Length];
            Array.Copy(strG_Array.Select(x => x.Split(',')[0]).ToArray(), 0, strTmp, 0, strTmp.Length);

            returnData = strTmp.Select(x => GBV.Globe_M[iDev]._Protocol_.GetVal(x)).ToArray();
            return bReturn;
        }

        /// <summary>Get core version
        /// </summary>
        public virtual bool Get_CoreVersion(out int[] returnData)
        {
            // The base class reports success with a null array, so callers must check for null
            // before reading it.
            returnData = null;
            return true;
        }


        /// <summary>Get TP Tuning Version
        /// </summary>
        public virtual bool Get_TuningVersion(ref int inCMDLen, ref string[,] strData, out int[] returnData)
        {
            int iReadDataLength = 0x04;
            int iReadLengrh = 0x01;


            strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();
            // Writes 0x44 alone and reads four bytes, which are stored as Tuning_Ver0 to
            // Tuning_Ver3 at bytes 4 to 7.
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, iReadLengrh, iReadDataLength, (int)CMD_Def.TP_CMD_0X4.Get_TuningVersion_44);


            inCMDLen++;
            string strRawData = ReturnCommand(typeof(CMD_Def.enum_VERSION), "Tuning_Ver", 4, iReadDataLength);


            strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();
            strData[inCMDLen, 1] = vsCMDString_Q((int)CMD_Def.TP_CMD_0X4.Get_TuningVersion_44, 0x02, iReadDataLength, 0x03) + strRawData;

            inCMDLen++;
            bool bReturn = GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);


            MyTool.Tool.ClearBuff(out inCMDLen, out strData);
            var strG_Array = strRawData.Split(';');
            var strTmp = new string[strG_Array.Length];
            Array.Copy(strG_Array.Select(x => x.Split(',')[0]).ToArray(), 0, strTmp, 0, strTmp.Length);
            returnData = strTmp.Select(x => GetVal(x)).ToArray();
            return bReturn;
        }

        /// <summary>Get tuning CRC
        /// </summary>
        public virtual bool Get_TuningCRC(ref int inCMDLen, ref string[,] strData, out int[] returnData)
        {
            int iReadDataLength = 0x02;
            int iReadLengrh = 0x02;

            CMD_Def.enum_STATUS enStatus_Mode = CMD_Def.enum_STATUS.FWSupportModes;

            strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();
            // Writes 0xCD,0x01 and reads two bytes.
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, iReadLengrh, iReadDataLength, (int)CMD_Def.TP_CMD_0XC.Get_RangeCRC16_CD, 0x01);


            inCMDLen++;

            strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();
            // The two CRC bytes are captured from reply byte 4 (GetCRC16_H0) and byte 5
            // (GetCRC16_L0).
            strData[inCMDLen, 1] = vsCMDString_Q(0, 0x0E, iReadDataLength, 0x03) + string.Format("GetCRC16_H0,{0};GetCRC16_L0,{1};", 0x04, 0x05);

            inCMDLen++;
            bool bReturn = GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);


            MyTool.Tool.ClearBuff(out inCMDLen, out strData);

            // returnData is [byte 4, byte 5] in that order. Direct_GetRangeCRC16 reads the same
            // two names and combines them as byte5 << 8 | byte4.
            string[] szNameArray = { "GetCRC16_H0", "GetCRC16_L0" };
            returnData = new int[szNameArray.Length];

            int i = 0;
            foreach (string name in szNameArray)
            {
                returnData[i++] = GetVal(name);
            }

            return bReturn;
        }

        /// <summary>Get tuning CRC status (6502)
        /// </summary>
        public virtual bool Get_TuningCRC_6502(ref int inCMDLen, ref string[,] strData, ref int status)
        {
            int iReadDataLength = 0x01;
            int iReadLengrh = 0x02;

            CMD_Def.enum_STATUS enStatus_Mode = CMD_Def.enum_STATUS.FWSupportModes;

            strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();
            // Writes 0x65,0x02 and reads one byte, which is stored under GetCRC16_L0 from reply
            // byte 4.
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, iReadLengrh, iReadDataLength, (int)CMD_Def.TP_CMD_0X6.R_W_Parameter_65, 0x02);


            inCMDLen++;

            strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();
            strData[inCMDLen, 1] = vsCMDString_Q(0, 0x0E, iReadDataLength, 0x03) + string.Format("GetCRC16_L0,{0};", 0x04);

            inCMDLen++;
            bool bReturn = GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);


            MyTool.Tool.ClearBuff(out inCMDLen, out strData);

            // On failure, status keeps the value the caller passed in, because it is a ref
            // parameter.
            if (bReturn == false)
            {
                return bReturn;
            }
            string[] szNameArray = { "GetCRC16_L0" };
            int[] intCrcArray = new int[szNameArray.Length];
            int i = 0;
            foreach (string name in szNameArray)
            {
                intCrcArray[i++] = GetVal(name);
            }
            status = intCrcArray[0];
            return bReturn;
        }


        /// <summary>Report the TP supports Mode
        /// </summary>
        public virtual bool Get_FWSupportModes(ref int inCMDLen, ref string[,] strData, out int[] returnData)
        {
            int iReadDataLength = 0x03;
            int iReadLengrh = 0x01;
            int inReportID = 0x68;

            strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();
            // Writes the single byte 0x68, held in the variable inReportID, and reads three bytes.
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, iReadLengrh, iReadDataLength, inReportID);


            inCMDLen++;
            // Trimming "Tuning_Mode0" gives "Tuning_Mode". With Counts 3, the fields are
            // Tuning_Mode0 to Tuning_Mode2 at bytes 4 to 6.
            string enumType = CMD_Def.enum_VERSION.Tuning_Mode0.ToString();
            enumType = enumType.Remove(enumType.Length - 1);
            string strRawData = ReturnCommand(typeof(CMD_Def.enum_VERSION), enumType, 4, iReadDataLength);

            strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();
            strData[inCMDLen, 1] = vsCMDString_Q(inReportID, 0x02, iReadDataLength, 0x03) + strRawData;
            inCMDLen++;
            bool bReturn = GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);

            MyTool.Tool.ClearBuff(out inCMDLen, out strData);
            var strG_Array = strRawData.Split(';');
            returnData = new int[strG_Array.Length];
            int i = 0;
            foreach (var field in strG_Array)
            {
                var strVa = field.Split(',')[0];
                returnData[i++] = GetVal(strVa);
            }
            return bReturn;
        }

        /// <summary>Report the TP supports Busy Flag
        /// </summary>
        public bool Get_BusyFlag(out int returnData)
        {
            int TotalLen = 0;
            string[,] strData = new string[20, 2];
            int inReadLen = 0x01;
            int inReportID = 0x01;

            CMD_Def.enum_STATUS enStatus_Mode = CMD_Def.enum_STATUS.SystemBusy;

            strData[TotalLen, 0] = Script_Type.USB_Query.ToString();
            // Sends 0x80 and reads one byte. The reply must echo 0x80 at byte 2 and the length 1
            // at byte 3, and SystemBusy is captured from byte 4.
            strData[TotalLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, inReportID, inReadLen, Default_CMD.TPCMD_SystemBusy);


            TotalLen++;

            // The keyword "SystemBusy" matches only that one enum_STATUS name, giving
            // "SystemBusy,4:".
            string strRawData = ReturnCommand(typeof(CMD_Def.enum_STATUS), enStatus_Mode.ToString(), 4);


            strData[TotalLen, 0] = Script_Type.USB_QueryRespons.ToString();
            strData[TotalLen, 1] = vsCMDString_Q(Default_CMD.TPCMD_SystemBusy, 0x02, inReadLen, 0x03) + strRawData; ;
            TotalLen++;
            bool bReturn = GBV.Globe_M[iDev].DCS.vbDecode(TotalLen, strData);
            // The value is read even when vbDecode fails, so a failed query returns whatever
            // SystemBusy last held. The polling loops then see that old value again.
            returnData = GetVal(enStatus_Mode.ToString());
            return bReturn;
        }

        /// <summary>
        /// Sends a firmware-mode query when leaving the read state, unless the checks below return
        /// first.
        /// </summary>
        public void LeaveReadThread(bool bForce)
        {
            //離開讀取
            if (USBHID.lsMain_USBDevInfo.Count == 0)
            {
                // With no enumerated devices, nothing is sent, and indexing lsMain_USBDevInfo by
                // iDev below would be out of range.
                return;
            }

            //離開監聽INT時,應該要離開待INT的狀態..
            if (bForce == false)
            {
                // Unless bForce is set, a bridge device with no USB monitor thread is left alone.
                if (USBHID.lsMain_USBDevInfo[iDev].stDeviceType == USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE
                    && GlobeVariable.GBV.Globe_M[iDev].ThreadUSBMonitor == null)
                {
                    return;
                }
            }


            int RawReatDataLen = 0;
            // Issues the 0xC0 mode-check query. Both its success flag and the mode value it
            // returns are ignored here.
            this.Get_FWMode_Check(out RawReatDataLen);
        }

        /// <summary>Report TP supports the introduction of Mode
        /// </summary>
        public bool Get_FWMode_Check(out int returnData)
        {
            int TotalLen = 0;
            string[,] strData = new string[40, 2];

            int inReadLen = 0x01;
            int inReportID = 0x01;

            CMD_Def.enum_STATUS enStatus_Mode = CMD_Def.enum_STATUS.ModeCheck_0;

            strData[TotalLen, 0] = Script_Type.USB_Query.ToString();
            // Writes 0xC0 and reads one byte.
            strData[TotalLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, inReportID, inReadLen, 0xC0);
            TotalLen++;

            strData[TotalLen, 0] = Script_Type.USB_QueryRespons.ToString();
            // ReturnDataFormat builds "0xC0,2:0x01,3:ModeCheck_0,4;". It checks the command at
            // byte 2 and the length at byte 3, and stores byte 4 as ModeCheck_0.
            strData[TotalLen, 1] = ReturnDataFormat(0x02, 0xC0, inReadLen, enStatus_Mode.ToString());
            TotalLen++;
            bool bReturn = GBV.Globe_M[iDev].DCS.vbDecode(TotalLen, strData);

            MyTool.Tool.ClearBuff(out TotalLen, out strData);
            returnData = GetVal(enStatus_Mode.ToString());
            return bReturn;
        }

        public bool Get_FWMode_Check_DualUSB(ref int inCMDLen, ref string[,] strData, out int returnData)
        {
            int inReadLen = 0x01;
            int inReportID = 0x03;

            CMD_Def.enum_STATUS enStatus_Mode = CMD_Def.enum_STATUS.ModeCheck_0;

            strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();
            // The same mode check, routed through 0xCB,0x80 ahead of 0xC0, so three bytes are
            // written. The reply is still expected to echo 0xC0 at byte 2.
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, inReportID, inReadLen, 0xCB, 0x80, 0xC0);
            inCMDLen++;

            string strRawData = ReturnCommand(typeof(CMD_Def.enum_STATUS), enStatus_Mode.ToString(), 4);

            strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();
            strData[inCMDLen, 1] = ReturnDataFormat(0x02, 0xC0, inReadLen, enStatus_Mode.ToString());
            inCMDLen++;
            // Unlike the methods that only queue rows, this one runs the whole accumulated script
            // and then reassigns the caller's buffers through ClearBuff.
            bool bReturn = GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);

            MyTool.Tool.ClearBuff(out inCMDLen, out strData);
            returnData = GetVal(enStatus_Mode.ToString());
            return bReturn;
        }

        /// <summary>Get Panel informate
        /// </summary>
        public virtual bool Get_PanelInfo(out int[] returnStrData)
        {
            // The base class returns false with a single zero.
            returnStrData = new int[1] { 0 };
            return false;
        }

        public virtual bool GetKeyInfo(out int[] returnData)
        {
            // The base class returns false with a null array.
            returnData = null;
            return false;
        }

        /// <summary>Get Protocol Version
        /// </summary>
        public bool Get_ProtocolVersion(out int[] returnData)
        {
            int TotalLen = 0;
            string[,] strData = new string[40, 2];

            int iReadDataLength = 0x01;
            int iReadLengrh = 0x03;

            strData[TotalLen, 0] = Script_Type.USB_Query.ToString();
            // Writes 0x42 alone and reads three bytes. Here iReadDataLength holds the written-byte
            // count and iReadLengrh the read length.
            strData[TotalLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, iReadDataLength, iReadLengrh, (int)CMD_Def.TP_CMD_0X4.Get_ProtocolVersion_42);


            TotalLen++;
            // The prefix "Protocol_Ver" yields Protocol_Ver0 to Protocol_Ver2 at bytes 4 to 6.
            string enumType = CMD_Def.enum_VERSION.Protocol_Ver0.ToString();
            enumType = enumType.Remove(enumType.Length - 1);
            string strRawData = ReturnCommand(typeof(CMD_Def.enum_VERSION), enumType, 4);

            strData[TotalLen, 0] = Script_Type.USB_QueryRespons.ToString();
            strData[TotalLen, 1] = vsCMDString_Q((int)CMD_Def.TP_CMD_0X4.Get_ProtocolVersion_42, 0x02, iReadLengrh, 0x03) + strRawData;
            TotalLen++;
            bool bReturn = GBV.Globe_M[iDev].DCS.vbDecode(TotalLen, strData);

            MyTool.Tool.ClearBuff(out TotalLen, out strData);
            var strG_Array = strRawData.Split(';');
            returnData = new int[strG_Array.Length];
            int i = 0;
            foreach (var field in strG_Array)
            {
                var strVa = field.Split(',')[0];
                returnData[i++] = GetVal(strVa);
            }
            return bReturn;
        }

        /// <summary>Prepare ini parse for write data
        /// </summary>
        public virtual bool PrepareBlockBox_Data(ref string strErrorMsg, byte[] sub_cmd)
        {
            // The base class reports success without parsing anything.
            return true;
        }

        public bool Get_CDC_Resolution(out int[] returnData)
        {
            int TotalLen = 0;
            string[,] strData = new string[20, 2];

            int iReadDataLength = 0x04;
            int iReadLengrh = 0x01;


            strData[TotalLen, 0] = Script_Type.USB_Query.ToString();
            // Writes 0x25 alone and reads four bytes.
            strData[TotalLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, iReadLengrh, iReadDataLength, (int)CMD_Def.TP_CMD_0X2.Get_CDC_DataBytes_25);


            TotalLen++;


            int inStart = 0x04;
            var ans = new string[] { "CDC_Resolution_0", "CDC_Resolution_1", "CDC_Resolution_2", "CDC_Resolution_3" };
            string strRawData = "";
            foreach (var key in ans)
            {
                // These four names belong to no registered enum, so AddVab adds them here,
                // upper-cased. A name that already exists keeps its value.
                AddVab(key);
                strRawData += string.Format("{0},{1};", key, inStart++);
            }
            // Removing the last ';' and inserting ':' at the old last index, which is now the end
            // of the string, swaps the terminator. "...CDC_Resolution_3,7;" becomes
            // "...CDC_Resolution_3,7:".
            strRawData = strRawData.Remove(strRawData.Length - 1).Insert(strRawData.Length - 1, ":");



            strData[TotalLen, 0] = Script_Type.USB_QueryRespons.ToString();
            strData[TotalLen, 1] = vsCMDString_Q(0x25, 0x02, 0x04, 0x03) + strRawData;
            TotalLen++;
            bool bReturn = GBV.Globe_M[iDev].DCS.vbDecode(TotalLen, strData);
            string[] strG_Array = strRawData.Split(';');
            returnData = new int[strG_Array.Length];
            // When vbDecode fails, returnData stays all zeros instead of holding stored values.
            if (bReturn)
            {
                int i = 0;
                foreach (var field in strG_Array)
                {
                    var strVa = field.Split(',')[0];
                    returnData[i++] = GetVal(strVa);
                }
            }
            return bReturn;
        }



        public void ProtocolEnumType(Type inenumType, int iSize)
        {
            // Takes as a prefix the name of the member whose numeric value equals iSize, then
            // registers prefix0 to prefix(iSize-1) with value 0 through the device's _Protocol_
            // object. If no member has that value, GetName returns null and the keys become bare
            // digits "0", "1" and so on.
            var strdt = Enum.GetName(inenumType, iSize);
            for (int i = 0; i < iSize; i++)
            {
                GBV.Globe_M[iDev]._Protocol_.AddVab(string.Format("{0}{1}", strdt, i), 0);
            }
        }

        public void ProtocolEnumType(Type inenumType)
        {
            // Registers every member name of the enum, upper-cased; names already present keep
            // their values.
            foreach (var key in Enum.GetNames(inenumType))
            {
                AddVab(key);
            }
        }

        #endregion Version
        #region Reset
        /// <summary>Reset TP
        /// </summary>
        public void ResetByEn(ref int inCMDLen, ref string[,] strData, int SetParameter)
        {
            //RST Low
            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            // Only queues rows. The packet text is fixed, with the report byte 0x03 written
            // literally, and only the last byte changes from 0xFE to 0xFF between the two writes.
            strData[inCMDLen, 1] = "0x03,0xA1,0x0A,0xFE";
            inCMDLen++;

            strData[inCMDLen, 0] = Script_Type.Delay.ToString();
            // The delay row between the two writes carries SetParameter as its text, and that sets
            // how long the first state lasts.
            strData[inCMDLen, 1] = SetParameter.ToString();
            inCMDLen++;

            //RST HI
            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            strData[inCMDLen, 1] = "0x03,0xA1,0x0A,0xFF";
            inCMDLen++;
        }
        public virtual bool SetTouchMode(GBV.TPStudio.TouchMode TouchMode, CMD_Def._SWITCH EngMode_En)
        {
            int TotalLen = 0;
            string[,] strData = new string[20, 2];

            // Packs the engineer switch into bits 8 to 15 and the touch mode into bits 0 to 7,
            // then sends them low byte first. A touch mode of 0x02 with _SWITCH.En gives 0x0102
            // and the bytes 0x02,0x01 after 0xF0.
            int iData = ((int)EngMode_En) << 8 | (int)TouchMode;
            strData[TotalLen, 0] = Script_Type.USB_Write.ToString();
            int iReadLen = 0x00;
            int iReadLength = 0x03;
            // Three bytes are written (0xF0 and two parameter bytes) and none are read.
            strData[TotalLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, iReadLength, iReadLen, (int)CMD_Def.TP_CMD_0XF.Set_Mode_Control_F0, iData & 0xFF, (iData & 0xFF00) >> 8);
            TotalLen++;
            // A delay row of "100" follows the write. It is added through the device's _Protocol_
            // object, so an override of Set_Delay_ms applies.
            GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref TotalLen, ref strData, "100");
            return GBV.Globe_M[iDev].DCS.vbDecode(TotalLen, strData);

        }
        /// <summary>
        /// The base class reports failure and leaves TouchMode unchanged.
        /// </summary>
        public virtual bool GetTouchMode(ref GBV.TPStudio.TouchMode TouchMode)
        {
            return false;
        }
        /// <summary>
        /// In the base class, these virtual hooks queue no rows.
        /// </summary>
        public virtual void SetSlaveID(ref int inCMDLen, ref string[,] strData, int[] Parameter)
        {
        }
        public virtual void Set_EnabledAP(ref int inCMDLen, ref string[,] strData, object Parameter)
        {
        }

        public virtual void Set_EnabledAP_DualUSB(ref int inCMDLen, ref string[,] strData, object Parameter)
        {
        }
        public virtual void Set_FW_Mode(GBV.TPStudio.FW_MODE Mode, ref int inCMDLen, ref string[,] strData)
        {
        }
        public virtual void Set_FW_Mode_DualUSB(GBV.TPStudio.FW_MODE Mode, ref int inCMDLen, ref string[,] strData)
        {
        }
        public virtual void ResetByEn_DualUSB(ref int inCMDLen, ref string[,] strData)
        {
        }
        public virtual void Set_FW_Tuning_Mode(byte Mode)
        {
            int TotalLen = 0;
            string[,] strData = new string[20, 2];


            strData[TotalLen, 0] = Script_Type.USB_Write.ToString();
            int iReadLen = 0x00;
            int iReadLength = 0x04;
            // Writes four bytes, 0x68 followed by 0x55, 0xAA and the mode, and runs them at once;
            // the vbDecode result is discarded.
            strData[TotalLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, iReadLength, iReadLen, 0x68, 0x55, 0xAA, Mode); ;
            TotalLen++;
            GBV.Globe_M[iDev].DCS.vbDecode(TotalLen, strData);
        }


        #endregion Reset
        #region Data Reset
        public void Set_ROM_Write_En(ref int inCMDLen, ref string[,] strData)
        {
            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            // Only queues the row: three bytes, 0xC4 then 0x5A and 0xA5, with nothing read back.
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, 0x03, 0x00, 0xC4, 0x5A, 0xA5);
            inCMDLen++;
        }
        public virtual void BL_DataCode_Set_ROM_Write_En(ref int inCMDLen, ref string[,] strData)
        {
            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            // Ten bytes are written, matching the 0x0A count: the same 0xC4,0x5A,0xA5 opener
            // followed by seven more parameter bytes.
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, 0x0A, 0x00, 0xC4, 0x5A, 0xA5, 0x01, 0x00, 0xF0, 0x1F, 0x00, 0x00, 0x00);
            inCMDLen++;
        }
        public virtual void Set_EraseDataFlash(ref int inCMDLen, ref string[,] strData)
        {
            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            // Two bytes, 0x63 and the sub-code 0x02, with nothing read back.
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, 0x02, 0x00, 0x63, 0x02);
            inCMDLen++;
        }
        public virtual void Set_EraseDataFlash_V3New(ref int inCMDLen, ref string[,] strData)
        {

            string tmp_1 = "";
            // Builds 32 fill bytes of 0xFF. The count 33 below covers these plus the 0xC3 command
            // byte.
            for (int i = 0; i < 32; i++)
            {
                tmp_1 += string.Format("0xFF,");
            }
            tmp_1.Remove(tmp_1.Length - 1, 1);
            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, 33, 0x00, (int)CMD_Def.TP_CMD_0XC.Write_ROM_Data_C3) + tmp_1;
            inCMDLen++;
        }

        /// <summary>setting Single Packe Length
        /// </summary>
        /// <param name="Parameter"></param>
        public void Set_SinglePacketLength(object Parameter)
        {
            int Len = 0;
            // Parameter must not be null, because ToString is called on it. Text that does not
            // parse leaves Len at 0, and 0 is then sent.
            int.TryParse(Parameter.ToString(), out Len);

            int TotalLen = 0;
            string[,] strData = new string[20, 2];
            strData[TotalLen, 0] = Script_Type.USB_Write.ToString();
            // Sends 0xC9 followed by the length, low byte first; 512 becomes 0x00,0x02.
            strData[TotalLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, 0x03, 0x00, (int)CMD_Def.TP_CMD_0XC.Set_Single_Write_Len_C9, Len & 0xFF, (Len & 0xFF00) >> 8);
            TotalLen++;
            GBV.Globe_M[iDev].DCS.vbDecode(TotalLen, strData);
        }
        #endregion Data Reset
        #region Command
        /// <summary>Prepare 下一筆的封包結構
        /// </summary>
        /// <param name="iDevObj">Slave ID.</param>
        /// <param name="inCMDLen">int inCMDLen=>input inCMDLen.</param>
        /// <param name="strData">string[,] strData=>input command data.</param>
        public virtual void Set_SlaveID(int iDevObj, ref int inCMDLen, ref string[,] strData)
        {
        }
        #endregion Command
        #region Parse Data
        /// <summary>輸入CMD找到項目
        /// </summary>
        /// <param name="pBuffer">下指令功能</param>
        public virtual double vdDecodeCurrent(byte[] pBuffer)
        {
            // Returns 0 unless byte 2 is 0x0C and byte 3 is 8, and clamps a negative result to 0.
            var dVoltage = 0D;
            int inCurr_Now = 0, inCurr_0mA = 0, inCurr_45_4mA = 0, in10Base = 0;

            //0Ch :Command is correct.
            //08h :Data Byte Counts.
            //B2&B3:Get Date Now.
            //B4&B5:Get 0% Date.
            //B6&B7:Get 45.4% Date.
            //B9&B10:Get Haddle Test Version Current Base.



            if (pBuffer[2] == 0x0C && (pBuffer[3] == 0x08))
            {
                // Each reading is a 16-bit little-endian word: bytes 4-5 hold the current, 6-7 the
                // 0 mA reference, 8-9 the 45.4 mA reference and 10-11 the base. pBuffer must hold
                // at least 12 bytes once the header matches.
                inCurr_Now = (pBuffer[4] | pBuffer[5] << 8);
                inCurr_0mA = (pBuffer[6] | pBuffer[7] << 8);
                inCurr_45_4mA = (pBuffer[8] | pBuffer[9] << 8);
                in10Base = (pBuffer[10] | pBuffer[11] << 8);

                // This is all int arithmetic, so the division truncates before the result becomes
                // a double. Now=1500, 0mA=1000, 45.4mA=2000, base=454 gives 500*454/1000 = 227,
                // which becomes 22.7 after the divide by 10. Equal 0mA and 45.4mA readings leave
                // the result at 0.
                if (inCurr_45_4mA != inCurr_0mA)
                {
                    dVoltage = ((inCurr_Now - inCurr_0mA) * in10Base) / (inCurr_45_4mA - inCurr_0mA);
                }
                dVoltage /= 10;   //x.xx mA
            }

            //電流轉換
            if (dVoltage < 0)
            {
                dVoltage = 0;
            }
            return dVoltage;
        }
        public virtual double vdDecodeCurrent(int inCurr_Now, int inCurr_0mA, int inCurr_45_4mA, int in10Base)
        {
            var dVoltage = 0D;

            // Returns 0 for a non-positive span, for a current at or below the 0 mA reading, and
            // for a non-positive base. These checks run before dividing, so the division below
            // never sees a zero divisor.
            if (inCurr_45_4mA - inCurr_0mA <= 0 || inCurr_Now - inCurr_0mA <= 0 || in10Base <= 0)
            {
                return 0D;
            }

            // Integer arithmetic as in the byte overload. Now 1200, 0 mA 1000, 45.4 mA 2000 and
            // base 454 give 200*454/1000 = 90 after truncation, returned as 9.0.
            dVoltage = ((inCurr_Now - inCurr_0mA) * in10Base) / (inCurr_45_4mA - inCurr_0mA);
            dVoltage /= 10;   //x.xx mA


            //電流轉換
            if (dVoltage < 0)
            {
                dVoltage = 0;
            }
            return dVoltage;
        }


        public virtual void vfBridgeStatus(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }
        public virtual void vfCurrentTest_Qu(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }
        public virtual void Parse_Paint_Data(byte[] pBuffer)
        {
        }

        /// <summary>Data parse
        /// </summary>
        public void Parse_InterruptInData(Byte[] pBuffer)
        {
            // Dispatches each incoming interrupt packet according to the mode that
            // Start_ListenInterrupt stored for this device.
            switch (GBV.Globe_M[iDev].Int_InDataType)
            {
                case GBV.Globe.enInt_InDataType.Console_Tool:
                    // The console buffer holds only the latest packet, because it is cleared and
                    // refilled each time. Console_Read is called only while
                    // Console_Ctrl.isSendCMD_Mode is set.
                    GBV.Console.byReceiverData.Clear();
                    GBV.Console.byReceiverData.AddRange(pBuffer);

                    if (Console_Ctrl.isSendCMD_Mode)
                    {
                        SubFunc.m_ConsoleTool.Console_Read();
                    }
                    break;
                case GBV.Globe.enInt_InDataType.CDC_InterruptMode://是CDC需要傳遞(瞬間量測及Monitor) (IXBENIX9881的INTR只有連續拉兩次)
                    if (GBV.CDC_M[iDev].CDC_Decode_Type.bContinueDataAllRcved == false)
                    {
                        // Packets are appended to One_Frame_AllNode until the counter reaches
                        // Rcv_IntrptData_MaxLimit; the counter goes up by 64 per packet whatever
                        // the packet's real length. Then bContinueDataAllRcved is set and the
                        // counter reset, and further packets are ignored until that flag is
                        // cleared.
                        GBV.CDC_M[iDev].One_Frame_AllNode.AddRange(pBuffer);
                        GBV.CDC_M[iDev].Rcv_IntrptData_Cnt = GBV.CDC_M[iDev].Rcv_IntrptData_Cnt + 64;
                        if (GBV.CDC_M[iDev].Rcv_IntrptData_Cnt >= GBV.CDC_M[iDev].Rcv_IntrptData_MaxLimit)
                        {
                            GBV.CDC_M[iDev].CDC_Decode_Type.bContinueDataAllRcved = true;
                            GBV.CDC_M[iDev].Rcv_IntrptData_Cnt = 0;
                        }
                    }
                    break;
                case GBV.Globe.enInt_InDataType.FreSpecMode://是CDC需要傳遞(瞬間量測及Monitor)
                    if (GBV.CDC_M[iDev].CDC_Decode_Type.bContinueDataAllRcved == false)
                    {
                        // Only packets that arrive before the frame is complete are decoded;
                        // vfDecodeFreSpec keeps 58 payload bytes from each.
                        vfDecodeFreSpec(pBuffer);
                    }
                   
                    // The counter goes up by 58 per packet to match that payload size. Completion
                    // is judged against NoiseFreDatasSine.iTotalCount.
                    GBV.CDC_M[iDev].Rcv_IntrptData_Cnt = GBV.CDC_M[iDev].Rcv_IntrptData_Cnt + 58;
                    if (GBV.CDC_M[iDev].Rcv_IntrptData_Cnt >= GBV.Globe_M[iDev]._TuningTool_.NoiseFreDatasSine.iTotalCount)
                    {
                        GBV.CDC_M[iDev].CDC_Decode_Type.bContinueDataAllRcved = true;
                        GBV.CDC_M[iDev].Rcv_IntrptData_Cnt = 0;
                    }                    
                    break;
                default:
                    // In any other mode, a packet that starts with 0x0E,0xAD sets IntFlag, which
                    // Wait_INT_Even polls.
                    if (pBuffer[0] == 0x0E && pBuffer[1] == 0xAD)
                    {
                        GBV.Globe_M[iDev].IntFlag = true;
                    }
                    break;

            }

        }
        private bool vfDecodeFreSpec(byte[] pBuffer)
        {
            bool bReturnFlag = true;

            // Accepts only packets whose first byte is 0x03 and copies bytes 6 to 63 into
            // m_listFreeCDC, so the buffer must be at least 64 bytes. Other packets are skipped
            // and the method returns false, a result Parse_InterruptInData does not use.
            var b = pBuffer[0];
            if (b == 0x03)
            {
                for (int i = 0, n = 58; i < n; i++)
                {
                    GBV.CDC_M[iDev].m_listFreeCDC.Add((int)pBuffer[i + 6]);
                }
            }
            else
            {
                bReturnFlag = false;
            }

            return bReturnFlag;


        }

        public virtual void vfDecodePainting(byte[] pBuffer)
        {
        }
        #endregion Parse Data
        #region Tunning Parameter
        /// <summary>Noise Frequency ini parse
        /// </summary>
        public virtual bool bNoiseFreTool_Init()
        {
            // The base class reports success without reading any settings.
            bool bNoiseFreTool_Init_RT = true;
            return bNoiseFreTool_Init_RT;
        }
        /// <summary>
        /// Queues a Delay row whose text is the given value. SetTouchMode, SetSoftReset and
        /// SetSuspendMode call it through the device's _Protocol_ object with "100" or "1000".
        /// </summary>
        public virtual void Set_Delay_ms(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
            strData[inCMDLen, 0] = Script_Type.Delay.ToString();
            strData[inCMDLen, 1] = strSetParameter;
            inCMDLen++;
        }
        public virtual void SetSoftReset()
        {
            int TotalLen = 0;
            string[,] strData = new string[20, 2];
            strData[TotalLen, 0] = Script_Type.USB_Write.ToString();
            // Writes 0x60 alone, then queues a "1000" delay row. Both rows run in one vbDecode
            // pass whose result is discarded.
            strData[TotalLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, 0x01, 0x00, 0x60);
            TotalLen++;
            GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref TotalLen, ref strData, "1000");
            GBV.Globe_M[iDev].DCS.vbDecode(TotalLen, strData);
        }
        public void SetSuspendMode()
        {
            int TotalLen = 0;
            string[,] strData = new string[20, 2];
            strData[TotalLen, 0] = ((int)Script_Type.USB_Write).ToString();
            int iReadLen = 0x00;
            int iReadLength = 0x03;
            // Mode control 0xF0 with the parameters 0x03,0x00, the bytes SetTouchMode would send
            // for mode 3 with the switch off, followed by a "100" delay.
            strData[TotalLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, iReadLength, iReadLen, (int)CMD_Def.TP_CMD_0XF.Set_Mode_Control_F0, 0x03, 0x00);
            TotalLen++;
            GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref TotalLen, ref strData, "100");
            GBV.Globe_M[iDev].DCS.vbDecode(TotalLen, strData);
        }
        public void SetTestMode(ref int inCMDLen, ref string[,] strData, CMD_Def._SWITCH _Enable)
        {
            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            int iReadLen = 0x00;
            int iReadLength = 0x02;
            // First queues the controller's F2 test-mode write under the 0xA3 header, with two
            // bytes written.
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, iReadLength, iReadLen, (int)CMD_Def.Bridge_CMD.Set_TestMode_F2, (int)_Enable);
            inCMDLen++;

            // When the first entry in lsMain_USBDevInfo is a bridge, a second row sends F2 and the
            // switch directly as a bridge command without the 0xA3 header, so the bridge changes
            // test mode as well.
            if (USBHID.lsMain_USBDevInfo.Count > 0
                && USBHID.lsMain_USBDevInfo[0].stDeviceType == USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
            {
                //如果是使用Bridge,也設定Bridge的Test mode
                strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
                strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, (int)CMD_Def.Bridge_CMD.Set_TestMode_F2, (int)_Enable);
                inCMDLen++;
            }
        }

        /// <summary>
        /// The base class returns true without reading anything.
        /// </summary>
        public virtual bool GetOpen_Data()
        {
            return true;
        }

        /// <summary>設定 Engineer Mode
        /// </summary>
        /// <param name="inCMDLen">input inCMDLen.</param>
        /// <param name="strData">input command data</param>
        /// <param name="Switch">_SWITCH.En or _SWITCH.Dis</param>
        public void SetEngineerMode(ref int inCMDLen, ref string[,] strData, CMD_Def._SWITCH Switch)
        {
            // Passes null, so a disable on a bridge uses INT_DISABLE (0xFF) as its interrupt byte.
            SetEngineerMode(ref inCMDLen, ref strData, Switch, null);
        }

        public void SetEngineerMode(ref int inCMDLen, ref string[,] strData, CMD_Def._SWITCH Switch, GPIO_INT_TYPE? Set_INT_Type)
        {

            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            // On a bridge, byteMode is the requested interrupt type, or 0xFF when none is given.
            // On any other device it stays 0.
            byte byteMode = 0;
            if (USBHID.lsMain_USBDevInfo.Count > 0
                && USBHID.lsMain_USBDevInfo[iDev].stDeviceType == USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
            {
                byteMode = (Set_INT_Type == null) ? (byte)GPIO_INT_TYPE.INT_DISABLE : (byte)Set_INT_Type;
            }

            // Only the disable command carries the interrupt byte. Dis on a bridge with
            // RISING_EDGE sends F1,0x00,0x01, while En sends F1,0x01 alone. Both rows use the
            // bridge code with no 0xA3 header.
            if (Switch == CMD_Def._SWITCH.Dis)
            {
                strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, (int)CMD_Def.Bridge_CMD.Set_EngineerMode_F1, (int)Switch, byteMode);
            }
            else
            {
                strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, (int)CMD_Def.Bridge_CMD.Set_EngineerMode_F1, (int)Switch);
            }

            inCMDLen++;

        }

        public virtual void GetRawData_Mutual(ref int inCMDLen, ref string[,] strData, int DataMaxSize, bool IsNeedShowUI)
        {
        }

        public virtual void GetRawData_Self(ref int inCMDLen, ref string[,] strData, int DataMaxSize)
        {
        }

        public virtual void GetRawData_Key(GBV.CDC.enCDC_Type _CDC_Type, ref int inCMDLen, ref string[,] strData)
        {
        }
        /// <summary>Short Test 測試項目
        /// </summary>
        public virtual void SetShortTestInfo(int[] InputPara)
        {
            int TotalLen = 0;
            string[,] strData = new string[20, 2];
            // The written-byte count is the parameter count plus one for 0x6A. vsCMDString expands
            // the int[] last, so {0x01,0x00} becomes "...,0x03,0x00,0x6A,0x01,0x00", which runs at
            // once. Values above 0xFF would print with more than two hex digits.
            int iDataLen = InputPara.Length + 1;
            strData[TotalLen, 0] = Script_Type.USB_Write.ToString();
            strData[TotalLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, iDataLen, 0x00, 0x6A, InputPara);
            TotalLen++;
            GBV.Globe_M[iDev].DCS.vbDecode(TotalLen, strData);
        }
        /// <summary>Open Test 測試項目中多了Delta Cap
        /// </summary>
        public virtual void SetOpenDeltaInfo(byte[] InputPara)
        {
            int TotalLen = 0;
            string[,] strData = new string[20, 2];
            // Same layout with 0x6D; the parameters are a byte array, so each is already a single
            // byte.
            int iDataLen = InputPara.Length + 1;
            strData[TotalLen, 0] = Script_Type.USB_Write.ToString();
            strData[TotalLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, iDataLen, 0x00, 0x6D, InputPara);
            TotalLen++;
            GBV.Globe_M[iDev].DCS.vbDecode(TotalLen, strData);
        }

        /// <summary>P2P Test 測試項目
        /// </summary>
        public virtual void SetP2P_Info(int[] InputPara)
        {
            int TotalLen = 0;
            string[,] strData = new string[20, 2];
            // Same layout as SetShortTestInfo, with command 0x6C.
            int iDataLen = InputPara.Length + 1;
            strData[TotalLen, 0] = Script_Type.USB_Write.ToString();
            strData[TotalLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, iDataLen, 0x00, 0x6C, InputPara);
            TotalLen++;
            GBV.Globe_M[iDev].DCS.vbDecode(TotalLen, strData);
        }

        public virtual bool vfPrepareTuning_Data(ref string strErrMsg, byte[] sub_cmd)
        {
            // The base class returns true without parsing anything.
            bool bIsParseFAIL = true;
            return bIsParseFAIL;
        }
        /// <summary>
        /// Requests noise-frequency data with command 0xF2, packet by packet, until the counted
        /// bytes reach the expected length. It returns false only when the HID path gets neither an
        /// ACK nor a 0x50 busy reply.
        /// </summary>
        public bool vfGetNoiseFre_Data_V6()
        {
            //vfCDC_InitialOperation.NoiseFreDatas.iTotalCount 已紀錄[SineRowTop] + [SWCapBtm] + [LastSeg_FDM]
            int iDatasLength = (GBV.Globe_M[iDev]._TuningTool_.NoiseFreDatasSine.iTotalCount + GBV.Globe_M[iDev]._TuningTool_.NoiseFreDatasSWCap.iTotalCount + GBV.Globe_M[iDev]._TuningTool_.NoiseFreDatasSelf.iTotalCount) * 2;
            // Two bytes per entry across the three sections: counts of 100, 40 and 10 give 300
            // bytes.
            int MaxPacketSize = USBConnect_forTinyTool.iFW_PrePacketSize;
            int iMaxI2CPacketSize = 0;
            KeyValuePair<GBV.REPORT_ID, USBHID.DEV_FEATURE_DESCRIPT> picked;

            // picked is the first report whose buffer is larger than the firmware packet size,
            // checking the HID size or the I2C size by device type. First throws
            // InvalidOperationException if no report is large enough. Its key becomes the report
            // ID expected in replies; on a bridge, its I2C size is sent as the transfer length.
            if (USBHID.lsMain_USBDevInfo[iDev].stDeviceType != USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
            {
                picked = USBHID.lsMain_USBDevInfo[iDev].Dev_Item_Tag.First(x => MaxPacketSize < x.Value.HID_Buff_Size);
                iMaxI2CPacketSize = USBHID.lsMain_USBDevInfo[iDev].Dev_Item_Tag[picked.Key].HID_Buff_Size;
            }
            else
            {
                picked = USBHID.lsMain_USBDevInfo[iDev].Dev_Item_Tag.First(x => MaxPacketSize < x.Value.I2C_Buff_Size);
                iMaxI2CPacketSize = USBHID.lsMain_USBDevInfo[iDev].Dev_Item_Tag[picked.Key].I2C_Buff_Size;
            }

            int iRawReatCounter = 1;
            int RcvCount = 0;
            int cnt = 0;
            var strErrCode = "";
            string[,] strData = new string[20, 2];
            bool TestTypePASS = true;
            do
            {
                if (USBHID.lsMain_USBDevInfo[iDev].stDeviceType != USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
                {
                    // Clearing the ACK state before the request stops a stale ACK from satisfying
                    // WaitAck_CDC_ below.
                    GBV.Globe_M[iDev]._Protocol_.SetWaitAckFlag();

                    strData[cnt, 0] = Script_Type.USB_Query.ToString();
                    // The written-byte count is iRawReatCounter, which stays 1 here, for the lone
                    // 0xF2 byte. The read length is 0, because the data comes back through the
                    // feature read that follows.
                    strData[cnt, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, iRawReatCounter, 0, 0xF2);
                    //'需定義Request要求回傳的封包資訊
                    cnt++;

                    strData[cnt, 0] = Script_Type.USB_QueryRespons.ToString();
                    strData[cnt, 1] = ReturnDataFormat(0x02, 0xF2, 0x01, CMD_Def.enum_STATUS.HID_ACK);
                    cnt++;
                    GBV.Globe_M[iDev].DCS.vbDecode(cnt, strData);
                    MyTool.Tool.ClearBuff(out cnt, out strData);

                    int DefalutTouch_TimeOut = 100;
                    // Because && short-circuits, the busy poll runs only when the ACK wait fails,
                    // so the method gives up only if both fail. The ACK wait allows 10000
                    // one-millisecond tries; the poll allows 100 tries at 10 ms.
                    if ((WaitAck_CDC_(10000, ref strErrCode) == false) && (GBV.Globe_M[iDev]._Protocol_.PollingBusy_CDC_(ref DefalutTouch_TimeOut, 10) == false))
                    {
                        return false;
                    }
                    GBV.CDC_M[iDev].CDC_Decode_Type.bGetNoiseFreData = true;

                    strData[cnt, 0] = Script_Type.USBReadFeature.ToString();
                    // The feature-read row checks the picked report ID at byte 0 and 0xF2 at byte
                    // 1, then ends with the text DataStart6. bGetNoiseFreData stays set while this
                    // row runs.
                    strData[cnt, 1] = string.Format("0x{0:X2},0:0x{1:X2},1:{2:D}:", (byte)picked.Key, 0xF2, "DataStart6");  //0xF2 is CDC DataType= Get key and frame status
                    cnt++;
                }
                else
                {
                    GBV.CDC_M[iDev].CDC_Decode_Type.bGetNoiseFreData = true;
                    strData[cnt, 0] = Script_Type.USB_Query.ToString();
                    // A bridge skips the ACK handshake. Its 0xA4 query carries the counter and the
                    // I2C buffer size as 16-bit little-endian values ahead of 0xF2.
                    strData[cnt, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA4, iRawReatCounter & 0xFF, (iRawReatCounter & 0xFF00) >> 8, iMaxI2CPacketSize & 0xFF, (iMaxI2CPacketSize & 0xFF00) >> 8, 0xF2);

                    cnt++;

                    strData[cnt, 0] = Script_Type.USB_QueryRespons.ToString();
                    strData[cnt, 1] = string.Format("0x{0:X2},0:0x{1:X2},1:{2:D}:", (byte)picked.Key, 0xF2, "DataStart6");  //0xF2 is CDC DataType= Get key and frame status
                    cnt++;
                }
                GBV.Globe_M[iDev].DCS.vbDecode(cnt, strData);
                MyTool.Tool.ClearBuff(out cnt, out strData);

                // The flag is cleared once the vbDecode pass for this packet has returned.
                GBV.CDC_M[iDev].CDC_Decode_Type.bGetNoiseFreData = false;

                int GetCount = 0;

                // The first packet counts up to MaxPacketSize bytes. Later full packets are cut by
                // MaxPacketSize % (iAA_RawData_X * 2), and the last packet takes what remains.
                // With 300 bytes, a packet size of 128 and iAA_RawData_X = 20, rows are 40 bytes
                // and the counts are 128, 120, then 52. iAA_RawData_X must be non-zero once a
                // second packet is needed, or the modulo divides by zero.
                int inSmBusSize = (GBV.CDC_M[iDev].iAA_RawData_X * 2);
                int uartDataSize = 0;
                if (RcvCount == 0)
                {
                    uartDataSize = 0;
                }
                else
                {
                    uartDataSize = (MaxPacketSize % inSmBusSize);
                }

                if ((RcvCount + (MaxPacketSize - uartDataSize)) < iDatasLength)
                {
                    GetCount = MaxPacketSize;
                }
                else
                {
                    GetCount = (iDatasLength - RcvCount);
                }

                if (GetCount == MaxPacketSize)
                {
                    GetCount -= uartDataSize;
                }

                RcvCount = RcvCount + GetCount;



                // The loop ends when the running total equals the expected length exactly. The
                // last packet takes just the remainder, so the total cannot overshoot, and an
                // expected length of 0 still sends one request.
                if (RcvCount == iDatasLength)
                {
                    TestTypePASS = false;
                }
                else
                {
                    TestTypePASS = true;
                }
            } while (TestTypePASS);

            // Only the byte count is tracked in this method; the data bytes are not handled here.
            return true;
        }
        public virtual bool vfGetTuning_Data(int inDataSize, byte[] sub_cmd)
        {
            // The base class returns true without reading anything.
            bool bGet_Tuning_Data_RT = true;
            return bGet_Tuning_Data_RT;
        }

        public virtual bool vfWriteTuning_Data(List<byte> buffer, int startadd, int inDataSize, int packet_size, byte[] sub_cmd, ref string errMessage)
        {
            // The base class returns true without writing anything.
            bool bGet_Tuning_Data_RT = true;
            return bGet_Tuning_Data_RT;
        }

        public virtual void EndTurningParameter(ref int inCMDLen, ref string[,] strData, Byte Para)
        {
            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            int iReadLen = 0x00;
            int iReadLength = 0x03;
            // Queues 0x63, 0x10 and the Byte parameter, three bytes written; vsCMDString's byte
            // branch formats the Byte.
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, iReadLength, iReadLen, 0x63, 0x10, Para);
            inCMDLen++;
        }


        public virtual void vfGetShort_Data_HID(ref int inCMDLen, ref string[,] strData, int DataMaxSize, object ShortDataType)
        {
        }
        public virtual void vfGetShort_Data_I2C(ref int inCMDLen, ref string[,] strData, int DataMaxSize, object ShortPair)
        {
        }


        /// <summary>Enable engineering mode get internal firmware version.
        /// </summary>
        public virtual void vfGetInternalFWVersion(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }
        /// <summary>設定Bridge Pwr Dis
        /// </summary>
        public virtual void SetBridgePwr_Dis(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            // Sends 0xA1 then 0x05 as a bridge command, with no write or read counts. A null or
            // empty parameter skips the delay row.
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA1, 0x05);
            inCMDLen++;

            if (!string.IsNullOrEmpty(strSetParameter))
            {
                strData[inCMDLen, 0] = Script_Type.Delay.ToString();
                strData[inCMDLen, 1] = strSetParameter;
                inCMDLen++;
            }
            // The power flag is updated when the row is queued, before the caller runs the script,
            // so it records the request rather than a confirmed result.
            GBV.bBridges_Pwr_En[iDev] = false;

        }

        /// <summary>設定Bridge Pwr En
        /// </summary>
        public void SetBridgePwr_En(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            // Re-enabling sends 0x00 and the configured byI2CClock_CM value after 0x0B; the power
            // flag below is also set when the row is queued.
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA1, 0x0B, 0x00, GBV.BridgeSettings.byI2CClock_CM);
            inCMDLen++;

            if (!string.IsNullOrEmpty(strSetParameter))
            {
                strData[inCMDLen, 0] = Script_Type.Delay.ToString();
                strData[inCMDLen, 1] = strSetParameter;
                inCMDLen++;
            }

            GBV.bBridges_Pwr_En[iDev] = true;
        }

        public void SetBridge_INT_Status(GPIO_INT_TYPE Set_INT_Type)
        {
            int iTotal_Len = 0;
            string[,] strData = new string[20, 2];

            strData[iTotal_Len, 0] = Script_Type.USB_Write.ToString();
            // Disabling sends F3,0x00. Any other type sends F3,0x01 and the type, so RISING_EDGE
            // gives F3,0x01,0x01. The row runs at once and its result is discarded.
            if (Set_INT_Type == GPIO_INT_TYPE.INT_DISABLE)
            {
                strData[iTotal_Len, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xF3, 0x00);
            }
            else
            {
                strData[iTotal_Len, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xF3, 0x01, (int)Set_INT_Type);
            }
            iTotal_Len++;
            GBV.Globe_M[iDev].DCS.vbDecode(iTotal_Len, strData);
        }

        public virtual void vfNetworkWriteDecode(byte[] pBuffer)
        {

        }
        public virtual void vfProtocolInit()
        {
            // Clearing first drops every stored reply value; the three enums' names are then
            // registered with 0. SetVal ignores names that are not registered, so this must run
            // before any value is stored by name. Names outside these enums, such as
            // CDC_Resolution_n, are registered later by the methods that use them.
            GBV.Globe_M[iDev].ICMemory.Clear();
            GBV.Globe_M[iDev].DevPanelInfo = new GBV.BasePanelInfo();
            ProtocolEnumType(typeof(Screen));
            ProtocolEnumType(typeof(CMD_Def.enum_STATUS));
            ProtocolEnumType(typeof(CMD_Def.enum_VERSION));
        }
        /// <summary> Data Transport Mode : Disable
        /// </summary>
        public void vfSetAckMode_Dis(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
            // bAckModeIsEn changes when the row is queued; Switch_AckMode relies on it to decide
            // whether a row is needed.
            GBV.BridgeSettings.bAckModeIsEn = false;
            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xF4, 0x00);
            inCMDLen++;
        }
        /// <summary> Data Transport Mode : Enable
        /// </summary>
        public void vfSetAckMode_En(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
            GBV.BridgeSettings.bAckModeIsEn = true;
            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xF4, 0x01);
            inCMDLen++;
        }
        public void Switch_AckMode(bool bEnable)
        {
            int iTotal_Len = 0;
            string[,] strData = new string[20, 2];
            // A row is queued only when the requested state differs from bAckModeIsEn. When they
            // already match, vbDecode is still called, with a row count of 0.
            if (bEnable && (GBV.BridgeSettings.bAckModeIsEn == false))
            {
                vfSetAckMode_En(ref iTotal_Len, ref strData, null);
            }
            else if (bEnable == false && GBV.BridgeSettings.bAckModeIsEn)
            {
                vfSetAckMode_Dis(ref iTotal_Len, ref strData, null);
            }
            GBV.Globe_M[iDev].DCS.vbDecode(iTotal_Len, strData);
        }
        /// <summary>Set all node for initialization
        /// </summary>
        public virtual void vfSetAllNodeInitial(int[] strSetParameter)
        {
        }
        /// <summary>1950/1951  Setting additional I2C bus
        /// <para>9XXX:Per the default value, Need to Set Same IC different Slave Address</para>
        /// </summary>
        /// <param name="inCMDLen">int inCMDLen=>control send packet。</param>
        /// <param name="strData">string[,] strData=>software send data。</param>
        /// <param name="SetParameter"></param>
        /// <param name="TrigMode"></param>
        public virtual void vfSetI2CAddConfig0(ref int inCMDLen, ref string[,] strData, CMD_Def.Bridge_CMD SetParameter, CMD_Def.I2C_TRIGER_CONFIG TrigMode)
        {
            // The packet is the bridge header 0xA1,0x00 and the configured I2C address, then
            // 0x01,0x10, the trigger mode and the configuration code. FallingEdge_Trigger with
            // Key_I2C_Config_B7_V3X_82 ends in 0x01,0x10,0x81,0x82.
            int iMode = (int)TrigMode;
            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();

            string strMsg = vsCMDString(0x01, 0x10, iMode, (int)SetParameter);

            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA1, 0x00, GBV.BridgeSettings.iI2CAddress) + "," + strMsg;
            inCMDLen++;
        }

        public virtual void vfSetI2CAddConfig0(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {

        }
        /// <summary>Setting I2C waiting time.
        /// </summary>
        /// <param name="inCMDLen">int inCMDLen=>control send packet.</param>
        /// <param name="strData">string[,] strData=>software send data.</param>
        /// <param name="SetParameter">waiting time</param>
        public void vfSetI2CTimeConfig(ref int inCMDLen, ref string[,] strData, int SetParameter)
        {
            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            // Sends 0xA1,0x06,0x00, then the time low byte first; 500 gives 0xF4,0x01.
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA1, 0x06, 0x00) + string.Format(",0x{0:X2}", SetParameter & 0xFF) + string.Format(",0x{0:X2}", (SetParameter & 0xFF00) >> 8);
            inCMDLen++;
        }
        /// <summary>Voltage setting I / O
        /// <para>1950/1951,1951A:VCC ONLY 3.3V</para>
        /// </summary>
        /// <param name="inCMDLen">int inCMDLen=>control send packet</param>
        /// <param name="strData">string[,] strData=>software send data</param>
        /// <param name="SetParameter"></param>
        public void vfSetIOPower(ref int inCMDLen, ref string[,] strData, int[] SetParameter)
        {
            // SetParameter needs at least two elements. Element [0] selects the supply (0x01 for
            // 1.8 V, 0x00 for 3.3 V, per the Key_IO_Power_0E notes). Element [1] is the voltage in
            // 10 mV steps, sent low byte first, so 330 becomes 0x4A,0x01.
            var vcc_type = SetParameter[0];
            var voltage = SetParameter[1];
            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA1, 0x0E, vcc_type, voltage & 0xFF, (voltage & 0xFF00) >> 8);
            inCMDLen++;
        }

        public void vfSetProtocolMode(ref int inCMDLen, ref string[,] strData, ProtocolMode Para)
        {
            int iReadLen = 0x00;
            int iReadLength = 0x02;
            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            // Writes 0xF4 and the mode byte, with two bytes written and none read.
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, iReadLength, iReadLen, (int)CMD_Def.TP_CMD_0XF.Set_ProtocolMode, (int)Para);
            inCMDLen++;

            strData[inCMDLen, 0] = Script_Type.Delay.ToString();
            strData[inCMDLen, 1] = "3";
            inCMDLen++;

        }
        /// <summary> Set the desired I2C Speed
        /// </summary>
        public void vfSetSMBHz(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            // The caller's text is appended right after 0xFE with no separator, so any extra bytes
            // it adds must begin with their own comma.
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA1, 0xFE) + strSetParameter;
            inCMDLen++;
        }
        #endregion Tunning Parameter
        #region Interrupt
        /// <summary>Start listening for interrupt data
        /// </summary>
        public bool Start_ListenInterrupt(GBV.Globe.enInt_InDataType Int_InDataType)
        {
            // OTHER_MODE clears IntFlag, so Wait_INT_Even can only be satisfied by a 0x0E,0xAD
            // packet that arrives after this call; the other modes leave IntFlag as it is. Always
            // returns true.
            if (Int_InDataType == GBV.Globe.enInt_InDataType.OTHER_MODE)
            {
                GBV.Globe_M[iDev].IntFlag = false;
            }

            GBV.Globe_M[iDev].bReadThread_En = true;
            GBV.Globe_M[iDev].Int_InDataType = Int_InDataType;
            return true;
        }

        public void SetBridgeRepeatStart(ref int inCMDLen, ref string[,] strData, CMD_Def._SWITCH _sw)
        {
            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            // Sends 0xA1,0x12 and the switch byte: 0x01 for En, 0x00 for Dis.
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA1, 0x12, (int)_sw);
            inCMDLen++;
        }
        #endregion Interrupt
        #region ReturnCommand(Type CMD format)
        /// <summary>Review: command standardization
        /// </summary>
        public string vsCMDString(params object[] aryTemp)
        {
            // Formats each argument as hex text. Report-ID and header enums, ints and bytes become
            // "0xNN,"; arrays become comma-joined "0xNN" items; strings are copied as they are. A
            // final trailing comma is removed, so vsCMDString(0x01, 0x10, 0x81, 0x82) gives
            // "0x01,0x10,0x81,0x82".
            String strRT = "";
            foreach (var item in aryTemp)
            {
                if (item.GetType().Equals(typeof(GBV.REPORT_ID)))
                {
                    strRT += string.Format("0x{0:X2},", (int)item);
                }
                else if (item.GetType().Equals(typeof(GBV.Head_0XA)))
                {
                    strRT += string.Format("0x{0:X2},", (int)item);
                }
                else if (item.GetType().Equals(typeof(int[])))
                {
                    // Arrays leave no comma after their last element, so anything passed after an
                    // array joins onto it. The callers here always pass arrays last.
                    strRT += string.Join(",", ((int[])item).Select(x => string.Format("0x{0:X2}", x)).ToArray());
                }
                else if (item.GetType().Equals(typeof(byte[])))
                {
                    strRT += string.Join(",", ((byte[])item).Select(x => string.Format("0x{0:X2}", x)).ToArray());
                }
                else if (item.GetType().Equals(typeof(string)))
                {
                    // Strings are appended with no separator, so a string between other items runs
                    // straight into the next one.
                    strRT += item;
                }
                else if (item.GetType().Equals(typeof(byte)))
                {
                    strRT += string.Format("0x{0:X2},", item);
                }
                else if (item.GetType().Equals(typeof(int)))
                {
                    // X2 sets a minimum width, not a maximum: 0x1234 prints as "0x1234". For that
                    // reason, callers mask values to single bytes first.
                    strRT += string.Format("0x{0:X2},", (int)item);
                }
                else
                {
                    // Any other argument is unboxed as uint, so a boxed long, short or int-backed
                    // enum throws InvalidCastException; that is why enum codes are cast to int
                    // before they are passed. The masked uint values from SetSectorErase reach
                    // this branch.
                    strRT += string.Format("0x{0:X2},", (uint)item);
                }
            }
            if (strRT.LastIndexOf(",") == strRT.Length - 1)
            {
                return strRT.Remove(strRT.Length - 1, 1);
            }
            return strRT;
        }

        public string vsCMDString_Q(int iCMD, int iCMD_ByteCounts, int iReadDataLength, int iReadLen_ByteCounts)
        {
            // Builds the reply header as value,position pairs: vsCMDString_Q(0x40, 2, 8, 3) gives
            // "0x40,2:0x08,3:", that is, 0x40 at byte 2 and 8 at byte 3. The field list is
            // appended after the last ':'.
            return string.Format("0x{0:X2},{1:D}:0x{2:X2},{3:D}:", iCMD, iCMD_ByteCounts, iReadDataLength, iReadLen_ByteCounts);
        }

        public string ReturnDataFormat(int iStart, params object[] aryTemp)
        {
            String strRT = "";
            // Numbers each argument from iStart. Ints become "0xNN,pos:" and anything else its
            // ToString text, so an enum member gives its name. ReturnDataFormat(0x02, 0xC0, 1,
            // "ModeCheck_0") gives "0xC0,2:0x01,3:ModeCheck_0,4;".
            int iStrt = iStart;
            foreach (var item in aryTemp)
            {
                if (item.GetType().Equals(typeof(int)))
                {
                    strRT += string.Format("0x{0:X2},{1:D}:", item, iStrt++);
                }
                else
                {
                    strRT += string.Format("{0},{1:D}:", item.ToString(), iStrt++);
                }
            }
            // After the last ':' is removed, the insert index equals the new length, so ';' is
            // appended in its place. At least one argument is needed, because Remove on an empty
            // string throws.
            return strRT.Remove(strRT.Length - 1, 1).Insert(strRT.Length - 1, ";");
        }
        #endregion ReturnCommand(Type CMD format)
        #region Function (Polling Acknowledgment)
        /// <summary>Abnormal Interrupted waiting while (two minutes to over time)
        /// <para>Feature:注意 Dead lock ,這段是確保在期限內會有Entry進來</para>
        /// </summary>

        public bool Wait_INT_Even(ref int RetryCounts)
        {
            // Runs at least once. Each pass calls Delay_ms(1) and Application.DoEvents so window
            // messages keep being handled. RetryCounts is counted down in place, so the caller
            // sees how many passes remain; starting at 0 it ends at -1.
            do
            {
                MyTool.Tool.Delay_ms(1);
                RetryCounts--;
                Application.DoEvents();
            }
            while (!GBV.Globe_M[iDev].IntFlag && RetryCounts > 0);

            return GBV.Globe_M[iDev].IntFlag;
        }

        /// <summary>
        /// Returns true only when the busy value is in Filter. A value of 0, the global I2C error
        /// flag or running out of retries returns false. The sleep is skipped on the round that
        /// ends the loop. With Filter {0x50}, a reply of 0x50 returns true and a reply of 0 returns
        /// false at once.
        /// </summary>
        public bool PollingBusy(ref int RetryCounts, int interval, List<int> Filter)
        {
            bool bPoll_Continue = true;
            int iFilterIndex;
            int iRetData = 0xFF;
            do
            {
                Get_BusyFlag(out iRetData);

                RetryCounts--;
                if (iRetData == 0)
                {
                    break;
                }
                if (GBV.Globe.bI2C_ERROR_RETURN_HOME)
                {
                    iRetData = 0x51;
                    break;
                }
                iFilterIndex = Filter.FindIndex(x => x.Equals(iRetData));
                if (iFilterIndex > -1)
                {
                    bPoll_Continue = false;
                }
                else
                {
                    MyTool.Tool.Delay_ms(interval);
                }
            }
            while (bPoll_Continue && (RetryCounts > 0));
            return !bPoll_Continue;
        }

        /// <summary>
        /// Returns true only when the busy value is 0x50. A value of 0 or the I2C error flag stops
        /// the loop with false; any other value sleeps for interval and retries while RetryCounts
        /// lasts.
        /// </summary>
        public bool PollingBusy(ref int RetryCounts, int interval)
        {
            bool bPoll_Continue = true;
            int iRetData = 0xFF;
            do
            {
                Get_BusyFlag(out iRetData);

                RetryCounts--;
                if (iRetData == 0)
                {
                    break;
                }
                if (GBV.Globe.bI2C_ERROR_RETURN_HOME)
                {
                    iRetData = 0x51;
                    break;
                }
                else if (iRetData != 0x50)
                {
                    MyTool.Tool.Delay_ms(interval);
                }
            }
            while (bPoll_Continue && (iRetData != 0x50)
            && (RetryCounts > 0));
            return (iRetData == 0x50);
        }
        /// <summary>Polling the response, until busy is a 0
        /// </summary>
        public bool PollingBusy_CDC_(ref int RetryCounts, int interval)
        {
            // Unlike PollingBusy, this loop sleeps before each read, checks bForceStopCDC on every
            // round and does not stop on a reply of 0. Only 0x50 returns true; a forced stop, the
            // I2C error flag or running out of retries returns false.
            bool bPoll_Continue = true;
            int iRetData = 0xFF;
            do
            {
                if (GBV.CDC_M[iDev].bForceStopCDC)
                {
                    return false;
                }
                if (GBV.Globe.bI2C_ERROR_RETURN_HOME)
                {
                    iRetData = 0x51;
                    break;
                }
                MyTool.Tool.Delay_ms(interval);
                Get_BusyFlag(out iRetData);
                RetryCounts--;
            }
            while (bPoll_Continue && (iRetData != 0x50) && (RetryCounts > 0));
            return (iRetData == 0x50);
        }

        /// <summary>Set Ack Flag for comparison
        /// </summary>
        public void SetWaitAckFlag()
        {
            // Call this before sending a request whose ACK will be awaited, so WaitAck and
            // WaitAck_CDC_ do not see an ACK left from an earlier exchange. HID_ACK is reset only
            // if it is registered, because SetVal ignores unknown names.
            GBV.Home_M[iDev].HID_Receive_ACK = false;
            SetVal(CMD_Def.enum_STATUS.HID_ACK.ToString(), 0);
        }

        /// <summary>Wait for ACK responses
        /// </summary>
        public bool WaitAck(int iTimes, ref string strErrCode)
        {
            // An ACK counts only when HID_Receive_ACK is set and byte 4 of DCS.g_InBuffer is 0xAC.
            // Each miss costs Delay_ms(1) and one count. strErrCode is not written here; a timeout
            // writes "Waiting..." to the console and returns false.
            var iCounts = iTimes;
            do
            {
                //IO I2C 的USB_Read_Status
                if (GBV.Home_M[iDev].HID_Receive_ACK == true && GBV.Globe_M[iDev].DCS.g_InBuffer[4] == 0xAC)
                {
                    {
                        break;
                    }
                }
                else
                {
                    MyTool.Tool.Delay_ms(1);
                    iCounts--;
                    if (iCounts <= 0)
                    {
                        GBV.myconsole.Write("\r\nWaiting...");
                        return false;
                    }
                }
            }
            while (iCounts > 0);

            if (iCounts <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>Wait for ACK responses
        /// <para>CDC</para>
        /// </summary>
        public bool WaitAck_CDC_(int iTimes, ref string strErrCode)
        {
            // Same ACK test as WaitAck, but a set bForceStopCDC returns false at once, and a
            // timeout appends "Read ACK time out!" to strErrCode instead of writing to the
            // console.
            int iCounts = iTimes;
            do
            {
                if (GBV.CDC_M[iDev].bForceStopCDC)
                {
                    return false;
                }
                else
                {
                    if (GBV.Home_M[iDev].HID_Receive_ACK == true && GBV.Globe_M[iDev].DCS.g_InBuffer[4] == 0xAC)
                    {
                        break;
                    }
                    else
                    {
                        MyTool.Tool.Delay_ms(1);
                        iCounts--;
                        if (iCounts <= 0)
                        {
                            strErrCode += "Read ACK time out!\r\n";
                            return false;
                        }
                    }
                }

            }
            while (iCounts > 0);

            return true;
        }

        #endregion Function (Polling Acknowledgment)
        #region Function (Support)
        /// <summary>Set the FW write late, a blockbox dose Packet (include Mass erase command)
        /// </summary>
        public virtual void WriteData(ref int inCMDLen, ref string[,] strData
        , int iCodeBlock, int iLastDataAddress, int iDataSize, ref int iSendPackSize)
        {
            List<byte> CheckSum_Buff = new List<byte>();

            // Sends one slice of code block iCodeBlock starting at iLastDataAddress. The slice is
            // the smaller of iDataSize and the bytes left in the block, and its size is handed
            // back in iSendPackSize. A 1000-byte block at address 960 with iDataSize 64 leaves 40
            // bytes, so 40 go through the short path with a count of 0x29.
            int iBlocklengths = GBV.Firmware_M[iDev].CodeBlock[iCodeBlock].OneBlockData.Length - iLastDataAddress;
            iSendPackSize = ((iBlocklengths > iDataSize) ? iDataSize : iBlocklengths);
            // Despite its name, CheckSum_Buff holds the payload slice itself. GetRange throws if
            // iLastDataAddress lies past the end of the block.
            CheckSum_Buff = GBV.Firmware_M[iDev].CodeBlock[iCodeBlock].OneBlockData.ToList().GetRange(iLastDataAddress, iSendPackSize);
            //-------------------------------------------------------------------
            if (iSendPackSize > 63)
            {
                // Above 63 bytes, the report is the first one whose buffer exceeds the payload
                // size; First throws when none does. The header carries the payload size plus one
                // for 0xC3 as a 16-bit count, low byte first, then two zero bytes and 0xC3. A
                // bridge uses 0xA4 with a USB_Write row.
                strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
                if (USBHID.lsMain_USBDevInfo[iDev].stDeviceType == USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
                {
                    int itmpSize = iSendPackSize;
                    var picked = USBHID.lsMain_USBDevInfo[iDev].Dev_Item_Tag.First(x => itmpSize < x.Value.I2C_Buff_Size);
                    strData[inCMDLen, 1] = string.Format("0x{0:X2},0xA4,0x{1:X2},0x{2:X2},0x00,0x00,0x{3:X2},0x{4}",
                    (byte)picked.Key, (iSendPackSize + 1) & 0xFF, ((iSendPackSize + 1) & 0xFF00) >> 8, 0xC3, BitConverter.ToString(CheckSum_Buff.ToArray()).Replace("-", ",0x").ToString());
                }
                else
                {
                    int itmpSize = iSendPackSize;
                    var picked = USBHID.lsMain_USBDevInfo[iDev].Dev_Item_Tag.First(x => itmpSize < x.Value.HID_Buff_Size);
                    // Over HID, the row type is replaced with USB_Query and the header uses 0xA3.
                    strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();
                    strData[inCMDLen, 1] = string.Format("0x{0:X2},0xA3,0x{1:X2},0x{2:X2},0x00,0x00,0x{3:X2},0x{4}",
                    (byte)picked.Key, (iSendPackSize + 1) & 0xFF, ((iSendPackSize + 1) & 0xFF00) >> 8, 0xC3, BitConverter.ToString(CheckSum_Buff.ToArray()).Replace("-", ",0x").ToString());
                }
            }
            else
            {
                if (USBHID.lsMain_USBDevInfo[iDev].stDeviceType == USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
                {
                    // On a bridge, the short packet is marked USB_WriteAC instead of USB_Write.
                    strData[inCMDLen, 0] = Script_Type.USB_WriteAC.ToString();
                }
                else
                {
                    strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
                }

                // Up to 63 bytes, the packet uses the fixed report byte 0x03, 0xA3, a one-byte
                // count (payload + 1), a read length of 0 and 0xC3. BitConverter gives "12-34-56",
                // and replacing each "-" with ",0x" after the leading "0x" yields
                // "0x12,0x34,0x56".
                strData[inCMDLen, 1] = string.Format("0x03,0xA3,0x{0:X2},0x00,0x{1:X2},0x{2}", iSendPackSize + 1, 0xC3
                , BitConverter.ToString(CheckSum_Buff.ToArray()).Replace("-", ",0x").ToString());
            }


            inCMDLen++;
        }


        public virtual void WriteData_DualUSB(ref int inCMDLen, ref string[,] strData
        , int iCodeBlock, int iLastDataAddress, int iDataSize, ref int iSendPackSize)
        {
        }

        /// <summary>Report the TP supports Mode
        /// </summary>
        public bool Get_Multi_FWMode_Check(out int[] returnData)
        {
            int TotalLen = 0;
            string[,] strData = new string[20, 2];
            // Two reply bytes per IC; with no ICs recorded, the read length falls back to 1.
            int iReadLen = GBV.Firmware_M[iDev].iIC_Counts * 2;
            if (iReadLen == 0)
            {
                iReadLen = 0x01;
            }
            int inReportID = 0x01;

            strData[TotalLen, 0] = Script_Type.USB_Query.ToString();
            strData[TotalLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, inReportID, iReadLen, 0xC0);
            TotalLen++;
            string strRawData = "";
            for (int inCount = 0; inCount < GBV.Firmware_M[iDev].iIC_Counts; inCount++)
            {
                // IC n reports ModeCheck_n at byte 4 + 2n and MODE_MSG_n at byte 5 + 2n. Two ICs
                // give "ModeCheck_0,4;MODE_MSG_0,5;ModeCheck_1,6;MODE_MSG_1,7:" and returnData
                // [mode0, msg0, mode1, msg1]. vfProtocolInit registers these names only for n up
                // to 4.
                strRawData += string.Format("ModeCheck_{0},{1};MODE_MSG_{0},{2};", inCount, 0x04 + (inCount * 0x02), 0x05 + (inCount * 0x02));
            }
            strRawData = strRawData.Remove(strRawData.Length - 1, 1) + ":";
            strData[TotalLen, 0] = Script_Type.USB_QueryRespons.ToString();
            strData[TotalLen, 1] = vsCMDString_Q(0xC0, 0x02, iReadLen, 0x03) + strRawData;
            TotalLen++;
            bool bReturn = GBV.Globe_M[iDev].DCS.vbDecode(TotalLen, strData);

            MyTool.Tool.ClearBuff(out TotalLen, out strData);
            // The trailing ':' is stripped before splitting, so the last name needs no further
            // trimming.
            var strG_Array = strRawData.Remove(strRawData.Length - 1, 1).Split(';');
            var strTmp = new string[strG_Array.Length];
            Array.Copy(strG_Array.Select(x => x.Split(',')[0]).ToArray(), 0, strTmp, 0, strTmp.Length);
            returnData = strTmp.Select(x => GetVal(x)).ToArray();

            return bReturn;
        }

        public bool CheckAllSlaveIC_Mode(GBV.TPStudio.FW_MODE ExpectedValue)
        {
            bool ICModeDone = true;
            int[] iFWMode_Check;

            Get_Multi_FWMode_Check(out iFWMode_Check);
            // Visits the even indices, which hold the ModeCheck values, and compares from index 2
            // on, so the first IC's mode is not compared. It returns false at the first later IC
            // whose mode differs from ExpectedValue, and true when there is at most one IC.
            for (int i = 0; i < iFWMode_Check.Length; i += 2)
            {
                if (i != 0)
                {
                    var FW_Mod = (GBV.TPStudio.FW_MODE)iFWMode_Check[i];
                    if (FW_Mod != ExpectedValue)
                    {
                        ICModeDone = false;
                        break;
                    }
                }
            }

            return ICModeDone;

        }

        /// <summary> Get AP CRC
        /// </summary>
        public uint Direct_GetRangeCRC16()
        {
            int TotalLen = 0;
            string[,] strData = new string[20, 2];

            int iReadLengrh = 0x02;

            int inReportID = 0x02;

            strData[TotalLen, 0] = Script_Type.USB_Query.ToString();
            // Writes 0xCD,0x01 and reads two bytes; the variable inReportID holds that read length
            // of 2.
            strData[TotalLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, iReadLengrh, inReportID, (int)CMD_Def.TP_CMD_0XC.Get_RangeCRC16_CD, 0x01);
            TotalLen++;
            string strRawData = "";
            // Enum members format as their names, giving "GetCRC16_H0,4;GetCRC16_L0,5".
            strRawData += string.Format("{0},{1};{2},{3};"
            , CMD_Def.enum_STATUS.GetCRC16_H0, 0x04, CMD_Def.enum_STATUS.GetCRC16_L0, 0x05);
            strRawData = strRawData.Remove(strRawData.Length - 1, 1);
            strData[TotalLen, 0] = Script_Type.USB_QueryRespons.ToString();
            strData[TotalLen, 1] = vsCMDString_Q(0xCD, 0x02, inReportID, 0x03) + strRawData + ":";
            TotalLen++;
            bool bReturn = GBV.Globe_M[iDev].DCS.vbDecode(TotalLen, strData);

            MyTool.Tool.ClearBuff(out TotalLen, out strData);
            var strG_Array = strRawData.Split(';');
            var strTmp = new string[strG_Array.Length];
            Array.Copy(strG_Array.Select(x => x.Split(',')[0]).ToArray(), 0, strTmp, 0, strTmp.Length);
            var inCRCArray = strTmp.Select(x => (uint)GetVal(x)).ToArray();
            // Byte 5 becomes the high byte and byte 4 the low byte, so bytes 0x34 and 0x12 give
            // 0x1234. The vbDecode result is not returned, so a failed read yields whatever values
            // are stored, 0 if none.
            return ((inCRCArray[1] << 8) | (inCRCArray[0]));
        }

        /// <summary> Get AP CRC
        /// </summary>
        public virtual bool GetRangeCRC16(uint iStartAddress, uint iEndAddress, out uint OutValue)
        {
            // The base class returns false with 0 and sends nothing.
            OutValue = 0x00;
            return false;
        }
        /// <summary> Read CheckSum
        /// </summary>
        public virtual bool ReadChecksum_C7(int iDelay, out string returnStrData)
        {
            // The base class returns false with an empty string.
            returnStrData = "";
            return false;
        }

        /// <summary> Read CheckSum
        /// </summary>
        public bool ReadChecksum_CA(out string returnStrData)
        {
            int iReadDataLength = 0x01;
            int iReadLengrh = 0x04;

            int TotalLen = 0;
            string[,] strData = new string[40, 2];
            strData[TotalLen, 0] = Script_Type.USB_Query.ToString();
            // Writes 0xCA alone and reads four bytes, captured as GetCheckSum_B0 to GetCheckSum_B3
            // from bytes 4 to 7.
            strData[TotalLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xA3, iReadDataLength, iReadLengrh, (int)CMD_Def.TP_CMD_0XC.Get_Data_ChkSum_CA);

            TotalLen++;
            string strRawData = string.Format("{0},4;{1},5;{2},6;{3},7", CMD_Def.enum_STATUS.GetCheckSum_B0, CMD_Def.enum_STATUS.GetCheckSum_B1, CMD_Def.enum_STATUS.GetCheckSum_B2, CMD_Def.enum_STATUS.GetCheckSum_B3);
            strData[TotalLen, 0] = Script_Type.USB_QueryRespons.ToString();
            strData[TotalLen, 1] = vsCMDString_Q(0xCA, 0x02, iReadLengrh, 0x03) + strRawData + ":";
            TotalLen++;
            bool bReturn = GBV.Globe_M[iDev].DCS.vbDecode(TotalLen, strData);

            MyTool.Tool.ClearBuff(out TotalLen, out strData);
            string[] strG_Array = strRawData.Split(';');

            StringBuilder sb = new StringBuilder();
            foreach (var field in strG_Array)
            {
                var strVa = field.Split(',')[0];

                int inRawData = GetVal(strVa);
                // Inserting each byte at the front reverses the order, so bytes 4 to 7 holding
                // 0x78,0x56,0x34,0x12 read as "0X12345678", with an upper-case X.
                sb.Insert(0, inRawData.ToString("X2"));
            }
            sb.Insert(0, "0X");

            returnStrData = sb.ToString();

            // This returns what vbDecode reported; a failed read still yields a string built from
            // the stored values, which are zero if never set.
            return bReturn;
        }
        #endregion Function (Support)
        #region Real-Time Memory

        /// <summary>Added to a Dictionary
        /// </summary>
        public bool AddVab(string strVab)
        {
            bool bRT = false;
            // Keys are upper-cased, so every lookup ignores case. An existing key keeps its value,
            // and the call returns false.
            strVab = strVab.ToUpper();
            if (!GBV.Globe_M[iDev].ICMemory.ContainsKey(strVab))
            {
                GBV.Globe_M[iDev].ICMemory.Add(strVab, 0);
                bRT = true;
            }
            return bRT;
        }
        /// <summary>Added to a Dictionary
        /// </summary>
        public bool AddVab(string strVab, int in32Val)
        {
            // Same as the one-argument AddVab, except that a new key starts with in32Val.
            bool bRT = false;
            strVab = strVab.ToUpper();
            if (!GBV.Globe_M[iDev].ICMemory.ContainsKey(strVab))
            {
                GBV.Globe_M[iDev].ICMemory.Add(strVab, in32Val);
                bRT = true;
            }
            return bRT;
        }
        /// <summary>Access to the name of the Dictionary see if there were, (with key,and get value，if not exist returns 0).
        /// </summary>
        public int GetVal(string strVab)
        {
            strVab = strVab.ToUpper();
            // A missing key reads as 0, the same as a stored 0, so a caller cannot tell an
            // uncaptured field from a zero byte.
            if (!GBV.Globe_M[iDev].ICMemory.ContainsKey(strVab))
            {
                return 0;
            }
            return (int)GBV.Globe_M[iDev].ICMemory[strVab];
        }
        /// <summary>Access to the name of the Dictionary see if there were, (with key,and get value，if not exist returns 0).
        /// </summary>
        public int GetVal(object Var)
        {
            // Uses ToString of the argument, so an enum member such as
            // CMD_Def.enum_STATUS.SystemBusy looks up "SYSTEMBUSY"; Var must not be null.
            string strVab = Var.ToString();
            strVab = strVab.ToUpper();
            if (!GBV.Globe_M[iDev].ICMemory.ContainsKey(strVab))
            {
                return 0;
            }
            return (int)GBV.Globe_M[iDev].ICMemory[strVab];
        }
        /// <summary>Delete all its values to the name of the Dictionary.
        /// </summary>
        public void RemoveVab(string strVab)
        {
            // Does nothing when the key is absent.
            strVab = strVab.ToUpper();
            if (GBV.Globe_M[iDev].ICMemory.ContainsKey(strVab))
            {
                GBV.Globe_M[iDev].ICMemory.Remove(strVab);
            }
        }

        /// <summary>To the Dictionary o the name returns the value of.
        /// </summary>
        public bool SetVal(string strVab, int in32Val)
        {
            strVab = strVab.ToUpper();
            bool bRT = false;

            // Only updates keys that already exist and returns false otherwise; it never creates
            // one, so names must first be registered through AddVab or vfProtocolInit.
            if (GBV.Globe_M[iDev].ICMemory.ContainsKey(strVab))
            {
                GBV.Globe_M[iDev].ICMemory[strVab] = in32Val;
                bRT = true;
            }
            return bRT;
        }
        /// <summary>To the Dictionary o the name returns the value of.
        /// </summary>
        public bool SetVal(object Vab, int in32Val)
        {
            // Same as SetVal(string), using the argument's ToString, so an enum member stores
            // under its upper-cased name.
            var strVab = Vab.ToString();
            strVab = strVab.ToUpper();
            bool bRT = false;

            if (GBV.Globe_M[iDev].ICMemory.ContainsKey(strVab))
            {
                GBV.Globe_M[iDev].ICMemory[strVab] = in32Val;
                bRT = true;
            }
            return bRT;
        }
        public string ReturnCommand(Type inEnumType, string keyWord, int iDataStartAddr, int Counts = 0)
        {
            // Builds a field list "Name,offset;...:" starting at iDataStartAddr. The list must
            // come out non-empty, because removing the last ';' from an empty string throws.
            string strGet_CMD = "";

            // "ALL", in any case, lists every member with consecutive offsets.
            if (keyWord.ToUpper() == "ALL")
            {
                int i = 0;
                foreach (var InputName in Enum.GetNames(inEnumType))
                {
                    strGet_CMD += string.Format("{0},{1};", InputName, iDataStartAddr + (i++));
                }
            }
            else if (inEnumType == typeof(CMD_Def.en_InBufferSize))
            {
                CMD_Def.en_InBufferSize enkeyWord;

                // The keyword is parsed as a member name. If parsing fails it becomes 0, printed
                // as "0". The fields are then numbered 0 to Counts-1, so "Size_4096_" with Counts
                // 2 gives "Size_4096_0,4;Size_4096_1,5:".
                Enum.TryParse(keyWord, out enkeyWord);

                for (int i = 0; i < Counts; i++)
                {
                    strGet_CMD += string.Format("{0}{1},{2};", enkeyWord, i, iDataStartAddr + i);
                }
            }
            else
            {
                // Otherwise, members whose names contain keyword (case-sensitive) are taken in
                // Enum.GetNames order: all of them when Counts is 0, else the first Counts, which
                // must not exceed the matches. "Firmware_Ver" from offset 4 gives
                // "Firmware_Ver0,4;...;Firmware_Ver7,11:".
                var Name = Enum.GetNames(inEnumType).Where(x => x.ToString().Contains(keyWord)).Select(x => x.ToString()).ToArray();
                Counts = (Counts == 0) ? Name.Length : Counts;
                for (int i = 0; i < Counts; i++)
                {
                    strGet_CMD += string.Format("{0},{1};", Name[i], iDataStartAddr + i);
                }
            }
            strGet_CMD = strGet_CMD.Remove(strGet_CMD.Length - 1, 1);
            return strGet_CMD + ":";
        }

        public string ReturnCommand(string[] keyWords, int iDataStartAddr)
        {
            // Same list from explicit names: ["A","B"] from offset 4 gives "A,4;B,5:". An empty
            // array throws for the same reason as above.
            string strGet_CMD = "";
            int i = 0;
            foreach (var item in keyWords)
            {
                strGet_CMD += string.Format("{0},{1};", item, iDataStartAddr + i);
                i++;
            }

            strGet_CMD = strGet_CMD.Remove(strGet_CMD.Length - 1, 1);
            return strGet_CMD + ":";
        }
        #endregion Real-Time Memory
    }
}
