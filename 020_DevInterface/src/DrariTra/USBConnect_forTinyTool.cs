/*
 * Runs a background reader thread for one HID device slot (iDev) and keeps a small name/value
 * table seeded from global remote-information names. vfOpenReadMonitor opens the device's monitor
 * channel and starts USBMonitor on a new thread, and vbStopUSBMonitor stops it. The loop reads
 * 64-byte input reports and sorts each one. Multi-report transfers are assembled into
 * DCS.byReadBuf, a single reply is captured into DCS.g_InBuffer when HID_Receive_ACK is false, and
 * the parse step hands reports to the protocol object. All of this state lives in the shared
 * GBV.Globe_M/Home_M entries for iDev, so other code sees it through those objects.
 */
using System;
using System.Linq;
using System.Threading;

using System.Collections;
using GBV = GlobeVariable;

namespace DrariTra
{
    public class USBConnect_forTinyTool
    {
        /// <summary>
        /// Index of this device in the GBV.Globe_M/Home_M arrays; set once by the constructor and
        /// used by every method here.
        /// </summary>
        private int iDev = -1;
        /// <summary>
        /// Packet size taken from bytes 3-4 of an 0xA4 report; reset to 0 after painting-mode data
        /// is parsed.
        /// </summary>
        private int iFeaturePckSize;

        public static int iFW_PrePacketSize = 1024;
        /// <summary>
        /// Keys are stored upper-cased by every accessor, so lookups are case-insensitive; values
        /// are objects (int 0 or a string).
        /// </summary>
        public SortedList RemoteTPInformation = new SortedList();

        public USBConnect_forTinyTool(int inDevIndex)
        {
            iDev = inDevIndex;
            // Walks the global remote-information names by casting each integer position to the
            // RemoteInformation enum and seeds each name with value 0.
            for (int i = 0; i < GBV.GBV.Globe.RemoteInformationString.Count; i++)
            {
                AddVab(GBV.GBV.Globe.RemoteInformationString[(GlobeVariable.GBV.RemoteInformation)i]);
            }
        }

        #region - Functions -

