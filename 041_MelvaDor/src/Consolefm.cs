/*
 * Sends console commands to a touch controller over USB HID and prints the replies. Console_Start
 * arms interrupt listening in console-tool mode; vfWriteUSB and GetNowMode build byte packets and
 * write them. Console_Read waits for data in GBV.Console.byReceiverData, prints it as hex, and
 * decodes known replies through JudgeReturnCommand. SwitchTuningMode leaves touch mode, sets the
 * tuning mode, reads it back through GetNowMode, then returns to normal mode. The instance fields
 * are shared between calls: vfWriteUSB sets is_CheckBusy, which Console_Read uses to grade busy
 * replies.
 */
using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;
using System.Collections.Generic;
using ThirdPartyTools;
using GlobeVariable;
using DrariTra.Protocol;
using MyTool;


namespace MelvaDor
{
	public class Consolefm
	{
		/// <summary>
		/// Never assigned here, so it stays 0 and every GBV.*_M[iDev] lookup uses the first device
		/// slot.
		/// </summary>
		private static readonly int iDev;
		private static int inUSBData_TextLen;
		/// <summary>
		/// Set by vfWriteUSB only when the sent command compacts to 03a3010180; Console_Read then
		/// grades each reply against the busy frame.
		/// </summary>
		private bool is_CheckBusy;
		/// <summary>
		/// Once set true it is never cleared in this class, so every later check-busy reply is
		/// graded OK or NG.
		/// </summary>
		public bool bSendCMD_Stop;
		public bool bRead_Flag;
		public bool bRead_Back;
		/// <summary>
		/// Expected payload length of the GetNowMode reply, taken from byte 3 of the query packet.
		/// </summary>
		private int iReturnLength;
		private Dictionary<string, MyFunc> Send_CMD_List;
		private Dictionary<string, MyFunc> Recv_CMD_List;

		private delegate void MyFunc(object _T);
		/// <summary>
		/// Indexes the four header bytes of a reply frame: byte 2 is the command code and byte 3
		/// the payload length. The member count, 4, also serves as the header size.
		/// </summary>
		private enum Packet
		{
			Report_ID,
			IC_Header,
			CMD,
			R_1
		}

		/// <summary>
		/// Must run before any read: it clears m_GetCmdData, starts interrupt listening as
		/// console-tool data and marks the console as running.
		/// </summary>
		public void Console_Start()
		{
			GBV.Globe.m_GetCmdData = false;
			GBV.Globe_M[iDev]._Protocol_.Start_ListenInterrupt(GBV.Globe.enInt_InDataType.Console_Tool);
			GBV.Console.bRunningStatus = true;
		}

