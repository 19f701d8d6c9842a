/*
 * Sends one message down a named pipe to SessionPipe.Listen and checks where it lands. Pen event
 * names are published as ThpEvent on the aggregator, and anything else goes to the command
 * callback.
 */
using System;
using System.Collections.Concurrent;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using PenKit.Event;
using PenKit.Utils;
using Prism.Events;
using Xunit;

namespace PenKit.Tests
{
    public class SessionPipeTests
    {
        [Theory]
        [InlineData("DoubleClick", "ThpEvent DoubleClick")]
        [InlineData("Disconnect", "ThpEvent Disconnect")]
        [InlineData("-disconnect", "command -disconnect")]
        [InlineData("-connect", "command -connect")]
        [InlineData("touchdown", "command touchdown")]
        [InlineData("3", "command 3")]
        public void PenEventNamesArePublishedAsThpEventAndOtherMessagesGoToTheCommandHandler(string message, string expected)
        {
            var aggregator = new EventAggregator();
            var received = new BlockingCollection<string>();
            // The subscription keeps its reference alive because nothing else holds this lambda,
            // and PublisherThread delivers on the listener's thread.
            aggregator.GetEvent<ThpEvent>().Subscribe(penEvent => received.Add("ThpEvent " + penEvent), ThreadOption.PublisherThread, true);
            // A fresh name for each row, so a listener left from an earlier row never takes this
            // message.
            string name = "PenKit.Tests." + Guid.NewGuid().ToString("N");
            // A background thread, so a listener still waiting does not keep the test process
            // alive.
            new Thread(() => SessionPipe.Listen(name, aggregator, command => received.Add("command " + command))) { IsBackground = true }.Start();

            using (var client = new NamedPipeClientStream(name))
            {
                client.Connect(5000);
                byte[] data = Encoding.UTF8.GetBytes(message);
                client.Write(data, 0, data.Length);
            }

            // The timeout makes a message that never arrives fail the test instead of hanging it.
            Assert.True(received.TryTake(out string result, 5000));
            Assert.Equal(expected, result);
        }
    }
}
