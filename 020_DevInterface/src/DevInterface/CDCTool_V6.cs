/*
 * Captures and decodes raw CDC frames for one V6 device, chosen by the device index, and stores
 * everything in the shared per-device globals under GlobeVariable.GBV. The constructor registers
 * one CDC_Contain per CDC_Type_Mutual value. m_CDCStart maps the UI option and data-format strings
 * onto that list, then m_timChangeCDOption pushes the parameters and calls bCDCTool_Init, which
 * puts the device into test mode and resets the max/min buffers. For each frame,
 * CDC_MainEntry_Local runs the mutual capture, then self and key captures as the style bits allow,
 * then stores the first frame. bDeviceIsBridge, set during init, picks either the I2C bridge
 * interrupt path or the HID ACK/busy-polling path in both the capture and decode methods.
 */
using System;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using MyTool;
using static DevInterface.D2U_CDC_MODE_Define;
using static GlobeVariable.GBV.CDC;
using static GlobeVariable.GBV.Globe;
using DrariTra.Protocol;
using static DrariTra.Protocol.PROTOCOL_DEFAULT;
using static DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def;
using static DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def._SWITCH;
using static DrariTra.USBHID;
using static DrariTra.USBConnect_forTinyTool;
using static ThirdPartyTools.ArrayTool;
using static ThirdPartyTools.EnumTool;
namespace DevInterface
{
  /// <summary>
  /// CDCTool for V6
  /// </summary>
  public class CDCTool_V6 : CDCTool
  {
    // ******************************** //
    //              (Init)              //
    // ******************************** //
    #region -----Init-----
    /*-------------------------------
      建構式
    --------------------------------*/
    public CDCTool_V6(int inIndex) : base(inIndex)
    {
      // iDev indexes every per-device global array (CDC_M, Globe_M, SenTest_M, Home_M), so each
      // instance only touches its own device's slot.
      iDev = inIndex;
      // The list is passed through an object reference, and init_CDC_Style appends to that same
      // list instance, so CDC_Style is filled once this call returns.
      object styleRef = CDC_Style;
      init_CDC_Style(ref styleRef, true);
      // The default selection indexes CDC_Style by the enum position of TEST_MODE_SE_BK. This
      // works because init_CDC_Style adds entries in the order Enum.GetValues returns them.
      GlobeVariable.GBV.CDC.V6_NowSelect_CDC = CDC_Style[Tool.GetEnumIndex(V6_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_SE_BK)];
    }
    /// <summary>
    /// Stays -1 only until the constructor assigns it. Any method called on an instance uses it
    /// directly as an array index.
    /// </summary>
    private int iDev = -1;
    private System.Windows.Forms.ToolStripMenuItem[] m_StripMenuItem_CDCFormat;
    /// <summary>
    /// Set in bCDCTool_Init from the USB device type. Until then it is false, so the decode and
    /// capture dispatchers take the HID branch.
    /// </summary>
    private bool bDeviceIsBridge;
    #region 設置各種CDC類型
    /// <summary>
    /// Each Description holds the default written when the ShortTest INI section has no entry for
    /// that name. Member order sets the order of the values sent to SetShortTestInfo.
    /// </summary>
    public enum ShortTestPara
    {
      /// <summary>
      /// Read as a big-endian hex string, like every member except VrefL.
      /// </summary>
      [Description("0x75")] Dump1,
      [Description("0x15")] Dump2,
      /// <summary>
      /// The only decimal default. vfSetAllParameter reads it as a double and passes it through
      /// ConvertVrefL instead of hex parsing.
      /// </summary>
      [Description("0.3")] VrefL,
      [Description("0x04")] Short_PostIdle_L,
      [Description("0x00")] Short_PostIdle_H,
    }

    /// <summary>
    /// Each Description must keep the form "Range,a~b;Default,n". vfSetAllParameter splits it on
    /// ';', ',' and '~' to get the default and the accepted range.
    /// </summary>
    public enum OpenDeltaInfoPara
    {
      /// <summary>
      /// Accepted values are 0 to 65535 with a default of 100. An in-range value is sent as a
      /// short, so it adds two bytes to the open-delta buffer.
      /// </summary>
      [Description("Range,0~65535;Default,100")] Frequency,
      /// <summary>
      /// Accepted values are 0 to 7. An in-range value is sent as a single byte after the frequency
      /// bytes.
      /// </summary>
      [Description("Range,0~7;Default,0")] Gain,
    }

    /// <summary>
    /// Holds one entry per CDC_Type_Mutual value, in enum order. m_CDCStart looks entries up by
    /// lower-cased format text.
    /// </summary>
    private List<V6_CDC_MODE_Define.CDC_Contain> CDC_Style = new List<V6_CDC_MODE_Define.CDC_Contain>();
    #endregion
    #endregion

    #region ---Change CDC Option---
    /// <summary>
    /// m_CDCStart enables this timer and m_timChangeCDOption disables it first thing.
    /// </summary>
    private readonly System.Windows.Forms.Timer m_timerChangeCDOption = new System.Windows.Forms.Timer();
    public override bool m_CDCStart()
    {
      // Raising the force-stop flag and pumping messages gives any running capture loop a chance
      // to see the flag and leave before the type changes.
      GlobeVariable.GBV.CDC_M[iDev].bForceStopCDC = true;
      System.Windows.Forms.Application.DoEvents();
      // Only the list side is lower-cased, so strCDCOption must already be lower case to match. If
      // nothing matches, FindIndex returns -1 and the next line throws
      // ArgumentOutOfRangeException.
      int Index = this.CDC_Style.FindIndex(x => x.strCDCFormatText.ToLower().Equals(GlobeVariable.GBV.CDC_M[iDev].strCDCOption.ToString()));

      GlobeVariable.GBV.CDC.V6_NowSelect_CDC = CDC_Style[Index];
      GlobeVariable.GBV.CDC_M[iDev].strCDCFormat = this.CDC_Style[Index].strCDCFormatText;

      // The short test has its own format table, so "resistance" maps to 1 here while the same
      // slot means "max hold" for other types.
      if (GlobeVariable.GBV.CDC.V6_NowSelect_CDC.Type_Name == V6_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_SHORT)
      {
        // Matching is exact and case-sensitive. A string outside the table leaves inCDCDataFormat
        // at its previous value.
        switch (GlobeVariable.GBV.CDC_M[iDev].strDataFormat)
        {
          case "original":
            GlobeVariable.GBV.CDC.inCDCDataFormat = 0;
            break;
          case "resistance":
            GlobeVariable.GBV.CDC.inCDCDataFormat = 1;
            break;
          default:
            break;
        }
      }
      else
      {
        switch (GlobeVariable.GBV.CDC_M[iDev].strDataFormat)
        {
          case "original":
            GlobeVariable.GBV.CDC.inCDCDataFormat = 0;
            break;
          case "max hold":
            GlobeVariable.GBV.CDC.inCDCDataFormat = 1;
            break;
          // The label must match exactly as written, including the capital I.
          case "mIn hold":
            GlobeVariable.GBV.CDC.inCDCDataFormat = 2;
            break;
          // This label uses full-width parentheses, so an ASCII "(max-min)" does not match and the
          // format stays unchanged.
          case "data（max-min）":
            GlobeVariable.GBV.CDC.inCDCDataFormat = 3;
            break;
          case "signal":
            GlobeVariable.GBV.CDC.inCDCDataFormat = 4;
            break;
          default:
            break;
        }
      }


      // vfRecordCDC is called right after copying the per-device record flag into the shared
      // status, so it picks up the new value.
      GlobeVariable.GBV.CDC.boRecrodeStatus = GlobeVariable.GBV.CDC_M[iDev].bRecord;
      CDCTool.fm_CDCTool.vfRecordCDC();
      // Setting this flag makes m_timChangeCDOption re-initialise and restart the capture thread
      // even when bRunningStatus is false.
      GlobeVariable.GBV.CDC.boOptionChangeFlag = true;
      m_timerChangeCDOption.Enabled = true;
      // Called directly rather than waiting for a tick, so the new parameters are applied before
      // m_CDCStart returns true.
      m_timChangeCDOption();

      return true;
    }

    public override void vfStopRecordCDC()
    {
      // Clearing the status before vfRecordCDC means the shared record routine is told recording
      // is off.
      GlobeVariable.GBV.CDC.boRecrodeStatus = false;
      CDCTool.fm_CDCTool.vfRecordCDC();
      return;
    }

