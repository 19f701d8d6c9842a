// Stand-in for the touch controller on USB HID (no device here): answers the protocol's 0xA3 reads
// (firmware/kernel/protocol/core/tuning version, panel information, mode check, tuning modes, firmware CRC,
// busy flag) from its own fields as input report 0x03, and keeps what the 0xA3 writes set (touch mode,
// tuning mode, soft reset); commands come on report 0x0E or, from the console tool, 0x03.
// Enabled by TOUCH_STANDIN=1.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DrariTra
{
    public class TouchControllerStandIn : USBHID.IHidPort
    {
        public byte[] FirmwareVersion = { 0x06, 0x00, 0x01, 0x02, 0x00, 0x00, 0x00, 0x00 };
        public byte[] KernelVersion = { 0x26, 0x23, 0x00, 0x00, 0x01, 0x00 };
        public byte[] ProtocolVersion = { 0x01, 0x08, 0x00 };
        public byte[] CoreVersion = { 0x06, 0x00, 0x01, 0x00 };
        public byte[] TuningVersion = { 0x01, 0x00, 0x00, 0x00 };
        public ushort XResolution = 1920, YResolution = 1080;
        public byte XChannels = 18, YChannels = 32, MaxFingers = 10, TouchKeys = 0, ChipCount = 1;
        public byte SwitchModes = 3, ReportFormat = 0, DieNum = 0, BlockNumber = 4;
        public ushort ApCrc = 0x5A3C;
        public byte Mode = 0x5A;
        public byte Busy = 0x50;
        public byte TouchMode;
        public byte TuningMode;

        private readonly Queue<byte[]> queIn = new Queue<byte[]>();
        private bool bClosed;

        public string Path => "standin:touch-controller";
        public ushort VID => 0x222A;
        public ushort PID => 0x0001;
        public bool IsBridge => false;

        public bool Write(byte[] report)
        {
            // [0x0E or 0x03, 0xA3, write length, read length, command, ...]
            if (report.Length < 5 || (report[0] != 0x0E && report[0] != 0x03) || report[1] != 0xA3)
            {
                return true;
            }
            int len = report[3];
            byte cmd = report[4];
            if (len == 0)
            {
                switch (cmd)
                {
                    case 0xF0: TouchMode = report[5]; break;
                    case 0x68: TuningMode = report[7]; break;   // after a two-byte key
                    case 0x60: TouchMode = 0; break;
                }
                return true;
            }
            byte[] data;
            switch (cmd)
            {
                case 0x40: data = FirmwareVersion; break;
                case 0x61: data = KernelVersion; break;
                case 0x42: data = ProtocolVersion; break;
                case 0x43: data = CoreVersion; break;
                case 0x44: data = TuningVersion; break;
                case 0x20:
                    data = new[] { (byte)XResolution, (byte)(XResolution >> 8), (byte)YResolution, (byte)(YResolution >> 8), XChannels, (byte)0, YChannels, (byte)0,
                                   MaxFingers, TouchKeys, ChipCount, SwitchModes, ReportFormat, DieNum, BlockNumber };
                    break;
                case 0x68: data = new[] { SwitchModes, SwitchModes, TuningMode }; break;
                // Per chip: mode and message byte; CRC low and high byte.
                case 0xC0: data = Enumerable.Repeat(new[] { Mode, (byte)0 }, ChipCount).SelectMany(x => x).ToArray(); break;
                case 0xC7: data = Enumerable.Repeat(new[] { (byte)ApCrc, (byte)(ApCrc >> 8) }, ChipCount).SelectMany(x => x).ToArray(); break;
                case 0x80: data = new[] { Busy }; break;
                default: data = new byte[0]; break;
            }
            var reply = new byte[Math.Max(64, 4 + len)];
            reply[0] = 0x03;
            reply[1] = 0xA3;
            reply[2] = cmd;
            reply[3] = (byte)len;
            Array.Copy(data, 0, reply, 4, Math.Min(len, data.Length));
            lock (queIn)
            {
                queIn.Enqueue(reply);
                Monitor.PulseAll(queIn);
            }
            return true;
        }

        public bool Read(byte[] report)
        {
            lock (queIn)
            {
                while (queIn.Count == 0 && !bClosed)
                {
                    Monitor.Wait(queIn);
                }
                if (queIn.Count == 0)
                {
                    return false;
                }
                var reply = queIn.Dequeue();
                Array.Copy(reply, report, Math.Min(report.Length, reply.Length));
                return true;
            }
        }

        public bool GetFeature(byte[] report)
        {
            Array.Clear(report, 1, report.Length - 1);
            return true;
        }

        public void Flush()
        {
            lock (queIn)
            {
                queIn.Clear();
                bClosed = false;
            }
        }

        public void Close()
        {
            lock (queIn)
            {
                bClosed = true;
                Monitor.PulseAll(queIn);
            }
        }
    }
}