		/// <summary>
		/// Payload starts at byte 4, and byte 3 gives its length. For example, command 0x40 with
		/// length 3 and payload 01 02 03 gives "FW Ver. : V 01.02.03". Unknown command codes return
		/// an empty string.
		/// </summary>
		string JudgeReturnCommand(List<byte> DataBuff)
		{
			byte data1 = DataBuff[(int)Packet.CMD], data2 = DataBuff[(int)Packet.R_1];
			StringBuilder msg = new StringBuilder();
			int counter = 4, temp;

			switch (data1)
			{
				case 0xC0: //FW Handshaking (FW Mode)
					// Decodes only when the first payload byte is a defined FW_MODE. When the
					// length is 6, payload offsets 2 and 4 are also named; otherwise those slots
					// print empty.
					if (Enum.IsDefined(typeof(GBV.TPStudio.FW_MODE), (int)DataBuff[counter]))
					{
						msg.AppendFormat("FW Mode: {0}  {1}  {2}", Enum.GetName(typeof(GBV.TPStudio.FW_MODE), DataBuff[counter]), data2 == 0x06 ? Enum.GetName(typeof(GBV.TPStudio.FW_MODE), DataBuff[counter + 2]) : "", data2 == 0x06 ? Enum.GetName(typeof(GBV.TPStudio.FW_MODE), DataBuff[counter + 4]) : "");
					}
					break;
				case 0x40: //Read FW version
					msg.AppendFormat("FW Ver. : V {0}", string.Join(".", DataBuff.GetRange(counter, data2).Select(x => { return String.Format("{0:X2}", x); })));
					break;
				case 0x42: //Read protocol version
					temp = (int)DataBuff[counter];
					msg.AppendFormat("IC protocol is V{0}", temp);
					msg.AppendLine();
					msg.AppendFormat("Protocol Ver. : V {0}", string.Join(".", DataBuff.GetRange(counter, data2).Select(x => { return String.Format("{0:X2}", x); })));
					break;
				case 0x61: //Read Kernel Version
					// Little-endian 16-bit value: payload bytes 34 12 give "MCU 1234".
					temp = (int)((int)DataBuff[counter] | (int)(DataBuff[counter + 1] << 8));
					msg.AppendFormat("MCU {0:X4}", temp);
					msg.AppendLine();
					msg.AppendFormat("KernelVersion : V {0}", string.Join(".", DataBuff.GetRange(counter, data2).Select(x => { return String.Format("{0:X2}", x); })));
					break;
				case 0x20: //Panel Information
					msg.AppendFormat("Panel Info : {0}", string.Join(".", DataBuff.GetRange(counter, data2).Select(x => { return String.Format("{0:X2}", x); })));
					break;
				case 0x43: //Read firmware core version
					msg.AppendFormat("Core Ver. : V {0}", string.Join(".", DataBuff.GetRange(counter, data2).Select(x => { return String.Format("{0:X2}", x); })));
					break;
				case 0xC7: //Verify code index 
					// Hex pairs are joined with no separator, unlike the dotted version strings.
					msg.AppendFormat("Verify Code : {0}", string.Join("", DataBuff.GetRange(counter, data2).Select(x => { return String.Format("{0:X2}", x); })));
					break;
			}
			return msg.ToString();
		}