        /// <summary>
        /// Adds the name with value 0 (an int, so GetVal returns "0"); returns false and leaves the
        /// existing value untouched if the upper-cased name is already present.
        /// </summary>
        public bool AddVab(string strVab)
        {
            bool ret = false;
            strVab = strVab.ToUpper();
            if (!RemoteTPInformation.ContainsKey(strVab))
            {
                RemoteTPInformation.Add(strVab, 0);
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Same as the one-argument overload but stores the given string; a duplicate name is
        /// ignored and returns false.
        /// </summary>
        public bool AddVab(string strVab, string strVal)
        {
            bool ret = false;
            strVab = strVab.ToUpper();
            if (!RemoteTPInformation.ContainsKey(strVab))
            {
                RemoteTPInformation.Add(strVab, strVal);
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Returns string.Empty for an unknown name, so a missing key and an empty stored value
        /// look the same to the caller.
        /// </summary>
        public string GetVal(string strVab)
        {
            string val = string.Empty;
            strVab = strVab.ToUpper();
            if (RemoteTPInformation.ContainsKey(strVab))
            {
                val = RemoteTPInformation[strVab].ToString();
            }
            return val;
        }

        public void RemoveVab(string strVab)
        {
            strVab = strVab.ToUpper();
            if (RemoteTPInformation.ContainsKey(strVab))
            {
                RemoteTPInformation.Remove(strVab);
            }
        }

        /// <summary>
        /// Only updates names already added; it never creates a key, and returns false for an
        /// unknown name.
        /// </summary>
        public bool SetVal(string strVab, string strVal)
        {
            strVab = strVab.ToUpper();
            bool ret = false;
            if (RemoteTPInformation.ContainsKey(strVab))
            {
                RemoteTPInformation[strVab] = strVal;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Clears the listening flag first so the loop can exit on its own, then aborts the thread
        /// only if none of the Unstarted, Stopped or Aborted state bits are set.
        /// </summary>
        public void vbStopUSBMonitor()
        {
            GBV.GBV.Globe_M[iDev].bThreadListening = false;

            if ((GBV.GBV.Globe_M[iDev].ThreadUSBMonitor != null) && (GBV.GBV.Globe_M[iDev].ThreadUSBMonitor.ThreadState & (ThreadState.Unstarted | ThreadState.Stopped | ThreadState.Aborted)) == 0)
            {
                GBV.GBV.Globe_M[iDev].ThreadUSBMonitor.Abort();
            }

            GBV.GBV.Globe_M[iDev].ThreadUSBMonitor = null;  //thread object can't be reuse after .Abort();

            GBV.GBV.Home_M[iDev].bUSBMonitor_Opened = false;
        }

        #region - Private function -

        /// <summary>
        /// Returns early while a reader thread is running, so repeated calls do not start a second
        /// reader.
        /// </summary>
        private void vfOpenUSBMonitor()
        {
            if ((GBV.GBV.Globe_M[iDev].ThreadUSBMonitor != null) && (GBV.GBV.Globe_M[iDev].ThreadUSBMonitor.ThreadState & (ThreadState.Unstarted | ThreadState.Stopped | ThreadState.Aborted)) == 0)
            {
                return;
            }

            if (!GBV.GBV.Home_M[iDev].bUSBMonitor_Opened)
            {
                GBV.GBV.Globe_M[iDev].HIDHandle.Open_USBMonitor(iDev);    //Open Speed_Up Read Thread.
                // Marks no reply as outstanding, so reports are not copied into g_InBuffer as a
                // reply until other code clears this flag.
                GBV.GBV.Home_M[iDev].HID_Receive_ACK = true;

                // Must be true before Start, or the new thread's while condition fails at once and
                // it exits.
                GBV.GBV.Globe_M[iDev].bThreadListening = true;
                GBV.GBV.Globe_M[iDev].ThreadUSBMonitor = null;
                GBV.GBV.Globe_M[iDev].ThreadUSBMonitor = new Thread(USBMonitor);
                GBV.GBV.Globe_M[iDev].ThreadUSBMonitor.Name = "USBMonitor";
                GBV.GBV.Globe_M[iDev].ThreadUSBMonitor.Priority = ThreadPriority.Highest;
                GBV.GBV.Globe_M[iDev].ThreadUSBMonitor.Start();
            }
        }

        #region FW prePacket get 4K data by get_Feature way.
        /// <summary>
        /// Triggered by an 0xA4 report. Bytes 3-4 give a little-endian size (byte 4 high, byte 3
        /// low; 0x00,0x04 gives 1024). It then reads a 4096-byte feature report with report ID 4.
        /// On success the caller's buffer is replaced by that 4096-byte data, so the rest of the
        /// loop handles it instead of the 64-byte report. On failure the original report is left as
        /// it was. bNeedContinue is always set false here.
        /// </summary>
        private void Replace_GetFeature(ref byte[] InBuffer, out bool bNeedContinue)
        {
            iFeaturePckSize = (((InBuffer[4] << 8)) + InBuffer[3]);

            byte[] ReadBuffer_Feature = new byte[4096];
            ReadBuffer_Feature = new byte[ReadBuffer_Feature.Length].Select(n => (byte)0).ToArray();

            //Report Id
            ReadBuffer_Feature[0] = 0x04;

            if (GBV.GBV.Globe_M[iDev].HIDHandle.vbUSBMonitor_GetFeature(iDev, ref ReadBuffer_Feature))
            {
                InBuffer = new byte[ReadBuffer_Feature.Length];
                Array.Copy(ReadBuffer_Feature, 0, InBuffer, 0, ReadBuffer_Feature.Length);
            }
            bNeedContinue = false;
            return;
        }
        #endregion

        /// <summary>
        /// Loops while bThreadListening is true, polling one report per pass and routing it by its
        /// leading bytes; a failed read reopens the channel instead of ending the loop.
        /// </summary>
        public void USBMonitor()
        {
            while (GBV.GBV.Globe_M[iDev].bThreadListening)
            {
                // A fresh zeroed buffer each pass with report ID 3 in byte 0, so no data from the
                // previous report carries over.
                byte[] ReadBuffer = new byte[64]; //64
                ReadBuffer = new byte[ReadBuffer.Length].Select(n => (byte)0).ToArray();

                //Report Id                
                ReadBuffer[0] = 0x03;

                if (GBV.GBV.Globe_M[iDev].HIDHandle.Thread_ReadData(iDev, ref ReadBuffer))
                {
                    #region - FW prepacket data -
                    if (ReadBuffer[1] == 0xA4)
                    {
                        bool bNeedContinue;
                        Replace_GetFeature(ref ReadBuffer, out bNeedContinue);
                        if (bNeedContinue)
                            continue;
                    }
                    #endregion FW prepacket data

                    #region - Protect Error - Additional Row -
                    // A 0xF0 report acts only once per global error flag: it disables reading,
                    // closes the channel and clears bThreadListening, so the while loop ends after
                    // this pass.
                    if ((ReadBuffer[1] == 0xF0) && (!GlobeVariable.GBV.Globe.bI2C_ERROR_RETURN_HOME))
                    {
                        GBV.GBV.Globe_M[iDev].bReadThread_En = false;
                        GlobeVariable.GBV.Globe.bI2C_ERROR_RETURN_HOME = true;
                        GBV.GBV.Globe_M[iDev].HIDHandle.Close_USBMonitor(iDev);
                        GBV.GBV.Globe_M[iDev].bThreadListening = false;

                        if ((GlobeVariable.GBV.SenTest_M[iDev].bRunningStatus) || (GlobeVariable.GBV.SenTest_S.bRunningStatus) || (GBV.GBV.SenTest_S.bTriggerByBridge))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        #region -20150917-Add large packet rcv function- 0x28, 0xFE

                        //continue read data has more.
                        if ((ReadBuffer[0] == 0x0E) && ((ReadBuffer[1] == 242) || (ReadBuffer[1] == 101)))
                        {
                            // Copy length is the smaller of the report and g_InBuffer, so a
                            // 4096-byte feature buffer cannot overrun a shorter g_InBuffer.
                            int myLength = (ReadBuffer.Length
                                <= GBV.GBV.Globe_M[iDev].DCS.g_InBuffer.Length ? ReadBuffer.Length
                                : GBV.GBV.Globe_M[iDev].DCS.g_InBuffer.Length);
                            Array.Copy(ReadBuffer, 0, GBV.GBV.Globe_M[iDev].DCS.g_InBuffer, 0, myLength);

                            // The first report of a transfer is kept whole (64 bytes, header
                            // included). Each later report adds 62 bytes, skipping its two header
                            // bytes. After 15 follow-ups the index is 64+930=994. The 16th copies
                            // only 1031-994=37 bytes and lifts the index to 1056, which completes
                            // a 17-report transfer.
                            if (GBV.GBV.Globe_M[iDev].DCS.bFirstPacket)
                            {
                                //Move Feature report header Id 1 data. except - Reserver, ReportId, PackID.
                                Array.Copy(GBV.GBV.Globe_M[iDev].DCS.g_InBuffer, 0,
                                                    GBV.GBV.Globe_M[iDev].DCS.byReadBuf, 0, 64);
                                GBV.GBV.Globe_M[iDev].DCS.bFirstPacket = false;
                                GBV.GBV.Globe_M[iDev].DCS.index += 64;
                            }
                            else
                            {
                                //Move Feature report header Id 1 data. except - Reserver, ReportId, PackID.
                                if ((GBV.GBV.Globe_M[iDev].DCS.index + 62) <= 1031)
                                {
                                    Array.Copy(GBV.GBV.Globe_M[iDev].DCS.g_InBuffer, 2,
                                    GBV.GBV.Globe_M[iDev].DCS.byReadBuf, GBV.GBV.Globe_M[iDev].DCS.index, 62);
                                }
                                else    //To Avoid Copy length large than 1031.
                                {
                                    Array.Copy(GBV.GBV.Globe_M[iDev].DCS.g_InBuffer, 2,
                                    GBV.GBV.Globe_M[iDev].DCS.byReadBuf, GBV.GBV.Globe_M[iDev].DCS.index,
                                    (1031 - GBV.GBV.Globe_M[iDev].DCS.index));
                                }
                                GBV.GBV.Globe_M[iDev].DCS.index += 62;

                            }
                            //Clean g_InBuffer to 0.
                            GBV.GBV.Globe_M[iDev].DCS.g_InBuffer = new byte[GBV.GBV.Globe_M[iDev].DCS.byReadBuf.Length]
                                .Select(n => (byte)0).ToArray();

                            // Marks the transfer complete and resets index and bFirstPacket so the
                            // next 0x0E report starts a new transfer.
                            if (GBV.GBV.Globe_M[iDev].DCS.index >= 1031)
                            {
                                GBV.GBV.Globe_M[iDev].DCS.bContinueDataAllRcved = true;
                                GBV.GBV.Globe_M[iDev].DCS.index = 0;

                                GBV.GBV.Globe_M[iDev].DCS.bFirstPacket = true;
                            }
                        }
                        else
                        {
                            // Single-report replies are captured only while HID_Receive_ACK is
                            // false, and setting it true signals that the reply is in g_InBuffer.
                            if (!GBV.GBV.Home_M[iDev].HID_Receive_ACK)
                            {
                                Array.Copy(ReadBuffer, 0, GBV.GBV.Globe_M[iDev].DCS.g_InBuffer, 0, ReadBuffer.Length);
                                GBV.GBV.Home_M[iDev].HID_Receive_ACK = true;
                            }
                        }

                        #endregion
                        // Runs for every report that is not an 0xF0 error report, including ones
                        // already used for a large transfer or a reply, and only while reading is
                        // enabled.
                        if (GBV.GBV.Globe_M[iDev].bReadThread_En)
                        {
                            //Save InterruputIn Data
                            if (GBV.GBV.Globe_M[iDev].Int_InDataType == GlobeVariable.GBV.Globe.enInt_InDataType.PaintingMode
                                || GBV.GBV.Globe_M[iDev].Int_InDataType == GlobeVariable.GBV.Globe.enInt_InDataType.SenTest_PaintingMode)
                            {
                                GBV.GBV.Globe_M[iDev]._Protocol_.Parse_Paint_Data(ReadBuffer);

                                iFeaturePckSize = 0;
                            }
                            else
                            {
                                GBV.GBV.Globe_M[iDev]._Protocol_.Parse_InterruptInData(ReadBuffer);
                            }
                        }
                    }
                    #endregion
                }
                else
                {
                    // On a read failure the channel is closed, reading is disabled and any awaited
                    // reply is marked received; the channel is reopened only if listening is still
                    // on, and the next pass retries.
                    GBV.GBV.Globe_M[iDev].HIDHandle.Close_USBMonitor(iDev);
                    GBV.GBV.Home_M[iDev].HID_Receive_ACK = true;
                    GBV.GBV.Globe_M[iDev].bReadThread_En = false;
                    if (GBV.GBV.Globe_M[iDev].bThreadListening)
                    {
                        GBV.GBV.Globe_M[iDev].HIDHandle.Open_USBMonitor(iDev);
                    }
                }
            }
        }

        /// <summary>
        /// Public entry point for starting the reader; it only forwards to vfOpenUSBMonitor.
        /// </summary>
        public void vfOpenReadMonitor()
        {
            this.vfOpenUSBMonitor();
        }

        #endregion - Private function -
        #endregion - Functions -
    }
}
