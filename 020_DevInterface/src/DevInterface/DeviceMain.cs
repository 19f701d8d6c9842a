/*
 * Drives one device slot, picked by an index into GBV.Globe_M, through that slot's protocol
 * object. Most methods share one pattern: start with a zero length and an empty string table, let
 * protocol calls append commands to it by ref, then pass the length and table together to
 * DCS.vbDecode. The mode queries also write the shared GBV.TPStudio.NowDeviceFW_Mode. Some virtual
 * members return fixed values and are meant for derived classes to override.
 */
using System;
using System.Linq;
using GlobeVariable;
using DrariTra;
using static DrariTra.Protocol.PROTOCOL_DEFAULT;
using DrariTra.Protocol;
using ThirdPartyTools;

namespace DevInterface
{
  public class DeviceMain
  {
    public INI_Tool My_INI;
    string Settings_Path = GBV.ITS_Directory.Setting;
    /// <summary>
    /// Slot index, -1 until the constructor sets it; every method uses it to index GBV.Globe_M, and
    /// vbDisConnect also uses it to index the USB device list.
    /// </summary>
    int inDev = -1;

    public DeviceMain(int inIndex)
    {
      inDev = inIndex;
      My_INI = new INI_Tool(Settings_Path);
    }
    /// <summary>
    /// The success flag of Get_FWMode_Check is ignored here, so after a failed query the -1 seed is
    /// mapped like any other value; anything not equal to AP_MODE or BL_MODE becomes UNKNOW_MODE.
    /// </summary>
    public GBV.TPStudio.FW_MODE GetDevMode()
    {
      int inGetDeviceMode = -1;
      GBV.Globe_M[inDev]._Protocol_.Get_FWMode_Check(out inGetDeviceMode);
      if (inGetDeviceMode == (Int32)GBV.TPStudio.FW_MODE.AP_MODE)
      {
        GBV.TPStudio.NowDeviceFW_Mode = GBV.TPStudio.FW_MODE.AP_MODE;
      }
      else if (inGetDeviceMode == (Int32)GBV.TPStudio.FW_MODE.BL_MODE)
      {
        GBV.TPStudio.NowDeviceFW_Mode = GBV.TPStudio.FW_MODE.BL_MODE;
      }
      else
      {
        GBV.TPStudio.NowDeviceFW_Mode = GBV.TPStudio.FW_MODE.UNKNOW_MODE;
      }
      return GBV.TPStudio.NowDeviceFW_Mode;
    }
    /// <summary>
    /// Unlike the overload above, a failed query returns false and leaves NowDeviceFW_Mode
    /// untouched. The raw value is compared to Expected, so passing UNKNOW_MODE only matches when
    /// the device reports that enum's exact value.
    /// </summary>
    public bool GetDevMode(GBV.TPStudio.FW_MODE Expected)
    {
      int inGetDevMode = -1;
      bool bResult = GBV.Globe_M[inDev]._Protocol_.Get_FWMode_Check(out inGetDevMode);
      if (!bResult)
      {
        return bResult;
      }
      if (inGetDevMode == (Int32)GBV.TPStudio.FW_MODE.AP_MODE)
      {
        GBV.TPStudio.NowDeviceFW_Mode = GBV.TPStudio.FW_MODE.AP_MODE;
      }
      else if (inGetDevMode == (Int32)GBV.TPStudio.FW_MODE.BL_MODE)
      {
        GBV.TPStudio.NowDeviceFW_Mode = GBV.TPStudio.FW_MODE.BL_MODE;
      }
      else
      {
        GBV.TPStudio.NowDeviceFW_Mode = GBV.TPStudio.FW_MODE.UNKNOW_MODE;
      }
      return inGetDevMode == (Int32)Expected;
    }
    public bool BridgeSettingInit()
    {
      Int32 iLength = 0;
      // Command table of up to 40 rows; iLength counts the rows the protocol calls have filled.
      String[,] Data = new string[40, 2];
      GBV.Globe_M[inDev]._Protocol_.vfSetIOPower(ref iLength, ref Data, new int[] { GBV.BridgeSettings.VDD_CMD, GBV.BridgeSettings.VDDIO_CMD });
      GBV.Globe_M[inDev]._Protocol_.vfSetI2CAddConfig0(ref iLength, ref Data, CMD_Def.Bridge_CMD.Key_I2C_Config_00, CMD_Def.I2C_TRIGER_CONFIG.LowLevel_Trigger);
      // Clock code 0x04 turns acknowledge mode off and any other code turns it on; the choice is
      // recorded in bAckModeIsEn.
      if (GBV.BridgeSettings.byI2CClock_CM == 0x04)
      {
        GBV.Globe_M[inDev]._Protocol_.vfSetAckMode_Dis(ref iLength, ref Data, "");
        GBV.BridgeSettings.bAckModeIsEn = false;
      }
      else
      {
        GBV.Globe_M[inDev]._Protocol_.vfSetAckMode_En(ref iLength, ref Data, "");
        GBV.BridgeSettings.bAckModeIsEn = true;
      }
      // Clock code 0x04 produces the argument ",0x04".
      GBV.Globe_M[inDev]._Protocol_.vfSetSMBHz(ref iLength, ref Data, String.Format(",0x{0:X2}", GBV.BridgeSettings.byI2CClock_CM));
      GBV.Globe_M[inDev]._Protocol_.vfSetI2CTimeConfig(ref iLength, ref Data, GBV.BridgeSettings.HostDelay);
      GBV.Globe_M[inDev]._Protocol_.SetBridgeRepeatStart(ref iLength, ref Data, CMD_Def._SWITCH.En);
      GBV.Globe_M[inDev]._Protocol_.SetBridgePwr_En(ref iLength, ref Data, "500");
      // The reset command is appended only when power-on reset is enabled in the bridge settings.
      if (GBV.BridgeSettings.bPOWERON_RESET)
      {
        GBV.Globe_M[inDev]._Protocol_.ResetByEn(ref iLength, ref Data, 5);
      }
      // The whole batch is decoded in one call, and its result is the method's result.
      return GBV.Globe_M[inDev].DCS.vbDecode(iLength, Data);
    }
    public bool ReadBridgeVer(out string strBridgeVer)
    {
      Int32 iLength = 0;
      String[,] Data = new string[40, 2];
      bool bResult = true;
      Int32[] iGetInfo;

      GBV.Globe_M[inDev]._Protocol_.Get_BridgeVersion(ref iLength, ref Data,out iGetInfo);
      strBridgeVer = string.Format("{0}.{1}.{2}.{3}", iGetInfo[0], iGetInfo[1], iGetInfo[2], iGetInfo[3]);
      if (iGetInfo.Sum()==0)
      {
        strBridgeVer = "=====> Please reconnect again!\r\n";
      }
      return bResult;
    }
    public virtual bool Get_IC_Information(bool bReadCRC_En,ref string strErrMessage)
    {
      return true;
    }
    // <summary>
    // Disconnect Device and return bridge.
    // </summary>
    // <returns> Return Bridge Reset result. </returns>
    public virtual bool vbDisConnect()
    {
      bool bResult = true;
      int inLength = 0;
      string[,] Data = new string[20, 2];
      // With no USB device listed, nothing is sent and the method returns true.
      if (DrariTra.USBHID.lsMain_USBDevInfo.Count == 0)
      {
        return bResult;
      }
      GBV.Globe_M[inDev]._Protocol_.SetTestMode(ref inLength, ref Data, CMD_Def._SWITCH.Dis);
      GBV.Globe_M[inDev]._Protocol_.SetEngineerMode(ref inLength, ref Data, CMD_Def._SWITCH.Dis);
      if (DrariTra.USBHID.lsMain_USBDevInfo[inDev].stDeviceType == USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
      {
        // Bridge power is cut only in OP or RD GUI mode, or when sensor tests are not triggered by
        // the bridge.
        if (GBV.Home.GUIMode == GBV.Home.enMode.OPMode || GBV.Home.GUIMode == GBV.Home.enMode.RDMode || !GBV.SenTest_S.bTriggerByBridge)
        {
          GBV.Globe_M[inDev]._Protocol_.SetBridgePwr_Dis(ref inLength, ref Data, "");
        }
      }
      bResult = GBV.Globe_M[inDev].DCS.vbDecode(inLength, Data);
      // Protocol state is reinitialised after the batch is decoded.
      GBV.Globe_M[inDev]._Protocol_.vfProtocolInit();
      return bResult;
    }

    public virtual bool vbCheckDevice()
    {
      return false;
    }

    /// <summary>
    /// Sequence: test mode off, 200 ms, engineer mode off, conditional power off, 100 ms, power on.
    /// The decode result is discarded.
    /// </summary>
    public void BridgePowerReset()
    {
      int iLength = 0;
      string[,] Data = new string[20, 2];
      GBV.Globe_M[inDev]._Protocol_.SetTestMode(ref iLength, ref Data, CMD_Def._SWITCH.Dis);
      GBV.Globe_M[inDev]._Protocol_.Set_Delay_ms(ref iLength, ref Data, "200");
      GBV.Globe_M[inDev]._Protocol_.SetEngineerMode(ref iLength, ref Data, CMD_Def._SWITCH.Dis);
      if (GBV.Home.GUIMode == GBV.Home.enMode.OPMode || GBV.Home.GUIMode == GBV.Home.enMode.RDMode || !GBV.SenTest_S.bTriggerByBridge)
      {
        GBV.Globe_M[inDev]._Protocol_.SetBridgePwr_Dis(ref iLength, ref Data, "1000");
      }
      GBV.Globe_M[inDev]._Protocol_.Set_Delay_ms(ref iLength, ref Data, "100");
      GBV.Globe_M[inDev]._Protocol_.SetBridgePwr_En(ref iLength, ref Data, "1000");
      GBV.Globe_M[inDev].DCS.vbDecode(iLength, Data);
      GBV.Globe_M[inDev]._Protocol_.vfProtocolInit();
    }
    /// <summary>
    /// Turns both modes off, waits 100 ms, then turns them back on with a falling-edge interrupt
    /// for engineer mode. Engineer mode comes first in both halves, and a 200 ms delay closes the
    /// batch.
    /// </summary>
    public virtual void BridgeResetMode()
    {
      int iLength = 0;
      string[,] Data = new string[20, 2];
      GBV.Globe_M[inDev]._Protocol_.SetEngineerMode(ref iLength, ref Data, CMD_Def._SWITCH.Dis);
      GBV.Globe_M[inDev]._Protocol_.SetTestMode(ref iLength, ref Data, CMD_Def._SWITCH.Dis);
      GBV.Globe_M[inDev]._Protocol_.Set_Delay_ms(ref iLength, ref Data, "100");
      GBV.Globe_M[inDev]._Protocol_.SetEngineerMode(ref iLength, ref Data, CMD_Def._SWITCH.En, GPIO_INT_TYPE.FALLING_EDGE);
      GBV.Globe_M[inDev]._Protocol_.SetTestMode(ref iLength, ref Data, CMD_Def._SWITCH.En);
      GBV.Globe_M[inDev]._Protocol_.Set_Delay_ms(ref iLength, ref Data, "200");
      GBV.Globe_M[inDev].DCS.vbDecode(iLength, Data);
    }
    public virtual string vsMainUIChangeFlag(string strKey, string strData)
    {
      return "";
    }
  }
}
