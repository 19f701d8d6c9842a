using PenKit.Event;
using PenUtils;
using Prism.Events;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace PenKit.Utils
{
    /// <summary>
    /// The named pipe of this session, one UTF-8 message per connection. The installer writes
    /// "-connect" and "-disconnect"; the pen (THP) service writes each pen event as the name of a
    /// ThpEventTypes member, which is published as ThpEvent. Any other message goes to the
    /// command handler.
    /// </summary>
    static class SessionPipe
    {
        private const string PipeName = "2F4B70D9618044F1B64B3D25E5FD3AF1";

        public static string Name => $"{PipeName}.{Process.GetCurrentProcess().SessionId}";

        /// <summary>
        /// Serves the pipe until it fails, so it runs on a thread of its own. The handler is called
        /// on that thread.
        /// </summary>
        public static void Listen(string name, IEventAggregator aggregator, Action<string> handleCommand)
        {
            try
            {
                while (true)
                {
                    using (var server = new NamedPipeServerStream(name, PipeDirection.InOut))
                    using (var reader = new StreamReader(server, Encoding.UTF8))
                    {
                        server.WaitForConnection();
                        string message = reader.ReadToEnd();
                        if (Enum.IsDefined(typeof(ThpEventTypes), message))
                        {
                            aggregator.GetEvent<ThpEvent>().Publish((ThpEventTypes)Enum.Parse(typeof(ThpEventTypes), message));
                        }
                        else
                        {
                            handleCommand(message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LoggerError(ex.GetType().Name + " thrown while listening on pipe " + name + ", exception message:\n" + ex.Message);
            }
        }
    }
}