    /// <summary>
    /// Applies V6_NowSelect_CDC to the device and, if the option changed or CDC was running,
    /// re-runs bCDCTool_Init and starts the capture thread.
    /// </summary>
    protected void m_timChangeCDOption()
    {
      // Disabling first keeps the timer from firing this method again while it is still working.
      this.m_timerChangeCDOption.Enabled = false;
      #region -----SetAll Parameter-----

      this.vfSetAllParameter(V6_NowSelect_CDC, true);
      #endregion

      if (GlobeVariable.GBV.CDC.boOptionChangeFlag || GlobeVariable.GBV.CDC_M[iDev].bRunningStatus)
      {
        // bCDCTool_Init calls vfSetAllParameter again when the device is connected or in OPMode,
        // after switching into test mode, so the parameters are pushed again once the mode switch
        // has happened.
        GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.bCDCTool_Init(true);
        CDCTool.fm_CDCTool.CDC_ThreadStart();
        // Cleared only after the thread has started, so a later call does not restart it unless
        // m_CDCStart sets the flag again.
        GlobeVariable.GBV.CDC.boOptionChangeFlag = false;
      }
      return;
    }

    #endregion

    #region ---Init Parameter---
    /// <summary>
    /// Resets the accumulated data and, when a device is available, switches it into test mode and
    /// pushes the selected type's parameters. For the short type it also rebuilds iShortValue. It
    /// returns false only when no USB device is listed.
    /// </summary>
    public override bool bCDCTool_Init(bool bStripMenuItemCheck = false, int? iFrameCount = null, object FromSenTest_V6 = null)
    {
      #region ---CDC強制更新---
      // In chart-only CDC mode this turns on the shared DoEvents flag so the UI keeps refreshing
      // during capture.
      if (GlobeVariable.GBV.CDC.UI_CHART_MODE == GlobeVariable.GBV.CDC._CDC_CHART_MODE_.CDC_ONLY)
      {
        GlobeVariable.GBV.CDC.boCDCAppDoEvents = true;
      }
      #endregion

      #region ---Initial Data---
      // Clearing this lets vfGetFirstFrameData capture a new first frame on the next successful
      // read.
      GlobeVariable.GBV.CDC.bGet1stFrame = false;
      for (int k = 0; k < GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X; k++)
      {
        for (int j = 0; j < GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y; j++)
        {
          //(1)初始化
          GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Max[k, j] = Int32.MinValue;
          // Max starts at Int32.MinValue and min at Int32.MaxValue, so the first sample compared
          // replaces both, whatever its value.
          GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Min[k, j] = Int32.MaxValue;
        }
      }
      //Max
      GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Max[0] = Enumerable.Repeat<Int32>(Int32.MinValue, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X).ToArray();
      // Index 0 of the self max/min arrays is sized by the X count and index 1 by the Y count, the
      // same layout vfGetFirstFrameData uses.
      GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Max[1] = Enumerable.Repeat<Int32>(Int32.MinValue, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y).ToArray();
      //Min
      GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Min[0] = Enumerable.Repeat<Int32>(Int32.MaxValue, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X).ToArray();
      GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Min[1] = Enumerable.Repeat<Int32>(Int32.MaxValue, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y).ToArray();
      #endregion

      // Device commands are only sent in OPMode or when TPStudio reports a connected device.
      // Otherwise only the buffers above are reset.
      if (GlobeVariable.GBV.Home.GUIMode == GlobeVariable.GBV.Home.enMode.OPMode || GlobeVariable.GBV.TPStudio.NowDevStatus == GlobeVariable.GBV.TPStudio.DevStatus.Connected)
      {
        #region Init Flow
        if (lsMain_USBDevInfo.Count <= 0)
          return false;
        // CDC Don't use INT, It will be pull to low by firmware.
        bDeviceIsBridge = lsMain_USBDevInfo[iDev].stDeviceType == DrariTra.USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE;
        if (bDeviceIsBridge)
          GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetBridge_INT_Status(GPIO_INT_TYPE.INT_DISABLE);

        // On the FPC station the normal-mode disable is skipped, and only the test-mode command
        // below is sent.
        if (GlobeVariable.GBV.SenTest_M[iDev].NowStation != GlobeVariable.GBV.SenTest.SensorTestStation.FPC)
        {
          GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode.NormalMode, _SWITCH.Dis);
        }

        // A one-second pause between the normal-mode and test-mode commands, which blocks the
        // calling thread.
        Tool.Delay_ms(1000);
        GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode.TestMode, _SWITCH.Dis);
        // For a bridge, interrupts are turned back on as falling-edge and ACK mode is enabled only
        // after the test-mode command has gone out with INT disabled.
        if (bDeviceIsBridge)
        {
          GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetBridge_INT_Status(GPIO_INT_TYPE.FALLING_EDGE);
          GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Switch_AckMode(true);
        }
        vfSetAllParameter(GlobeVariable.GBV.CDC.V6_NowSelect_CDC, bStripMenuItemCheck, iFrameCount, FromSenTest_V6);
        #endregion
      }

      // The short decoders index iShortValue by each item's index, so the list is rebuilt here
      // with one empty entry per SHORT_NAME value, in Enum.GetValues order.
      if (GlobeVariable.GBV.CDC.V6_NowSelect_CDC.Type_Name == V6_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_SHORT)
      {
        GlobeVariable.GBV.CDC_M[iDev].iShortValue.Clear();
        foreach (var iItem in Enum.GetValues(typeof(SHORT_NAME)))
        {
          GlobeVariable.GBV.CDC_M[iDev].iShortValue.Add(new SHORT_STRUCT()
          {
            Name = Enum.GetName(typeof(SHORT_NAME), iItem),
            index = Convert.ToInt32(iItem),
            ListArray = new List<int>()
          });
        }
      }

