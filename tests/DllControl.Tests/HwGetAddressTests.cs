/*
 * Points the public-IP lookup at a local HttpListener and checks that only the first line of the
 * reply becomes the address. IPv6 text comes back lower-cased, and an empty first line gives an
 * empty Ip. A second test aims the lookup at a port with no listener and expects an empty string.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using NS_CardTools;
using Xunit;

namespace DllControl.Tests
{
    /// <summary>
    /// The public-IP query goes to the address in FixedData's m_ipAddressBot, here a listener on
    /// this machine.
    /// </summary>
    public class HwGetAddressTests
    {
        [Theory]
        [InlineData("203.0.113.7", "203.0.113.7")]
        [InlineData("2001:DB8:0:0:0:0:0:1", "2001:db8:0:0:0:0:0:1")]
        [InlineData("", "")]
        public void GetAddress_TakesTheFirstLineTheServiceAnswers(string reply, string ip)
        {
            // The port is chosen fresh for each case, so the InlineData rows don't collide on one
            // prefix.
            int port = FreePort();
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                Task serve = Task.Run(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    // Every reply carries a second line, so the test proves that everything after
                    // the first newline is dropped.
                    byte[] body = Encoding.ASCII.GetBytes(reply + "\nsecond line\n");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });
                // Set after Start, so the listener is already accepting when GetAddress connects;
                // the field is shared global state, so each test writes its own value.
                GlobalTools.g_jsonDataForSafeScan.m_ipAddressBot = "http://127.0.0.1:" + port + "/";

                Address address = HwGetAddress.GetAddress();

                Assert.Equal(ip, address.Ip);
                // The wait lets the serving task finish closing the response before the listener
                // is disposed.
                serve.Wait(5000);
            }
        }

        [Fact]
        public void GetIPByHttp_NoServiceGivesEmpty()
        {
            GlobalTools.g_jsonDataForSafeScan.m_ipAddressBot = "http://127.0.0.1:" + FreePort() + "/";

            Assert.Equal("", HwGetAddress.GetIPByHttp());
        }

        /// <summary>
        /// Binds port 0 so the OS picks a free loopback port, reads that port back, then releases
        /// it for the caller.
        /// </summary>
        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