		#region Console_Read
		/// <summary>
		/// Consoles the read.
		/// </summary>
		/// <returns>Return <c>true</c> if the console read is successfully completed;<c>false</c> otherwise.</returns>
		public bool Console_Read()
		{
			#region Parameters setting
			string Dummy_s = "";
			StringBuilder Builder_s = new StringBuilder();
			int DataTabCount = 0;
			#endregion

			#region Preview USB data structure
			// Polls every 1 ms with no timeout, so this blocks until at least one byte has
			// arrived.
			do
			{
				Tool.Delay_ms(1);
			} while (GBV.Console.byReceiverData.Count == 0);
			// A frame whose byte 1 is 0xAC ends the read with false, before anything is printed or
			// bRead_Back is set.
			if (GBV.Console.byReceiverData[1] == 0xAC) return false;
			Builder_s.Append("[RECV] <<<\t");
			                                                              
			// Keeps the upper nibble of byte 1; nibble 0x40 or 0x00 frames get the raw 64-byte
			// dump below.
			int main1 = (int)(GBV.Console.byReceiverData[1] & 0xF0);

			if (GBV.Console.byReceiverData[1] == 0xA3)
			{				
				// id_len is 4, so read_len covers the header plus the payload; byte 3 = 3 prints 7
				// bytes. Dummy_s keeps this text for the busy check.
				int id_len = System.Enum.GetValues(typeof(Packet)).Cast<int>().Count();
				int read_len = GBV.Console.byReceiverData[3] + id_len;
				Builder_s.Append(Dummy_s=string.Join(" ", GBV.Console.byReceiverData
										.GetRange(0, read_len)
										.Select(x => { return String.Format("{0:X2}", x); })
										.ToArray()));
				Builder_s.AppendLine();

				Builder_s.AppendLine("=======================");
				Builder_s.AppendLine(JudgeReturnCommand(GBV.Console.byReceiverData));
				Builder_s.AppendLine("=======================");
			}

			if ((main1 == 0x40) || (main1 == 0x00))
			{
				Builder_s.Append("Position\r\n");

				// The dump always takes 64 bytes, so GetRange needs at least that many in the
				// buffer.
				int read_len = 64;
				List<string> str1_list = GBV.Console.byReceiverData
											.GetRange(0, read_len)
											.Select(x => { return String.Format(" {0:X2}", x); }).ToList();

				Builder_s.Append(string.Join("", str1_list.Select((p) =>
												{
													// DataTabCount counts bytes: a line break follows
													// every 32nd byte and an extra space every 4th.
													return new { Owner = ((++DataTabCount % 32 == 0) ? (p + "\r\n") : (DataTabCount % 4 == 0) ? (p + " ") : p) }.Owner;
												}).ToArray()));
			}
			#endregion

			#region checkbusy状態機之判斷
			/// <summary>
			/// 當"03 A3 80 01 50"(busy command)之後，若下"check busy",則status為2時出現後2019,
			/// 當下 58,則status為3時出現後3819
			/// </summary>
			if (is_CheckBusy && MyTool.Console_Ctrl.isCheckIC_Status)
			{
				// The first reply that differs from the busy frame 03 A3 80 01 50 sets
				// bSendCMD_Stop. Dummy_s is empty unless byte 1 was 0xA3, so such frames also
				// count as different and are graded NG.
				if (!bSendCMD_Stop)
				{
					if (Dummy_s.Replace(" ", "").ToLower() != "03a3800150")
					{
						bSendCMD_Stop = true;
					}
				}
				if (bSendCMD_Stop)
				{
					if (Dummy_s.Replace(" ", "").ToLower() == "03a3800150")
					{
						GBV.myconsole.AddText("OK");
						GBV.myconsole.AddText("\r\n" + Dummy_s.ToString());
					}
					else
					{
						GBV.myconsole.AddText("NG");
						GBV.myconsole.AddText("\r\n" + Dummy_s.ToString());
					}
				}
			}
			#endregion

			#region Console Ctrl

			Console.ForegroundColor = ConsoleColor.Green;
			GBV.myconsole.Write("\n" + Builder_s.ToString());
			Console.ForegroundColor = ConsoleColor.White;

			// Tells callers that a reply was consumed and printed.
			bRead_Back = true;
			#endregion
			return true;
		}
		#endregion

		#region SwitchTuningMode
		/// <summary>
		/// Switches the tuning mode.
		/// </summary>
		/// <param name="mode">The new switch mode.</param>
		/// <returns>Return <c>true</c> if the switch mode is successfully completed;<c>false</c> otherwise.</returns>
		public bool SwitchTuningMode(int mode)
		{
			bool bResult = true;
			
            #region Parameters setting
            int final = 0;
            // final and resolver are passed by reference through the Set* calls and then given to
            // vbDecode to run.
            string[,] resolver = new string[40, 2];

			#endregion

			#region suspend mode切到test mode
			// Parts listed in V6_MCU enter suspend mode directly. Others enable test mode with a
			// 100 ms delay run through vbDecode.
			if (Enum.IsDefined(typeof(GBV.V6_MCU), GBV.Home_M[iDev].NowConnectedMCU))
			{
				GBV.Globe_M[iDev]._Protocol_.SetSuspendMode();
			}
			else
			{
				GBV.Globe_M[iDev]._Protocol_.SetTestMode(ref final, ref resolver, PROTOCOL_DEFAULT.CMD_Def._SWITCH.En);
				GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref final, ref resolver, "100");
				GBV.Globe_M[iDev].DCS.vbDecode(final, resolver);
			}
			#endregion

			#region Set Mode			
			GBV.Globe_M[iDev]._Protocol_.Set_FW_Tuning_Mode((byte)mode);
			// The 500 ms delay goes through the same final and resolver used above before vbDecode
			// runs them.
			GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref final, ref resolver, "500");
			GBV.Globe_M[iDev].DCS.vbDecode(final, resolver);
			#endregion
			
