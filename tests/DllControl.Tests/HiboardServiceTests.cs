/*
 * Checks two paths into the service layer. The first is a query that fills the caller's
 * StringBuilder and returns a request id through an out parameter. The second is the message
 * header, built from the current user, the device and the version. The query test also shows that
 * an unknown channel path yields a code other than CURL_OK.
 */
using System;
using System.Text;
using NS_CardTools;
using Xunit;

namespace DllControl.Tests
{
    /// <summary>
    /// IPC_Base over the Hiboard service stand-in, which answers from the checkout's stubs/hiboard.
    /// </summary>
    public class HiboardServiceTests
    {
        [Fact]
        public void QureInfoFromHiboard_BringsTheReplyAndItsRequestId()
        {
            // 64 KB of room for the reply body, which holds the whole reply checked below; the
            // failing call at the end reuses the same buffer.
            StringBuilder buf = new StringBuilder(1024 * 64);

            int ret = IPC_Base.QureInfoFromHiboard("/hiboard/channel/hotsearch/topwords.do?nsp_svc=Galvorio.hiboard.channel.v2.topwords", "{}", buf, out string requestId);

            Assert.Equal(IPC_Base.CURL_OK, ret);
            Assert.Contains("\"hotSearchRes\"", buf.ToString());
            // The reply must contain text taken from the stubbed topwords answer, not just any
            // JSON with the right key.
            Assert.Contains("冬至习俗", buf.ToString());
            Assert.False(string.IsNullOrEmpty(requestId));
            Assert.NotEqual(IPC_Base.CURL_OK, IPC_Base.QureInfoFromHiboard("/hiboard/channel/none/unknown.do", "{}", buf, null));
        }

        [Fact]
        public void HiboardMessageInfo_HeaderCarriesTheServiceAccount()
        {
            HiboardMessageInfo info = new HiboardMessageInfo("1");

            Assert.False(string.IsNullOrEmpty(info.userId));
            // The header's user id must equal what IPC_Base reports at this moment, so both reads
            // have to see the same account.
            Assert.Equal(IPC_Base.GetCurrentUserId(), info.userId);
            Assert.False(string.IsNullOrEmpty(info.deviceId));
            Assert.Equal(IPC_Base.GetHiboardVersion(), info.version);
            Assert.Equal("14", info.channelId);
            Assert.Equal("2.0", info.cmdVer);
        }
    }
}
