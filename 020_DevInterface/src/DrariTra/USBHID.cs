/*
 * Keeps two device lists under one lock. EnumDevice builds the candidate list, Check_HID_Status
 * compares it with the main list by path, and NewMainDevInfoBuff or SyncMainDevInfoBuff moves it
 * into the main list, closing ports that leave. The transfer methods find a port by its slot in
 * the main list and fail or do nothing past the end. Writes and reads meet through iHandedOn: the
 * read loop bumps it when it returns after a successful read, and a waiting write spins on it.
 * HidSharpPort opens its stream lazily, so Close and Flush just drop the stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using HidSharp;
using GBV = GlobeVariable.GBV;

namespace DrariTra
{
    /// <summary>
    /// HID transport of the touch stack: enumerates the devices whose VID is in ushrVIDSelect,
    /// keeps the connected list in lsMain_USBDevInfo (index = device slot iDev) and moves the
    /// reports. Real devices go through HidSharp; the TOUCH_STANDIN environment variable adds the
    /// touch-controller stand-in to the list.
    /// </summary>
    public class USBHID
    {
        /// <summary>
        /// NewDevInfo sets only HID or USB_BRIDGE; the other values are not assigned in this class.
        /// </summary>
        public enum DEV_INTERFACE_TYPE
        {
            UNKNOWN,
            HID,
            HID_BL,
            USB_BRIDGE,
            SSH_USB
        }

        public enum DevSyncStatus
        {
            AddDev,
            RemoveDev,
            NoDevice
        }

        public enum DevEnumResult
        {
            NewJoin,
            Existed,
            Removed
        }

        /// <summary>
        /// Buffer sizes of one report: the I2C size applies to a bridge, the HID size otherwise,
        /// and zero means the interface does not use the report.
        /// </summary>
        public class DEV_FEATURE_DESCRIPT
        {
            public int HID_Buff_Size;
            public int I2C_Buff_Size;
        }

        /// <summary>One end of the wire: a real HID device or the stand-in.</summary>
        public interface IHidPort
        {
            string Path { get; }
            ushort VID { get; }
            ushort PID { get; }
            bool IsBridge { get; }
            bool Write(byte[] report);
            bool Read(byte[] report);
            bool GetFeature(byte[] report);
            void Flush();
            void Close();
        }

        public class USB_DevInfo
        {
            public DEV_INTERFACE_TYPE stDeviceType;
            public ushort usVID;
            public ushort usPID;
            public string strDevicePath;
            public Dictionary<GBV.REPORT_ID, DEV_FEATURE_DESCRIPT> Dev_Item_Tag = new Dictionary<GBV.REPORT_ID, DEV_FEATURE_DESCRIPT>();
            public IHidPort Port;
        }

        public static ushort[] ushrVIDSelect = new ushort[] { 0x222A };
        /// <summary>
        /// iDev in the transfer methods indexes this list, so removing an entry shifts every later
        /// device down one slot.
        /// </summary>
        public static List<USB_DevInfo> lsMain_USBDevInfo = new List<USB_DevInfo>();
        /// <summary>
        /// Result of the latest EnumDevice; the compare and sync methods read it under objLock.
        /// </summary>
        private static List<USB_DevInfo> lsNew_USBDevInfo = new List<USB_DevInfo>();
        private static readonly object objLock = new object();
        private static TouchControllerStandIn standIn;
        // Reports the read monitor has handed on (counted when it comes back for the next one).
        private int iHandedOn;
        /// <summary>
        /// True when the previous Thread_ReadData call returned a report; the next call uses it to
        /// count that report as handed on.
        /// </summary>
        private bool bLastRead;

        #region Enumeration
        public static int EnumDevice()
        {
            var found = new List<USB_DevInfo>();
            foreach (HidDevice dev in DeviceList.Local.GetHidDevices())
            {
                // Skips devices of other vendors and any second entry whose path was already seen
                // in this pass.
                if (!ushrVIDSelect.Contains((ushort)dev.VendorID) || found.Any(x => x.strDevicePath == dev.DevicePath))
                {
                    continue;
                }
                var port = new HidSharpPort(dev);
                found.Add(NewDevInfo(port));
            }
            if (Environment.GetEnvironmentVariable("TOUCH_STANDIN") == "1")
            {
                // One device for the process: it keeps its state across disconnects, as a plugged-in controller does.
                found.Add(NewDevInfo(standIn ?? (standIn = new TouchControllerStandIn())));
            }
            lock (objLock)
            {
                lsNew_USBDevInfo = found;
            }
            return found.Count;
        }

        private static USB_DevInfo NewDevInfo(IHidPort port)
        {
            var info = new USB_DevInfo
            {
                usVID = port.VID,
                usPID = port.PID,
                strDevicePath = port.Path,
                Port = port,
                stDeviceType = port.IsBridge ? DEV_INTERFACE_TYPE.USB_BRIDGE : DEV_INTERFACE_TYPE.HID
            };
            // The sizes come from the REPORT_ID descriptions ("I2C:n,HID:n"); only the reports the
            // interface uses are kept, smallest first, so First(x => size < ...) finds the fitting one.
            var items = Enum.GetValues(typeof(GBV.REPORT_ID)).Cast<GBV.REPORT_ID>().Select(id =>
            {
                // Each description must hold both keys as name:integer pairs. For example,
                // "I2C:0,HID:64" gives I2C_Buff_Size 0 and HID_Buff_Size 64. A missing key or a
                // non-number throws, and the exception leaves NewDevInfo.
                var fields = ThirdPartyTools.EnumTool.GetEnumDescription(id).Split(',')
                    .ToDictionary(x => x.Split(':')[0], x => int.Parse(x.Split(':')[1]));
                return new KeyValuePair<GBV.REPORT_ID, DEV_FEATURE_DESCRIPT>(id, new DEV_FEATURE_DESCRIPT { HID_Buff_Size = fields["HID"], I2C_Buff_Size = fields["I2C"] });
            });
            // With that example, a HID device keeps the report at size 64, while a bridge drops it
            // because its I2C size is 0.
            Func<DEV_FEATURE_DESCRIPT, int> size = x => port.IsBridge ? x.I2C_Buff_Size : x.HID_Buff_Size;
            foreach (var item in items.Where(x => size(x.Value) > 0).OrderBy(x => size(x.Value)))
            {
                info.Dev_Item_Tag.Add(item.Key, item.Value);
            }
            return info;
        }

        public static void NewMainDevInfoBuff()
        {
            lock (objLock)
            {
                foreach (var old in lsMain_USBDevInfo.Where(x => !lsNew_USBDevInfo.Any(n => n.Port == x.Port)))
                {
                    old.Port.Close();
                }
                lsMain_USBDevInfo = new List<USB_DevInfo>(lsNew_USBDevInfo);
            }
        }

        /// <summary>
        /// Example: main holds A and B. A new list of B and C gives NewJoin, because C is unseen
        /// even though A left. A new list of only B gives Removed, and A and B gives Existed.
        /// </summary>
        public static DevEnumResult Check_HID_Status()
        {
            lock (objLock)
            {
                if (lsNew_USBDevInfo.Any(n => !lsMain_USBDevInfo.Any(x => x.strDevicePath == n.strDevicePath)))
                {
                    return DevEnumResult.NewJoin;
                }
                if (lsMain_USBDevInfo.All(x => lsNew_USBDevInfo.Any(n => n.strDevicePath == x.strDevicePath)))
                {
                    return DevEnumResult.Existed;
                }
                return DevEnumResult.Removed;
            }
        }

        public static void SyncMainDevInfoBuff(DevSyncStatus status)
        {
            lock (objLock)
            {
                switch (status)
                {
                    case DevSyncStatus.AddDev:
                        // Appends only unseen paths at the end, so devices already listed keep
                        // their slots and port objects.
                        lsMain_USBDevInfo.AddRange(lsNew_USBDevInfo.Where(n => !lsMain_USBDevInfo.Any(x => x.strDevicePath == n.strDevicePath)));
                        break;
                    case DevSyncStatus.RemoveDev:
                        // ToList takes a snapshot because the loop removes from the list it
                        // filters; each leaving port is closed before it drops out.
                        foreach (var gone in lsMain_USBDevInfo.Where(x => !lsNew_USBDevInfo.Any(n => n.strDevicePath == x.strDevicePath)).ToList())
                        {
                            gone.Port.Close();
                            lsMain_USBDevInfo.Remove(gone);
                        }
                        break;
                    case DevSyncStatus.NoDevice:
                        // Closes every port and empties the list, whatever lsNew_USBDevInfo holds.
                        lsMain_USBDevInfo.ForEach(x => x.Port.Close());
                        lsMain_USBDevInfo.Clear();
                        break;
                }
            }
        }
        #endregion

        #region Transfer
        private static IHidPort PortOf(int iDev)
        {
            // The list reference is read once, so the bounds check and the index use the same list
            // even if NewMainDevInfoBuff swaps it meanwhile.
            var list = lsMain_USBDevInfo;
            return iDev < list.Count ? list[iDev].Port : null;
        }

        /// <summary>
        /// bWaitDone: the caller reads the answer right after the call (Consolefm); a packet that asks for one
        /// (read length, byte 3) waits until the read monitor has handed the next report on, at most a second.
        /// </summary>
        public bool USB_WriteData(int iDev, IntPtr hDev, byte[] OutBuffer, bool bWaitDone)
        {
            var port = PortOf(iDev);
            // Taken before the write, so only a report handed on after this write ends the wait.
            int before = iHandedOn;
            if (port == null || !port.Write(OutBuffer))
            {
                return false;
            }
            // Example: with bWaitDone, OutBuffer[3] = 8 waits; OutBuffer[3] = 0, or a buffer of
            // three bytes or fewer, returns at once. A wait that times out after 1000 ms still
            // returns true.
            if (bWaitDone && OutBuffer.Length > 3 && OutBuffer[3] != 0)
            {
                SpinWait.SpinUntil(() => iHandedOn > before, 1000);
            }
            return true;
        }

        public bool Get_Feature(int iDev, IntPtr hDev, ref byte[] InBuffer)
        {
            var port = PortOf(iDev);
            // False when the slot is empty or the port fails.
            return port != null && port.GetFeature(InBuffer);
        }

        public bool vbUSBMonitor_GetFeature(int iDev, ref byte[] InBuffer)
        {
            return Get_Feature(iDev, IntPtr.Zero, ref InBuffer);
        }

        public bool Thread_ReadData(int iDev, ref byte[] InBuffer)
        {
            // Counts the previous successful read as handed on before reading the next, which is
            // the change USB_WriteData waits for.
            if (bLastRead)
            {
                Interlocked.Increment(ref iHandedOn);
            }
            var port = PortOf(iDev);
            if (port == null)
            {
                // With no device, the sleep keeps a polling loop from spinning, and the false
                // result means the next call counts nothing.
                Thread.Sleep(10);
                return bLastRead = false;
            }
            // Blocks until a report arrives, because the stream's read timeout is infinite.
            return bLastRead = port.Read(InBuffer);
        }

        public void Open_USBMonitor(int iDev)
        {
            // For a HidSharpPort, Flush closes the stream, and the next transfer opens a fresh
            // one.
            PortOf(iDev)?.Flush();
        }

        public void Close_USBMonitor(int iDev)
        {
            // The entry stays in the list, and a later transfer on this slot reopens the stream.
            PortOf(iDev)?.Close();
        }

        public void HID_FLUSH_DATA(int iDev)
        {
            PortOf(iDev)?.Flush();
        }
        #endregion

        /// <summary>A device found by HidSharp; the stream opens on first use and after Close.</summary>
        private class HidSharpPort : IHidPort
        {
            private readonly HidDevice dev;
            private HidStream stream;
            private readonly object lockOpen = new object();

            public HidSharpPort(HidDevice inDev)
            {
                dev = inDev;
                int[] ids;
                try
                {
                    // The report descriptor is read once here; if that throws, the device counts
                    // as not a bridge.
                    ids = dev.GetReportDescriptor().Reports.Select(r => (int)r.ReportID).ToArray();
                }
                catch (Exception)
                {
                    ids = new int[0];
                }
                // A bridge carries the I2C-only reports (HID size 0 in REPORT_ID) other than 0x0E.
                IsBridge = ids.Any(id => id == (int)GBV.REPORT_ID._0X02 || id == (int)GBV.REPORT_ID._0X04 || id == (int)GBV.REPORT_ID._0X05 || id == (int)GBV.REPORT_ID._0X06);
            }

            public string Path => dev.DevicePath;
            public ushort VID => (ushort)dev.VendorID;
            public ushort PID => (ushort)dev.ProductID;
            public bool IsBridge { get; }

            private HidStream Stream()
            {
                lock (lockOpen)
                {
                    // A failed TryOpen leaves stream null, so each later call tries again and its
                    // caller returns false meanwhile.
                    if (stream == null && dev.TryOpen(out stream))
                    {
                        // An infinite timeout makes Read wait for a report instead of timing out.
                        stream.ReadTimeout = Timeout.Infinite;
                    }
                    return stream;
                }
            }

            public bool Write(byte[] report)
            {
                try
                {
                    var s = Stream();
                    if (s == null) return false;
                    // A shorter report is padded with zeros up to the device's output report
                    // length, and a longer one is cut off.
                    var buf = new byte[dev.GetMaxOutputReportLength()];
                    Array.Copy(report, buf, Math.Min(report.Length, buf.Length));
                    s.Write(buf);
                    return true;
                }
                catch (Exception)
                {
                    // Any exception becomes false, and the stream is kept for the next call.
                    return false;
                }
            }

            public bool Read(byte[] report)
            {
                try
                {
                    var s = Stream();
                    if (s == null) return false;
                    var buf = s.Read();
                    // Only the overlap is copied; bytes of report beyond the received length keep
                    // their old values.
                    Array.Copy(buf, report, Math.Min(report.Length, buf.Length));
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            public bool GetFeature(byte[] report)
            {
                try
                {
                    var s = Stream();
                    if (s == null) return false;
                    var buf = new byte[dev.GetMaxFeatureReportLength()];
                    // The first byte selects the report id; an empty report throws here and yields
                    // false.
                    buf[0] = report[0];
                    s.GetFeature(buf);
                    Array.Copy(buf, report, Math.Min(report.Length, buf.Length));
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            public void Flush()
            {
                Close();
            }

            public void Close()
            {
                lock (lockOpen)
                {
                    // Done under lockOpen, so a concurrent Stream call cannot hand out the stream
                    // being disposed.
                    stream?.Dispose();
                    stream = null;
                }
            }
        }
    }
}
