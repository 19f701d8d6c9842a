// Stand-in for the touch controller on USB HID (no device here): answers the protocol's 0xA3 reads
// (firmware/kernel/protocol version, mode check, busy flag) as input report 0x03; enabled by TOUCH_STANDIN=1.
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
        public byte Mode = 0x5A;
        public byte Busy = 0x50;

        private readonly Queue<byte[]> queIn = new Queue<byte[]>();
        private bool bClosed;

        public string Path => "standin:touch-controller";
        public ushort VID => 0x222A;
        public ushort PID => 0x0001;
        public bool IsBridge => false;

        public bool Write(byte[] report)
        {
            // [0x0E, 0xA3, write length, read length, command, ...]
            if (report.Length < 5 || report[0] != 0x0E || report[1] != 0xA3 || report[3] == 0)
            {
                return true;
            }
            int len = report[3];
            byte cmd = report[4];
            byte[] data;
            switch (cmd)
            {
                case 0x40: data = FirmwareVersion; break;
                case 0x61: data = KernelVersion; break;
                case 0x42: data = ProtocolVersion; break;
                case 0xC0: data = new[] { Mode }; break;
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