      return true;
    }
    #endregion

    /// <summary>
    /// Turns a CDC_Contain into protocol commands: short-test values, P2P frame count or open-delta
    /// bytes, depending on the type. It then copies the style bits and the node-initial command
    /// arrays into CDC_M, which the capture methods read later.
    /// </summary>
    public override void vfSetAllParameter(object inputCDC_Type, bool bStripMenuItemCheck = false, int? iFrameCnt = null, object FromSenTest_V6 = null)
    {
      #region ---Parameter---
      //將個別的轉成統一的.
      var CDC_Type = (V6_CDC_MODE_Define.CDC_Contain)inputCDC_Type;
      #endregion

      #region ---GlobeVariable.GBV.CDC_M[iDev].iCMD---
      switch (CDC_Type.Type_Name)
      {
        case V6_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_SHORT:
          List<int> t = new List<int>();
          // When sensor test passes its own values, the INI lookups are skipped and its List<int>
          // is sent as given. The cast requires exactly that type.
          if (FromSenTest_V6 == null)
          {
            //Short test des
            //ShortTestPara
            //0x75,0x15,0.3,0x04,0x00
            foreach (ShortTestPara sPara in EnumToList<ShortTestPara>())
            {
              int Data = 0;
              // With the defaults, the list becomes Dump1, Dump2, the converted 0.3 VrefL,
              // Short_PostIdle_L and Short_PostIdle_H, in that order, giving five ints.
              Data = sPara != ShortTestPara.VrefL ?
                Tool.HexToInt(CDC_Tool_INI.IniReadValue("ShortTest", sPara.ToString(), GetEnumDescription(sPara)), HEX_TYPE.BIG_ENDIAN) :
                ConvertVrefL(CDC_Tool_INI.IniReadDouble("ShortTest", sPara.ToString(), Convert.ToDouble(GetEnumDescription(sPara))));
              t.Add(Data);
            }
          }
          else
          {
            var tt = (List<int>)FromSenTest_V6;
            t.AddRange(tt);
          }
          GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetShortTestInfo(t.ToArray());
          GlobeVariable.GBV.CDC.strTChartTitle = CDC_Type.strCDCFormatText;
          break;

        case V6_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_P2P:
          //Get Frame Counts
          int _count = 0;
          // Inside this case the type is always P2P, so the frame count always comes from the INI
          // key P2P_Para/Frame_Counts, defaulting to 1, and iFrameCnt is not used.
          if (CDC_Type.Type_Name == V6_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_P2P) //For global using Data CDC Only
            _count = CDC_Tool_INI.IniReadInt("P2P_Para", "Frame_Counts", 1);
          else
            _count = !iFrameCnt.HasValue ? iFrameCnt.GetValueOrDefault(1) : iFrameCnt.Value;

          //P2P_Info, transform to array: new int[] { int1, int2 };
          int[] arrayData = Tool.DecToHex(_count, 2, HEX_TYPE.LITTLE_ENDIAN);
          // The count is split into two values with Tool.DecToHex in little-endian order before
          // SetP2P_Info.
          GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetP2P_Info(arrayData);

          // The chart title shows the frame count on a second line, for example
          // "text\r\nFrame_Counts = 1" for the default.
          GlobeVariable.GBV.CDC.strTChartTitle = string.Format("{0}\r\nFrame_Counts = {1}", CDC_Type.strCDCFormatText, _count);
          break;

        // RAW_NBK shares the open-delta parsing but reaches SetOpenDeltaInfo only when the type is
        // OPEN, so for RAW_NBK the buffer is built and dropped.
        case V6_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_RAW_NBK:
        case V6_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_OPEN:

          #region ---TEST_MODE_OPEN---
          List<byte> buffOpenDelta = new List<byte>();
          // A sensor-test caller supplies ready-made bytes as a List<byte>, and these skip the INI
          // reads and range checks.
          if (FromSenTest_V6 == null)
          {
            foreach (OpenDeltaInfoPara oPara in EnumToList<OpenDeltaInfoPara>())
            {
              // For Frequency this gives ["Range,0~65535", "Default,100"]. Find returns null if a
              // piece is missing, and the following Split then throws.
              List<string> tempStrList = GetEnumDescription(oPara).Split(';').ToList<string>();

              int Default = 0, Val = 0;

              //Default.
              Int32.TryParse(tempStrList.Find(x => x.Contains("Default")).Split(',')[1], out Default);

              //get say current value
              Val = CDC_Tool_INI.IniReadInt("OpenDelta_Info", oPara.ToString(), Default);

              //Check Range
              string Range = tempStrList.Find(x => x.Contains("Range")).Split(',')[1];
              string[] tempStr = Range.Split('~');

              // For Frequency, "0~65535" becomes [0, 65535]. Int32.Parse throws if either bound is
              // not numeric.
              List<int> RangeConvert = tempStr.Select(x => Int32.Parse(x)).ToList();

              // An out-of-range INI value adds no bytes at all, so the buffer is shorter rather
              // than falling back to the default.
              if (NumberInRange(Val, RangeConvert[0], RangeConvert[1]))
              {
                if (oPara == OpenDeltaInfoPara.Frequency)
                  buffOpenDelta.AddRange(IntToByteArray((short)Val, true));
                else if (oPara == OpenDeltaInfoPara.Gain)
                  buffOpenDelta.AddRange(IntToByteArray((byte)Val, true));
              }
            }
          }
          else
          {
            var oo = (List<byte>)FromSenTest_V6;
            buffOpenDelta.AddRange(oo);
          }

          // Only OPEN sends the collected bytes to the device.
          if (CDC_Type.Type_Name == V6_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_OPEN)
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetOpenDeltaInfo(buffOpenDelta.ToArray());

          GlobeVariable.GBV.CDC.strTChartTitle = CDC_Type.strCDCFormatText;
          break;
        #endregion

        default:
          GlobeVariable.GBV.CDC.strTChartTitle = CDC_Type.strCDCFormatText;
          break;
      }
      #endregion

      #region ---Bitwise---
      // These copies are the hand-off to the capture code. CDC_MainEntry_Local reads
      // iCDC_Data_Style, and the HID self and I2C key paths read the node-initial arrays.
      GlobeVariable.GBV.CDC_M[iDev].iCDC_Data_Style = CDC_Type.iCDC_Data_Style;
      GlobeVariable.GBV.CDC_M[iDev].griddata.inStyleFlag = CDC_Type.CDC_GridData_Unit;
      GlobeVariable.GBV.CDC_M[iDev].iSetAllNodeInitParameter_mutual = new int[] { CDC_Type.MutualCDC_CMD };
      GlobeVariable.GBV.CDC_M[iDev].iSetAllNodeInitParameter_Self = new int[] { CDC_Type.SelfCDC_CMD };
      // Key command arrays change only when panel key info exists and reports a hardware key.
      // Otherwise they keep whatever an earlier call stored.
      if (GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo != null &&
          IsHW_Key(GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode))//做過key定檔且動態偵測為hw key的情況
      {
        GlobeVariable.GBV.CDC_M[iDev].iSetAllNodeInitParameter_M_key = new int[] { CDC_Type.MutualKey_CDC_CMD };
        // A zero SelfKey_CDC_CMD leaves iSetAllNodeInitParameter_S_key at its earlier value
        // instead of storing a zero command.
        if (CDC_Type.SelfKey_CDC_CMD != 0)//sefl key cdc like open test buffer need no care
          GlobeVariable.GBV.CDC_M[iDev].iSetAllNodeInitParameter_S_key = new int[] { CDC_Type.SelfKey_CDC_CMD };
      }
      #endregion
    }

    #region ---Sync StripMenu---
    /// <summary>
    /// Points the shared MenuItemCDCOption at the caller's menu item and replaces its dropdown
    /// entries with this instance's format items.
    /// </summary>
    public override bool SyncContexMenu(System.Windows.Forms.ToolStripMenuItem m_MainfmContexMenu)
    {
      CDCTool.MenuItemCDCOption = m_MainfmContexMenu;
      CDCTool.MenuItemCDCOption.DropDownItems.Clear();
      CDCTool.MenuItemCDCOption.DropDownItems.AddRange(this.m_StripMenuItem_CDCFormat);
      return true;
    }
    #endregion

    #region ---CDC Style Regsiter---
    /// <summary>
    /// Appends one CDC_Contain per CDC_Type_Mutual value to the list passed in. Calling it again on
    /// the same list adds a second full set.
    /// </summary>
    public override void init_CDC_Style(ref object inputArr, bool bRegMenuEn)
    {
      var buff = (List<V6_CDC_MODE_Define.CDC_Contain>)inputArr;

      // Enum.GetValues returns values sorted by their underlying value, so index here is the
      // position in that sorted order.
      Array CDC_Type = Enum.GetValues(typeof(V6_CDC_MODE_Define.CDC_Type_Mutual));
      var buf_x = new V6_CDC_MODE_Define.CDC_Contain[CDC_Type.Length];

      int index = 0;
      foreach (V6_CDC_MODE_Define.CDC_Type_Mutual iItem in CDC_Type)
      {
        V6_CDC_MODE_Define.CDC_Type_Self st = V6_CDC_MODE_Define.CDC_Type_Self.NONE;
        // A mutual type counts as having self data when a value with the same name exists in
        // CDC_Type_Self. On a failed parse, Enum.TryParse sets st to the enum's zero value.
        Enum.TryParse(iItem.ToString(), out st);
        var mode_self_valid = st != V6_CDC_MODE_Define.CDC_Type_Self.NONE;
        // Self-capable types get MAIN plus SELF_X and SELF_Y bits. The others get MAIN only.
        // CDC_MainEntry_Local tests these bits to decide on the self capture.
        int i_Style = mode_self_valid ? (int)(D2U_DATA_STYLE.MAIN | D2U_DATA_STYLE.SELF_X | D2U_DATA_STYLE.SELF_Y) : (int)D2U_DATA_STYLE.MAIN;

        V6_CDC_MODE_Define.CDC_Type_MutualKey mode_key = V6_CDC_MODE_Define.CDC_Type_MutualKey.NONE;
        Enum.TryParse(iItem.ToString(), out mode_key);
        var mode_key_valid = mode_key != V6_CDC_MODE_Define.CDC_Type_MutualKey.NONE;
        // A matching CDC_Type_MutualKey name adds the KEY bit, which enables the key capture in
        // CDC_MainEntry_Local.
        i_Style = mode_key_valid ? (i_Style | (int)D2U_DATA_STYLE.KEY) : i_Style;

        V6_CDC_MODE_Define.CDC_Type_SelfKey mode_key_self = V6_CDC_MODE_Define.CDC_Type_SelfKey.NONE;
        // The self-key lookup only fills mode_key_self for the container and does not change the
        // style bits.
        Enum.TryParse(iItem.ToString(), out mode_key_self);

        buf_x[index] = new V6_CDC_MODE_Define.CDC_Contain(index,
                                                    GetEnumDescription(iItem),
                                                    iItem,
                                                    iItem,
                                                    st,
                                                    mode_key,
                                                    mode_key_self,
                                                    i_Style,
                                                    0);
        index++;
      }

      // The list reaches the caller because buff is the same list object the caller passed in.
      buff.AddRange(buf_x);
    }
    #endregion

    #region ---Parsing RawData and Short---
    /// <summary>
    /// Fills iMutualRawData from a response whose layout string gives byte offsets, as decimal
    /// numbers, for the start address and the data range. Values are written in row order starting
    /// from that address.
    /// </summary>
    public override bool Decode_CDC_MutualRawData(int inReturnLen, byte[] InBuffer, string strRespons)
    {
      // Groups 1 and 2 are the low and high byte offsets of X, groups 3 and 4 those of Y, and
      // groups 5 and 6 the first and last data byte offsets.
      Match m = Regex.Match(strRespons, @"ADDR_X,L(.*)~H(.*);ADDR_Y,L(.*)~H(.*);DATA_START,(.*)~(.*);CHECKSUM,(.*)");

      if (m.Success)
      {
        string debugShow = string.Join(",", InBuffer.Select(x => x.ToString("X")).ToArray());

        // The address is high byte shifted left by 8 plus the low byte. For example, 0x01 at the H
        // offset and 0x02 at the L offset give 258.
        int addr_x = ((InBuffer[Convert.ToInt32(m.Groups[2].ToString())] << 8) + InBuffer[Convert.ToInt32(m.Groups[1].ToString())]);
        int addr_y = ((InBuffer[Convert.ToInt32(m.Groups[4].ToString())] << 8) + InBuffer[Convert.ToInt32(m.Groups[3].ToString())]);
        int start = Convert.ToInt32(m.Groups[5].ToString());
        int end = Convert.ToInt32(m.Groups[6].ToString());

        //Check Data Is Invalid or not
        if (addr_x > GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X || addr_y > GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y)
          return false;

        int tempAddrX = addr_x;
        int tempAddrY = addr_y;

        // Each value is two bytes, so bytes 10 through 19 give (19-10+1)/2 = 5 values.
        int counts = (end - start + 1) / 2;
        for (int i = 0; i < counts; i++)
        {
          int index = start + (i * 2);
          // The low byte comes first, and the cast to Int16 sign-extends, so the bytes 0xFF, 0xFF
          // are stored as -1 rather than 65535.
          GlobeVariable.GBV.CDC_M[iDev].iMutualRawData[tempAddrX, tempAddrY] = (Int16)((InBuffer[index + 1] << 8) | InBuffer[index]);

          // After the last column, X wraps to 0 and Y moves to the next row. With an X size of 4
          // and a start at (3,0), the next value goes to (0,1).
          if (tempAddrX == (GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X - 1))
          {
            tempAddrX = 0;
            tempAddrY++;
          }
          else
            tempAddrX++;
        }
        return true;
      }
      else
        return false;
    }
    /// <summary>
    /// Fills the sense and drive self arrays from one response. The first iSxChannel values go to
    /// Sense, starting at the decoded X address, and the rest go to Drive, starting at the decoded
    /// Y address.
    /// </summary>
    public override bool Decode_CDC_SelfRawData(int inReturnLen, byte[] InBuffer, string strQRespons)
    {
      Match m = Regex.Match(strQRespons, @"ADDR_X,L(.*)~H(.*);ADDR_Y,L(.*)~H(.*);DATA_START,(.*)~(.*);CHECKSUM,(.*)");
      if (m.Success)
      {
        // Unlike the mutual decoder, the L and H byte offsets here are parsed as hexadecimal, so
        // an offset written "10" means byte 16.
        int Hex_value = int.Parse(m.Groups[2].ToString(), System.Globalization.NumberStyles.HexNumber);
        int Dec_value = int.Parse(m.Groups[1].ToString(), System.Globalization.NumberStyles.HexNumber);
        int addr_x = ((InBuffer[Hex_value] << 8) + InBuffer[Dec_value]);

        Hex_value = int.Parse(m.Groups[4].ToString(), System.Globalization.NumberStyles.HexNumber);
        Dec_value = int.Parse(m.Groups[3].ToString(), System.Globalization.NumberStyles.HexNumber);
        int addr_y = ((InBuffer[Hex_value] << 8) + InBuffer[Dec_value]);

        int start = Convert.ToInt32(m.Groups[5].ToString());
        int end = Convert.ToInt32(m.Groups[6].ToString());

        int tempAddrX = addr_x;
        int tempAddrY = addr_y;

        // For example, with start 20 and end 35, (35-20)+1 = 16 bytes give 8 values.
        int counts = (end - start) + 1;
        counts = counts / 2;

        for (int i = 0; i < counts; i++)
        {
          int index = start + (i * 2);
          if (i <= GlobeVariable.GBV.CDC_M[iDev].iSxChannel - 1) //SelfRawData_X
          {
            // Values that would run past the last sense channel are skipped rather than written
            // out of range.
            if (tempAddrX <= GlobeVariable.GBV.CDC_M[iDev].iSxChannel - 1)
            {
              GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[(int)enSelf.Sense][tempAddrX] = (Int16)((InBuffer[index + 1] << 8) | InBuffer[index]);
              tempAddrX++;
            }
          }
          else if (i > GlobeVariable.GBV.CDC_M[iDev].iSxChannel - 1 && tempAddrY <= GlobeVariable.GBV.CDC_M[iDev].iSyChannel - 1)
          {
            GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[(int)enSelf.Drive][tempAddrY] = (Int16)((InBuffer[index + 1] << 8) | InBuffer[index]);
            tempAddrY++;
          }
        }
        return true;
      }
      else
        return false;
    }

    /// <summary>
    /// bDeviceIsBridge, set in bCDCTool_Init, picks the I2C layout or the HID layout for the short
    /// buffer.
    /// </summary>
    public override bool Decode_CDC_ShortData(int inReturnLen, byte[] InBuffer, string strQRespons)
    {
      if (bDeviceIsBridge)
      {
        return I2C_Decode_CDC_ShortData(inReturnLen, InBuffer, strQRespons);
      }
      return HID_Decode_CDC_ShortData(inReturnLen, InBuffer, strQRespons);
    }

    /// <summary>
    /// Copies one axis of short data into iShortValue. The text before the first ";ADDR_X" decides
    /// the axis: a flag containing "X" fills X entries, otherwise one containing "Y" fills Y
    /// entries, and any other flag leaves the list unchanged apart from the copy.
    /// </summary>
    private bool HID_Decode_CDC_ShortData(int inReturnLen, byte[] InBuffer, string strQRespons)
    {
      //Parse Info
      Match m = Regex.Match(strQRespons, @"(.*);ADDR_X,L(.*)~H(.*);ADDR_Y,L(.*)~H(.*);DATA_START,(.*)~(.*);CHECKSUM,(.*)");
      if (!m.Success)
        return false;

      string Flag = m.Groups[1].ToString();

      int addr_x = int.Parse(m.Groups[5].ToString(), System.Globalization.NumberStyles.HexNumber);
      int addr_y = int.Parse(m.Groups[4].ToString(), System.Globalization.NumberStyles.HexNumber);
      int start = Convert.ToInt32(m.Groups[6].ToString());
      int end = Convert.ToInt32(m.Groups[7].ToString());

      // In this HID layout the end field is used directly as the byte count taken after start, not
      // as an end offset.
      int counts = end;

      //Get Short Buffer transform it to byte array
      byte[] buffer = InBuffer.Skip(start).Take(counts).ToArray();

      #region 紀錄data, 轉換成實際電阻
      SHORT_STRUCT Data;
      // Writes go to this copy so the list being enumerated below is not changed during the
      // foreach. The copy then replaces the shared list at the end.
      List<SHORT_STRUCT> TempInfo = new List<SHORT_STRUCT>(GlobeVariable.GBV.CDC_M[iDev].iShortValue);

      // Every entry updated in this call gets the same dump-time value, which ConvertRes uses
      // later.
      double ResPara = ReadResDumpTime(); // return para.

      if (Flag.Contains("X"))
      {//Get X Data
        // Two bytes per channel. With 3 X channels, MinStep is 6 and the loop reads byte pairs at
        // 0, 2 and 4, giving 3 values.
        int MinStep = GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X * 2;

        foreach (SHORT_STRUCT iItem in GlobeVariable.GBV.CDC_M[iDev].iShortValue)
        {
          // Each entry is read by its own index, changed, and stored back at the same position.
          // This relies on index matching the list position, as bCDCTool_Init builds it.
          Data = TempInfo[iItem.index];
          Data.ResistancePara = ResPara;
          ReadShort_VrefL(ref Data.VrefL);
          //Check Channel is valid(data available) or not
          var tmp = new List<Int32>(Data.ListArray);
          if (iItem.Name.Contains(SHORT_NAME.X_SLK.ToString()))
          {
            tmp.Clear();
            for (int count = 0; count < MinStep; count += 2)
            {
              // The low byte comes first. Because the result is an int with no Int16 cast, 0xFF,
              // 0xFF becomes 65535 here.
              tmp.Add((buffer[count] | buffer[count + 1] << 8));
            }
          }
          else if (iItem.Name.Contains(SHORT_NAME.X_LK.ToString()))
          {
            tmp.Clear();
            // X_LK entries are reset to MinStep zeros. Entries matching neither name keep their
            // earlier ListArray contents.
            tmp.AddRange(Enumerable.Repeat<Int32>(0, MinStep).ToArray());
          }
          Data.ListArray = new List<Int32>(tmp);
          TempInfo[iItem.index] = Data;
        }
      }
      else if (Flag.Contains("Y"))
      {//Get Y Data
        int MinStep = GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y * 2;

        foreach (SHORT_STRUCT iItem in GlobeVariable.GBV.CDC_M[iDev].iShortValue)
        {
          Data = TempInfo[iItem.index];
          Data.ResistancePara = ResPara;
          ReadShort_VrefL(ref Data.VrefL);
          var tmp = new List<Int32>(Data.ListArray);
          //Check Channel is valid(data available) or not
          if (iItem.Name.Contains(SHORT_NAME.Y_SLK.ToString()))
          {
            tmp.Clear();
            for (int count = 0; count < MinStep; count += 2)
            {
              tmp.Add((buffer[count] | buffer[count + 1] << 8));
            }
          }
          else if (iItem.Name.Contains(SHORT_NAME.Y_LK.ToString()))
          {
            tmp.Clear();
            tmp.AddRange(Enumerable.Repeat<Int32>(0, MinStep).ToArray());
          }
          Data.ListArray = new List<Int32>(tmp);
          TempInfo[iItem.index] = Data;
        }
      }

      // Replacing the shared list with the copy makes all of this call's updates visible together.
      GlobeVariable.GBV.CDC_M[iDev].iShortValue = TempInfo;
      #endregion

      return true;
    }

    /// <summary>
    /// The bridge version of the short decode. It differs from the HID one in using end as an
    /// inclusive end offset and in not refreshing each entry's VrefL.
    /// </summary>
    private bool I2C_Decode_CDC_ShortData(int inReturnLen, byte[] InBuffer, string strQRespons)
    {
      //Parse Info
      Match m = Regex.Match(strQRespons, @"(.*);ADDR_X,L(.*)~H(.*);ADDR_Y,L(.*)~H(.*);DATA_START,(.*)~(.*);CHECKSUM,(.*)");
      if (!m.Success)
        return false;

      string Flag = m.Groups[1].ToString();

      var start = Convert.ToInt32(m.Groups[6].ToString());
      var end = Convert.ToInt32(m.Groups[7].ToString());

      // For example, start 8 and end 15 take (15-8)+1 = 8 bytes from offset 8.
      int counts = (end - start) + 1;

      //Get Short Buffer transform it to byte array
      byte[] buffer = InBuffer.Skip(start).Take(counts).ToArray();

      #region 紀錄data, 轉換成實際電阻
      SHORT_STRUCT Data;
      List<SHORT_STRUCT> TempInfo = new List<SHORT_STRUCT>(GlobeVariable.GBV.CDC_M[iDev].iShortValue);

      double ResDumpPara = ReadResDumpTime(); // return para.

      if (Flag.Contains("X"))
      {//Get X Data
        int MinStep = GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X * 2;

        foreach (SHORT_STRUCT iItem in GlobeVariable.GBV.CDC_M[iDev].iShortValue)
        {
          Data = TempInfo[iItem.index];
          Data.ResistancePara = ResDumpPara;
          //Check Channel is valid(data available) or not
          var tmp = new List<Int32>(Data.ListArray);
          if (iItem.Name.Contains(SHORT_NAME.X_SLK.ToString()))
          {
            tmp.Clear();
            for (int count = 0; count < MinStep; count += 2)
            {
              tmp.Add((buffer[count] | buffer[count + 1] << 8));
            }
          }
          else if (iItem.Name.Contains(SHORT_NAME.X_LK.ToString()))
          {
            tmp.Clear();
            tmp.AddRange(Enumerable.Repeat<Int32>(0, MinStep).ToArray());
          }
          Data.ListArray = new List<Int32>(tmp);
          TempInfo[iItem.index] = Data;
        }
      }
      else if (Flag.Contains("Y"))
      {//Get Y Data
        int MinStep = GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y * 2;

        foreach (SHORT_STRUCT iItem in GlobeVariable.GBV.CDC_M[iDev].iShortValue)
        {
          Data = TempInfo[iItem.index];
          Data.ResistancePara = ResDumpPara;
          var tmp = new List<Int32>(Data.ListArray);
          //Check Channel is valid(data available) or not
          if (iItem.Name.Contains(SHORT_NAME.Y_SLK.ToString()))
          {
            tmp.Clear();
            for (int count = 0; count < MinStep; count += 2)
            {
              tmp.Add((buffer[count] | buffer[count + 1] << 8));
            }
          }
          else if (iItem.Name.Contains(SHORT_NAME.Y_LK.ToString()))
          {
            tmp.Clear();
            tmp.AddRange(Enumerable.Repeat<Int32>(0, MinStep).ToArray());
          }
          Data.ListArray = new List<Int32>(tmp);
          TempInfo[iItem.index] = Data;
        }
      }

      GlobeVariable.GBV.CDC_M[iDev].iShortValue = TempInfo;
      #endregion

      return true;
    }
    #endregion

    #region ---Get CDC ---
    /// <summary>
    /// Fixes the packet size at 1024 for every read in this pass, then sends the short type to its
    /// own capture methods and every other type to the mutual ones, each split by bridge versus
    /// HID.
    /// </summary>
    protected override bool MutualCDC_Main(ref string strErrCode, bool IsNeedShowUI)
    {
      // communicate with CK board use 1024, no matter device is CK or not.
      iFW_PrePacketSize = 1024;
      if (GlobeVariable.GBV.CDC.V6_NowSelect_CDC.Type_Name == V6_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_SHORT)
      {
        if (bDeviceIsBridge)
          return Short_INTMode(ref strErrCode);//I2C Bridge INT Mode
        else
          return Short_CKBusyMode(ref strErrCode);//HID CK2 Project .
      }

      if (bDeviceIsBridge)
        return MutualCDC_INTMode(ref strErrCode);//I2C Bridge INT Mode
      return MutualCDC_CKBusyMode(ref strErrCode);//HID CK2 Project .
    }

    /// <summary>
    /// Captures short data for the X and Y channels one after the other on an I2C bridge. Each
    /// channel is triggered, waited for by interrupt or busy polling, read, and decoded.
    /// </summary>
    public bool Short_INTMode(ref string strErrCode)
    {
      #region ---抓取Short的buffer---
      Dictionary<string, int> ShortPara = new Dictionary<string, int>()
      {
        {"X channel", (GlobeVariable.GBV.CDC.V6_NowSelect_CDC.MutualCDC_CMD & 0xFF00)>>8},
        {"Y channel", GlobeVariable.GBV.CDC.V6_NowSelect_CDC.MutualCDC_CMD & 0xFF}
      };

      foreach (var iItem in ShortPara)
      {
        GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetBridge_INT_Status(GPIO_INT_TYPE.FALLING_EDGE);
        // Runs twice at most, with count 1 and then 0. Only a failure on the second try sets the
        // timeout error.
        for (int count = 1; count >= 0; count--) //Normal → retry
        {
          GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Start_ListenInterrupt(enInt_InDataType.OTHER_MODE);
          // The force-stop checks leave at once, without setting strErrCode, so m_CDCStart can
          // interrupt a capture between protocol steps.
          if (GlobeVariable.GBV.CDC_M[iDev].bForceStopCDC) { return false; }

          GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfSetAllNodeInitial(new int[] { iItem.Value });
          if (GlobeVariable.GBV.CDC_M[iDev].bForceStopCDC) { return false; }

          int t_times = 1000;
          // Waits for the interrupt first, with t_times at 1000. Busy polling, 100 tries with an
          // interval of 10, is the fallback when no interrupt arrives.
          if (GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Wait_INT_Even(ref t_times))
          {
            break;//find interrupt breaks
          }

          t_times = 100;
          if (GlobeVariable.GBV.Globe_M[iDev]._Protocol_.PollingBusy_CDC_(ref t_times, 10))
          {
            break;
          }
          else
          {
            if (count == 0)
            {
              GlobeVariable.GBV.CDC_M[iDev].bRunningStatus = false;
              strErrCode = "[Short] Check Busy State Time Out";
              // Interrupts are disabled before returning so the bridge is not left armed after a
              // timeout.
              GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetBridge_INT_Status(GPIO_INT_TYPE.INT_DISABLE);
              // On a final timeout this returns false, so the caller sees the failure, and
              // strErrCode and bRunningStatus describe it.
              return false;
            }
          }
          if (GlobeVariable.GBV.CDC_M[iDev].bForceStopCDC) { return false; }
        }

        if (GlobeVariable.GBV.CDC_M[iDev].bForceStopCDC) { return false; }
        GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetBridge_INT_Status(GPIO_INT_TYPE.INT_DISABLE);

        GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Stop_ListenInterrupt();
        string[,] buff = new string[100, 2];
        int TLen = 0;

        // The channel name, "X channel" or "Y channel", goes to the protocol read along with the
        // packet size.
        GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfGetShort_Data_I2C(ref TLen, ref buff, iFW_PrePacketSize, iItem.Key);

        // The short flag is raised only around vbDecode and cleared right after, so the next
        // decode does not see it.
        GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bShortRawDataIn = true;
        GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(TLen, buff);
        Tool.ClearBuff(out TLen, out buff);
        GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bShortRawDataIn = false;
      }
      #endregion

      return true;
    }

    /// <summary>
    /// Captures one mutual frame over the I2C bridge. It makes a single attempt, waiting up to 5000
    /// for the interrupt and then busy-polling 100 times, and returns the result of vbDecode.
    /// </summary>
    public bool MutualCDC_INTMode(ref string strErrCode)
    {
      bool Flag = true;

      GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetBridge_INT_Status(GPIO_INT_TYPE.FALLING_EDGE);
      GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Start_ListenInterrupt(enInt_InDataType.OTHER_MODE);
      if (GlobeVariable.GBV.CDC_M[iDev].bForceStopCDC) { return false; }

      GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfSetAllNodeInitial(new int[] { GlobeVariable.GBV.CDC.V6_NowSelect_CDC.MutualCDC_CMD });
      if (GlobeVariable.GBV.CDC_M[iDev].bForceStopCDC) { return false; }

      int t_times = 5000;
      int t_polls = 100;
      if (GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Wait_INT_Even(ref t_times) || GlobeVariable.GBV.Globe_M[iDev]._Protocol_.PollingBusy_CDC_(ref t_polls, 10))
      {
      }
      else
      {
        GlobeVariable.GBV.CDC_M[iDev].bRunningStatus = false;
        // Appended with += rather than assigned, so any text already in strErrCode is kept before
        // this message.
        strErrCode += "[Mutual] Check Busy State Time Out";
        GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetBridge_INT_Status(GPIO_INT_TYPE.INT_DISABLE);
        return false;
      }
      GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetBridge_INT_Status(GPIO_INT_TYPE.INT_DISABLE);

      // Listening is stopped here only while a sensor test is running. Otherwise the interrupt
      // listener stays on.
      if (GlobeVariable.GBV.SenTest_M[iDev].bRunningStatus)
      {
        GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Stop_ListenInterrupt(); //Pending for SenTest using Interrupt Mode @ 2017/09/06
      }
      if (GlobeVariable.GBV.CDC_M[iDev].bForceStopCDC) { return false; }

      // This buffer has 1000 rows, more than the 100 used by the other reads, to hold a full
      // mutual frame.
      string[,] buff = new string[1000, 2];
      int TLen = 0;

      GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetRawData_Mutual(ref TLen, ref buff, iFW_PrePacketSize, false); ;
      GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bMutualRawDataIn = true;
      Flag = GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(TLen, buff);
      Tool.ClearBuff(out TLen, out buff);
      GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bMutualRawDataIn = false;

      return Flag;
    }

    /// <summary>
    /// The HID short capture. For each channel it clears the ACK flag, sends the node command,
    /// waits up to 10000 for an ACK or falls back to busy polling, and then reads the short data
    /// with packet size 0.
    /// </summary>
    public bool Short_CKBusyMode(ref string strErrCode)
    {
      #region ---抓取Short的buffer---
      Dictionary<string, int> ShortPara = new Dictionary<string, int>()
      {
        {"X channel", (GlobeVariable.GBV.CDC.V6_NowSelect_CDC.MutualCDC_CMD & 0xFF00)>>8},
        {"Y channel", GlobeVariable.GBV.CDC.V6_NowSelect_CDC.MutualCDC_CMD & 0xFF}
      };

      var vrefL = GetEnumDescription(GlobeVariable.GBV.CDC.ShortChannelType);
      foreach (var iItem in ShortPara)
      {
        // The ACK flag is cleared before sending so that WaitAck_CDC_ only sees an ACK for this
        // command.
        GlobeVariable.GBV.Home_M[iDev].HID_Receive_ACK = false;
        GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfSetAllNodeInitial(new int[] { iItem.Value });

        int t_times = 100;
        if (GlobeVariable.GBV.Globe_M[iDev]._Protocol_.WaitAck_CDC_(10000, ref strErrCode) || GlobeVariable.GBV.Globe_M[iDev]._Protocol_.PollingBusy_CDC_(ref t_times, 10))
        {
          //pass check
        }
        else
        {
          // Returns false as soon as one channel fails, so the Y channel is not attempted after an
          // X failure.
          return false;
        }

        GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Stop_ListenInterrupt();
        string[,] buff = new string[100, 2];
        int TLen = 0;
        GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfGetShort_Data_HID(ref TLen, ref buff, 0, iItem.Key);
      }
      #endregion

      return true;
    }

    /// <summary>
    /// The HID mutual capture. It resets both the protocol HID_ACK value and the shared ACK flag
    /// before sending the command, so the wait below does not see a stale ACK.
    /// </summary>
    public bool MutualCDC_CKBusyMode(ref string strErrCode)
    {
      GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetVal(enum_STATUS.HID_ACK.ToString(), 0);
      GlobeVariable.GBV.Home_M[iDev].HID_Receive_ACK = false;
      GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfSetAllNodeInitial(new int[] { GlobeVariable.GBV.CDC.V6_NowSelect_CDC.MutualCDC_CMD });

      int t_times = 100;
      if (GlobeVariable.GBV.Globe_M[iDev]._Protocol_.WaitAck_CDC_(10000, ref strErrCode) || GlobeVariable.GBV.Globe_M[iDev]._Protocol_.PollingBusy_CDC_(ref t_times, 10))
      {
        //pass check
      }
      else
      {
        return false;
      }

      // A force stop raised during the wait skips the read.
      if (GlobeVariable.GBV.CDC_M[iDev].bForceStopCDC) { return false; }
      GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Stop_ListenInterrupt();

      string[,] buff = new string[100, 2];
      int TLen = 0;

      GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetRawData_Mutual(ref TLen, ref buff, iFW_PrePacketSize, false);

      return true;
    }
    #endregion

    // ******************************** //
    //    (Self CDC, Self TxRx CDC)     //
    // ******************************** //
    #region -----Self CDC, TxRx CDC-----
    protected override bool SelfCDC_Main(ref string strErrCode)
    {
      // The same bDeviceIsBridge switch as the mutual path picks I2C or HID for the self capture.
      if (bDeviceIsBridge)
        return I2C_SelfCDC(ref strErrCode);
      else
        return HID_SelfCDC(ref strErrCode);
    }

    /// <summary>
    /// Captures self data over the bridge with up to two attempts. Each attempt waits up to 5000
    /// for the interrupt, then polls busy 5 times, and on success reads and decodes the self frame.
    /// </summary>
    private bool I2C_SelfCDC(ref string strErrCode)
    {

      #region ---抓取self的buffer---
      for (int count = 1; count >= 0; count--) // Normal → retry
      {
        //Step 1/4：I2C INT Function Enable  
        GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetBridge_INT_Status(GPIO_INT_TYPE.FALLING_EDGE);
        //Step 2/4：Listen INT Start
        GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Start_ListenInterrupt(enInt_InDataType.OTHER_MODE);

        //Step 3/4：CMD CDC Type Set Self CDC
        GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfSetAllNodeInitial(new int[] { GlobeVariable.GBV.CDC.V6_NowSelect_CDC.SelfCDC_CMD });

        //Step 4/4：Wait INT Reply
        int t_times = 5000;

        //find interrupt breaks
        //pass normal picture for save some time
        if (GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Wait_INT_Even(ref t_times))
          break;

        //find busy breaks
        t_times = 5;
        // Only 5 polls here against 100 on the mutual path, so the fallback after a missed
        // interrupt is short.
        if (GlobeVariable.GBV.Globe_M[iDev]._Protocol_.PollingBusy_CDC_(ref t_times, 10))
          break;
        else
        {
          if (count == 0)
          {
            GlobeVariable.GBV.CDC_M[iDev].bRunningStatus = false;
            strErrCode += "[Self] Check Busy State Time Out";
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetBridge_INT_Status(GPIO_INT_TYPE.INT_DISABLE);
            return false;
          }
        }
      }
      // Interrupts are disabled once the capture has succeeded, just as on the timeout path, so
      // the bridge is never left armed when this method returns.
      GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetBridge_INT_Status(GPIO_INT_TYPE.INT_DISABLE);

      //Pending for SenTest using Interrupt Mode @ 2017/09/06
      if (GlobeVariable.GBV.SenTest_M[iDev].bRunningStatus)
      {
        GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Stop_ListenInterrupt();
      }
      string[,] buff = new string[100, 2];
      int TLen = 0;

      GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetRawData_Self(ref TLen, ref buff ,iFW_PrePacketSize);
      // The self flag is raised only for the duration of vbDecode.
      GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bSelfRawDataIn = true;

      //decode
      GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(TLen, buff);

      GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bSelfRawDataIn = false;
      #endregion

      return true;
    }

    /// <summary>
    /// The HID self capture sends iSetAllNodeInitParameter_Self, which vfSetAllParameter must
    /// already have filled, rather than reading SelfCDC_CMD directly as the bridge path does.
    /// </summary>
    private bool HID_SelfCDC(ref string strErrCode)
    {
      // Clears the interrupt flag and the ACK flag before sending, so the wait below responds only
      // to this command.
      GlobeVariable.GBV.Globe_M[iDev].IntFlag = false;
      GlobeVariable.GBV.Home_M[iDev].HID_Receive_ACK = false;

      GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfSetAllNodeInitial(GlobeVariable.GBV.CDC_M[iDev].iSetAllNodeInitParameter_Self);

      //find busy breaks
      int t_times = 100;// HID, 5 = 30ms
      if (GlobeVariable.GBV.Globe_M[iDev]._Protocol_.WaitAck_CDC_(10000, ref strErrCode) || GlobeVariable.GBV.Globe_M[iDev]._Protocol_.PollingBusy_CDC_(ref t_times, 10))
      {
        //pass check
      }
      else
      {
        return false;
      }

      GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Stop_ListenInterrupt();
      int TLen = 0;
      string[,] buff = new string[100, 2];
      GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetRawData_Self(ref TLen, ref buff, 0);
      return true;
    }
    #endregion

    // ******************************** //
    //              (Key CDC)           //
    // ******************************** //
    #region -----KEY CDC-----
    protected override bool MutualKeyCDC_Main(ref string strErrCode)
    {
      // Key data is read only through the bridge. On HID this returns true without reading
      // anything.
      bool bStatus = true;
      if (lsMain_USBDevInfo[iDev].stDeviceType == DrariTra.USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
      {
        bStatus &= I2C_KeyCDC(enCDC_Type.MUTUAL, ref strErrCode);
        // The self key capture is skipped for the SHORT and OPEN types, so those only dump mutual
        // key data.
        if (GlobeVariable.GBV.CDC.V6_NowSelect_CDC.Type_Name != V6_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_SHORT && GlobeVariable.GBV.CDC.V6_NowSelect_CDC.Type_Name != V6_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_OPEN)
          bStatus &= I2C_KeyCDC(enCDC_Type.SELF_XY, ref strErrCode); //[memo]CK1 project self key NG only dump mutual.         
      }
      return bStatus;
    }

    /// <summary>
    /// Captures one key frame, mutual or self, over the bridge. It sends the stored key command,
    /// waits for the interrupt with a 5-poll busy fallback, then reads and decodes at most 20 rows.
    /// </summary>
    private bool I2C_KeyCDC(enCDC_Type CDC_Type, ref string strErrCode)
    {
      bool bStatus = false;
      // strErrCode is reset on every call, so a second call in MutualKeyCDC_Main replaces the
      // message from the first.
      strErrCode = "";

      GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetBridge_INT_Status(GPIO_INT_TYPE.FALLING_EDGE);
      GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Start_ListenInterrupt(enInt_InDataType.OTHER_MODE);

      // SELF_XY uses iSetAllNodeInitParameter_S_key, which vfSetAllParameter only sets when
      // SelfKey_CDC_CMD is non-zero and the panel has a hardware key.
      int[] iNodeInitial = CDC_Type == enCDC_Type.MUTUAL ? GlobeVariable.GBV.CDC_M[iDev].iSetAllNodeInitParameter_M_key : GlobeVariable.GBV.CDC_M[iDev].iSetAllNodeInitParameter_S_key;
      GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfSetAllNodeInitial(iNodeInitial);

      int t_times = 5000;
      bStatus = GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Wait_INT_Even(ref t_times);

      if (!bStatus)
      {
        t_times = 5;
        bStatus = GlobeVariable.GBV.Globe_M[iDev]._Protocol_.PollingBusy_CDC_(ref t_times, 10);
      }

      // Interrupts are disabled on both outcomes before the status is checked.
      GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetBridge_INT_Status(GPIO_INT_TYPE.INT_DISABLE);

      if (!bStatus)
      {
        GlobeVariable.GBV.CDC_M[iDev].bRunningStatus = false;
        strErrCode = String.Format("[Key] PollingBusy Timeout");
        return bStatus;
      }

      if (GlobeVariable.GBV.SenTest_M[iDev].bRunningStatus)
      {
        GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Stop_ListenInterrupt();//Pending for SenTest using Interrupt Mode @ 2017/09/06
      }
      int TLen = 0;
      string[,] buff = new string[20, 2];
      GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetRawData_Key(CDC_Type, ref TLen, ref buff);

      GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bKeyRawDataIn = true;
      bStatus = GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(TLen, buff);
      GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bKeyRawDataIn = false;
      if (!bStatus)
      {
        strErrCode = String.Format("I2C_KeyCDC Error");
      }

      return bStatus;
    }

    /// <summary>
    /// Checks the two leading command bytes against the format entries, then copies little-endian
    /// key values from the data start into the mutual or self key arrays. For the short type it
    /// also appends channel and resistance values to iShortValue.
    /// </summary>
    public override bool I2C_Parse_CDC_KeyRawData(byte[] InBuffer, string[] DecodeFormat)
    {
      if (DecodeFormat.Length == 0)
      {
        return false;
      }

      if (InBuffer.Length == 0)
      {
        return false;
      }

      // Only the text before the last comma is used as the expected byte. DecodeFormat needs at
      // least three entries, or indexing entries 1 and 2 throws.
      Match m = Regex.Match(DecodeFormat[0], @"(.*),(.*)");
      if (!m.Success)
        return false;
      // A null byte makes the comparison below true, since a byte never equals null, so the method
      // returns false.
      byte? cmd = Tool.StringToByte(m.Groups[1].ToString());
      //cmd check
      if (InBuffer[0] != cmd || !cmd.HasValue)
        return false;

      m = Regex.Match(DecodeFormat[1], @"(.*),(.*)");
      if (!m.Success)
        return false;
      byte? subcmd = Tool.StringToByte(m.Groups[1].ToString());
      //cmd check
      if (InBuffer[1] != subcmd || !subcmd.HasValue)
        return false;

      m = Regex.Match(DecodeFormat[2], @"ADDR_X,L(.*)~H(.*);ADDR_Y,L(.*)~H(.*);DATA_START,(.*)~(.*);CHECKSUM,(.*);CDC_TYPE,(.*);CDC_TYPE_NAME,(.*)");
      if (!m.Success)
        return false;
      int start = int.Parse(m.Groups[5].ToString());
      int end = int.Parse(m.Groups[6].ToString());
      string assign_tye_name = m.Groups[9].ToString();
      V6_CDC_MODE_Define.CDC_Type_Mutual tempItem = V6_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_BG_BK;
      // CDC_TYPE_NAME must be a CDC_Type_Mutual name. When it does not parse, the method returns
      // false before any data is copied.
      if (!Enum.TryParse(assign_tye_name, out tempItem))
        return false;

      // CDC_TYPE is compared as text against "MUTUAL". Any other value is treated as self key
      // data.
      if (m.Groups[8].ToString() == enCDC_Type.MUTUAL.ToString())
      {
        // The count comes from the array's own length, not from the start and end fields, so the
        // buffer must hold two bytes per element after start.
        int counts = GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData.Length;

        int tempStart = start;
        for (int i = 0; i < counts; i++)
        {
          GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData[i] = (InBuffer[tempStart + 1] << 8) | (InBuffer[tempStart]);
          tempStart += 2;
        }

        if (tempItem == V6_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_SHORT)
        {
          // Short key data needs iShortValue as rebuilt by bCDCTool_Init. Without it the short
          // additions are skipped and false is returned, even though the key array was already
          // filled.
          if (GlobeVariable.GBV.CDC_M[iDev].iShortValue.Count == 0)
            return false;

          //Key of Mutual to Channel
          for (var i = 0; i < GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts; i++)
          {
            // Entry 0 collects the first iKeyAmounts mutual key values, appended after whatever it
            // already holds.
            GlobeVariable.GBV.CDC_M[iDev].iShortValue[0].ListArray.Add(GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData[i]);
          }
          //Key of Rbias resitance
          int temp = (InBuffer[end] << 8) | InBuffer[end - 1];
          GlobeVariable.GBV.CDC_M[iDev].iShortValue[2].ListArray.Add(temp);
        }
      }
      else
      {
        int tempStart = start;
        // tempStart carries across the enSelf loop, so the second self array continues where the
        // first one ended.
        foreach (var item in EnumToList<GlobeVariable.GBV.CDC.enSelf>())
        {
          int counts = GlobeVariable.GBV.CDC_M[iDev].iSelfKeyRawData[(int)item].Length;

          for (int i = 0; i < counts; i++)
          {
            GlobeVariable.GBV.CDC_M[iDev].iSelfKeyRawData[(int)item][i] = (InBuffer[tempStart + 1] << 8) | (InBuffer[tempStart]);
            tempStart += 2;
          }

        }
      }
      return true;
    }
    private bool HID_KeyCDC(ref string strErrCode)
    {
      bool Flag = false;
      return Flag;
    }

    public override bool HID_Parse_CDC_KeyRawData(List<byte> InBuffer, string DecodeFormat)
    {
      return true;
    }
    #endregion

    #region --Virtrual F--
    /// <summary>
    /// Runs one complete frame: mutual first, then self if the style has SELF_X or SELF_Y, then key
    /// if the style has KEY and the panel has a hardware key. Any failure returns false before the
    /// first-frame capture, the limit analysis and the grid refresh.
    /// </summary>
    public override bool CDC_MainEntry_Local(ref string strMsg, bool bIsNeedLimit, bool IsNeedShowUI)
    {
      //Get Mutual Raw Data
      if (!MutualCDC_Main(ref strMsg, IsNeedShowUI))
      {
        return false;
      }

      if (((GlobeVariable.GBV.CDC_M[iDev].iCDC_Data_Style) & (int)D2U_DATA_STYLE.SELF_X) == (int)D2U_DATA_STYLE.SELF_X
          || ((GlobeVariable.GBV.CDC_M[iDev].iCDC_Data_Style) & (int)D2U_DATA_STYLE.SELF_Y) == (int)D2U_DATA_STYLE.SELF_Y)
      {
        if (!SelfCDC_Main(ref strMsg))
        {
          return false;
        }
      }

      if (((GlobeVariable.GBV.CDC_M[iDev].iCDC_Data_Style) & (int)D2U_DATA_STYLE.KEY) == (int)D2U_DATA_STYLE.KEY)
      {
        // g_KeyInfo is checked for null here, as in vfSetAllParameter.
        if (GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo != null &&
            IsHW_Key(GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode))//做過key定檔且動態偵測為hw key的情況
        {
          if (!MutualKeyCDC_Main(ref strMsg))
          {
            return false;
          }
        }
      }

      // Runs after all captures, so the stored first frame includes self and key data from this
      // same pass.
      vfGetFirstFrameData();
      if (bIsNeedLimit)
      {
        vfMaxMinAnalysis();
      }
      if (IsNeedShowUI)
      {
        CDCTool.fm_CDCTool.vbShowAllNodeColorGrid();
      }
      return true;
    }

    /// <summary>
    /// Stores a copy of the current mutual, self and key data as the first frame. It does this once
    /// per bCDCTool_Init, since bGet1stFrame stays true until init clears it.
    /// </summary>
    public override void vfGetFirstFrameData()
    {
      int self_inx_1 = 0;
      int self_iny_1 = 1;

      if (GlobeVariable.GBV.CDC.bGet1stFrame) return;

      // Clone gives the first frame its own array, so later frames written to iMutualRawData leave
      // it unchanged.
      GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_1stFrame = (int[,])GlobeVariable.GBV.CDC_M[iDev].iMutualRawData.Clone();
      if (((GlobeVariable.GBV.CDC_M[iDev].iCDC_Data_Style) & (int)D2U_DATA_STYLE.SELF_X) == (int)D2U_DATA_STYLE.SELF_X)
      {
        // Self X is copied from index 0 with the X size, and self Y from index 1 with the Y size,
        // matching how bCDCTool_Init sizes these arrays.
        Array.Copy(GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[self_inx_1], 0, GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_1stFrame[self_inx_1], 0, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X);
      }
      if (((GlobeVariable.GBV.CDC_M[iDev].iCDC_Data_Style) & (int)D2U_DATA_STYLE.SELF_Y) == (int)D2U_DATA_STYLE.SELF_Y)
      {
        Array.Copy(GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[self_iny_1], 0, GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_1stFrame[self_iny_1], 0, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y);
      }

      if (GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo != null &&
          IsHW_Key(GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode))
      {
        if (((GlobeVariable.GBV.CDC_M[iDev].iCDC_Data_Style) & (int)D2U_DATA_STYLE.KEY) == (int)D2U_DATA_STYLE.KEY &&
            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.IsHW_Key(GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode))
        {
          Array.Copy(GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData, 0, GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData_1stFrame, 0, GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts);
        }
        // The self key copies run whenever a hardware key is present, even if the KEY bit is not
        // set. The Y copy takes a single element.
        Array.Copy(GlobeVariable.GBV.CDC_M[iDev].iSelfKeyRawData[self_inx_1], 0, GlobeVariable.GBV.CDC_M[iDev].iSelfKeyRawData_1stFrame[self_inx_1], 0, GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts);
        Array.Copy(GlobeVariable.GBV.CDC_M[iDev].iSelfKeyRawData[self_iny_1], 0, GlobeVariable.GBV.CDC_M[iDev].iSelfKeyRawData_1stFrame[self_iny_1], 0, 1);
      }

      GlobeVariable.GBV.CDC.bGet1stFrame = true;
    }
    #endregion

    /// <summary>
    /// ConvertRes
    /// </summary>
    /// <param name="MinValue"></param>
    /// <param name="dumpTime">4 bits</param>
    /// <param name="VrefL"></param>
    /// <returns></returns>
    public override double ConvertRes(double MinValue, double dumpTime, double VrefL)
    {
      // A zero dumpTime or VrefL is replaced by the configured value before the calculation.
      if (dumpTime == 0)
        dumpTime = GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.ReadResDumpTime();

      if (VrefL == 0)
        GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.ReadShort_VrefL(ref VrefL);

      // For example, with VrefL 0.3, dumpTime 1 and MinValue 100, this gives
      // 0.3/60*1/3.6*65535/100, which is about 0.91. A MinValue of 0 with a positive numerator
      // gives positive infinity, which the cap below turns into 10.
      double Res = VrefL / 60 * dumpTime / 3.6 * 65535 / MinValue;
      // Results are capped at 10, then rounded to two decimals with midpoints rounded away from
      // zero.
      Res = Res > 10 ? 10 : Res;
      return Math.Round(Res, 2, MidpointRounding.AwayFromZero);
    }
  }
}
