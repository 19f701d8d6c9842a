/*
 * Feeds four phone statuses to IPCHelper's private OnRecvPhoneStatus callback through reflection.
 * Only the move from Connected to Disconnected may raise the disconnect event and trace one
 * CloseDocAuthorizeTips call; the first Disconnected and the later UnPaired must do neither. The
 * last status must remain in CommonVM.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using QuickAccess.Common;
using QuickAccess.Model;
using static QuickAccess.Common.ConstDefine;
using Xunit;

namespace MessageTips.Tests
{
    public class QuickAccessTests
    {
        [Fact]
        public void OnlyLeavingConnectedCountsAsDisconnectAndClosesTheAuthorizeTips()
        {
            string trace = Path.GetTempFileName();
            int disconnects = 0;
            CommonVM.OnRecvPhoneDisconnectedEventHandler handler = () => disconnects++;
            CommonVM.GetInstance().OnRecvPhoneDisconnectedEvent += handler;
            Environment.SetEnvironmentVariable("STANDIN_TRACE", trace);
            try
            {
                foreach (var status in new[] { PHONE_STATUS.Disconnected, PHONE_STATUS.Connected,
                    PHONE_STATUS.Disconnected, PHONE_STATUS.UnPaired })
                {
                    typeof(IPCHelper).GetMethod("OnRecvPhoneStatus", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(IPCHelper.GetInstance(), new object[] { new PhoneStatusMessage_IPC { Status = status } });
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("STANDIN_TRACE", null);
                CommonVM.GetInstance().OnRecvPhoneDisconnectedEvent -= handler;
            }

            Assert.Equal(1, disconnects);
            // This overload of Single asserts that exactly one trace line matches, so the close
            // call appears only once.
            Assert.Single(File.ReadAllLines(trace), line => line == "MessageCenterUITrans.CloseDocAuthorizeTips()");
            Assert.Equal(PHONE_STATUS.UnPaired, CommonVM.GetInstance().PhoneStatus);
        }
    }
}