			#region Verify Mode			
			int get_need_mode = 0;
			// A read-back mismatch or a failed read only marks the result false; execution
			// continues so normal mode is still restored.
			if (GetNowMode(ref get_need_mode))
			{
				if (mode !=	get_need_mode)
				{
					GBV.myconsole.Write("Error: switching mode was failure\r\n");
					bResult = false;
				}
			}
			else
			{
				GBV.myconsole.Write("Error: Getting mode was failure\r\n");
				bResult = false;
			}
			#endregion

            // Runs whatever happened above, so the device is asked to leave test mode even after a
            // failed switch.
            if (!GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GBV.TPStudio.TouchMode.NormalMode, PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis))
            {
                GBV.myconsole.Write("Error: Change to NormalMode failure\n");
                bResult = false;
            }

			if (bResult)
			{
				GBV.myconsole.Write("Info : Setting the switch mode to {0} was successful.\r\n", mode);
			}
			return bResult;
		}
		#endregion

		#region Getting Now Mode
		/// <summary>
		/// Gets the now mode.
		/// </summary>
		/// <param name="mode">The current mode.</param>
		/// <returns>Return <c>true</c> if the get switch mode is successfully completed;<c>false</c> otherwise.</returns>
		public bool GetNowMode(ref int mode)
		{
			#region Parameters setting
			string data_s = "";
			byte[] Data_temp = new byte[64];
			#endregion

			#region >>program data setting
			// Query frame: report 0x03, header 0xA3, byte 2 = 0x01, byte 3 = expected reply length
			// 3, command 0x68.
			Data_temp[0] = 0x03;
			Data_temp[1] = 0xA3;
			Data_temp[2] = 0x01;
			Data_temp[3] = 0x03;
			Data_temp[4] = 0x68;
			iReturnLength = Data_temp[3];
			#endregion
			#region >>I2C Writer Data
			GBV.Globe_M[iDev].HIDHandle.USB_WriteData(0, IntPtr.Zero, Data_temp, true);
			#endregion
			#region >>print out package
			data_s += vstrPrintOUTPackage(Data_temp);
			#endregion
			#region Recv Data Buffer
			Console.ForegroundColor = ConsoleColor.Green;
			GBV.myconsole.Write(data_s);
			Console.ForegroundColor = ConsoleColor.White;
		  
			// Checks the buffer before Console_Read waits, so it sees whatever is already there. A
			// count of 7 gives 7 - 4 = 3, which passes.
			if (iReturnLength > GBV.Console.byReceiverData.Count - 4)
			{
				GBV.myconsole.Write("command error\r\n");
				return false;
			}
			else
			{
				Console_Read();
				// The mode is the third payload byte (header 4 + offset 2).
				mode = GBV.Console.byReceiverData[6]; //neec to notice!!
			}
			#endregion
			return true;
		}
		#endregion

		#region vfWriteUSB
		/// <summary>
		/// USB Write 
		/// </summary>
		/// <param name="str_cmd">The output command string.</param>
		public void vfWriteUSB(string str_cmd)
		{
			#region Parameters setting
			string data_s = "";
			int inLen = 0;
			Regex rgx = new Regex("0x", RegexOptions.IgnoreCase);
			#endregion

			#region Read same flow detect
			string text = str_cmd;
			// Strips "0x" in any case and turns commas into spaces. The busy comparison runs
			// before padding, so "03 A3 1 1 80" does not set is_CheckBusy; only "03 A3 01 01 80"
			// does.
			string tempstr = rgx.Replace(text, "");
			tempstr = tempstr.Replace(",", " ");
			var submit_1 = tempstr.Replace(" ", "").ToLower();
			if (submit_1 == "03a3010180")
			{
				is_CheckBusy = true;
			}
			else
			{
				is_CheckBusy = false;
			}
			#endregion

			#region Buf separating

			string[] strBlock;

			strBlock = tempstr.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			// Single-digit tokens are padded ("1" becomes "01"). Any token longer than two
			// characters aborts the write with a message.
			for (int i = 0; i < strBlock.Length; i++)
			{
				if (strBlock[i].Length < 2)
				{
					strBlock[i] = strBlock[i].PadLeft(2, '0');
				}
				else if (strBlock[i].Length > 2)
				{
					GBV.myconsole.Write(string.Format("Type format Error : {0}", strBlock[i]));
					return;
				}
			}
			text = String.Join("", strBlock);

			tempstr = rgx.Replace(text.Trim().Replace(" ", ""), "");
			tempstr = tempstr.Replace(",", "");

			int tempLen;
			tempLen = tempstr.Length;
			// An odd-length hex string is dropped without a message.
			if ((tempLen % 2) > 0)
			{
				return;
			}

			byte[] OutData = ArrayTool.StringToByteArray(tempstr);

			// Packets shorter than 3 bytes, or not starting with report 0x03, are dropped
			// silently; byte 3 is read as the expected reply length.
			if (tempstr.Length < 6)
			{
				return;
			}
			if (OutData[0] != 0x03)
			{
				return;
			}
			else
			{
				inLen = OutData[3];
			}
			#endregion

			#region print out package
			data_s += "\r\n";
			data_s += vstrPrintOUTPackage(OutData);
			#endregion

			#region Recv Data Buffer
			Console.ForegroundColor = ConsoleColor.Green;
			GBV.myconsole.Write(data_s);
			Console.ForegroundColor = ConsoleColor.White;
			#endregion

			#region write
			GBV.Globe_M[iDev].HIDHandle.USB_WriteData(0, IntPtr.Zero, OutData, true);
			#endregion

			// Signals callers that a reply should follow, because byte 3 asked for a nonzero
			// length.
			if (inLen != 0)
			{
				bRead_Flag = true;
			}
			else
			{
				bRead_Flag = false;
			}
		}
		#endregion

		#region Enable Touch Mode
		public bool Enable_TouchMode()
		{
            // Enabling touch means switching back to NormalMode with the test switch disabled.
            if (!GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GBV.TPStudio.TouchMode.NormalMode, PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis))
            {
                GBV.myconsole.Write("Error: Change to NormalMode failure\n");
                return false;
            }
			return true;
		}
		#endregion
		#region Disable Touch Mode
		public void Disable_TouchMode()
		{
			// Same entry path as the first step of SwitchTuningMode: suspend mode for V6 parts,
			// test mode plus a 100 ms delay otherwise.
			if (Enum.IsDefined(typeof(GBV.V6_MCU), GBV.Home_M[iDev].NowConnectedMCU))
			{
				GBV.Globe_M[iDev]._Protocol_.SetSuspendMode();
			}
			else
			{
				int final = 0;
				string[,] resolver = new string[40, 2];
				GBV.Globe_M[iDev]._Protocol_.SetTestMode(ref final, ref resolver, PROTOCOL_DEFAULT.CMD_Def._SWITCH.En);
				GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref final, ref resolver, "100");
				GBV.Globe_M[iDev].DCS.vbDecode(final, resolver);
			}
		}
		#endregion

		#region vstrPrintOUTPackage
		/// <summary>
		/// USB Write 的Packet，轉換到string
		/// </summary>
		/// <param name="OutBuffer">The output buffer.</param>
		/// <returns>System.String.</returns>
		public string vstrPrintOUTPackage(byte[] OutBuffer)
		{
			#region Parameters setting
			string data_s = "[SEND] >>>\t";
			#endregion

			#region print out package
			// Prints byte 2 + 4 bytes, capped at the buffer length. The GetNowMode query has byte
			// 2 = 1, so it prints "03 A3 01 03 68".
			for (int NOPCount = 0; NOPCount < (OutBuffer[2] + 4) && NOPCount < OutBuffer.Length; NOPCount++)
			{
				data_s += String.Format("{0:X2} ", OutBuffer[NOPCount]);
			}
			data_s += "\r\n";
			#endregion

			return data_s;
		}
		#endregion
	}
}
