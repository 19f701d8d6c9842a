// Stand-in for the pen (THP, touch host processor) service, which is outside the tree: each line of
// its input is one pen event (a ThpEventTypes name: DoubleClick, TouchDown, Move, ...), sent to the
// PenKit of this session over its session pipe, one message per connection, as PenKit reads them.
using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Text;

namespace PenService
{
    static class Program
    {
        private const string PipeName = "2F4B70D9618044F1B64B3D25E5FD3AF1";

        static int Main()
        {
            string name = $"{PipeName}.{Process.GetCurrentProcess().SessionId}";
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string penEvent = line.Trim();
                if (penEvent.Length == 0)
                {
                    continue;
                }
                try
                {
                    using (var client = new NamedPipeClientStream(name))
                    {
                        client.Connect(5000);
                        byte[] data = Encoding.UTF8.GetBytes(penEvent);
                        client.Write(data, 0, data.Length);
                        client.Flush();
                    }
                    Console.WriteLine("sent " + penEvent);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("PenKit is not listening on " + name + ": " + ex.Message);
                    return 1;
                }
            }
            return 0;
        }
    }
}
