using System.Collections.Generic;
using RecentClipboard;
using RecentClipboard.ViewModel;
using Xunit;

namespace Cards.Tests
{
    /// <summary>
    /// 048 recent clipboard: ClipboardVM over the message centre stand-in.
    /// </summary>
    public class ClipboardTests
    {
        static ClipboardTests()
        {
            StandIns.Use();
        }

        [Theory]
        [InlineData(ConstDefine.CLIPBOARD_REPLY_EVENT.CLIPBOARD_REPLY_EVENT_CLEAR, "", "clear", "SendClipboardClear()")]
        [InlineData(ConstDefine.CLIPBOARD_REPLY_EVENT.CLIPBOARD_REPLY_EVENT_REMOVE, "20261213101500123", "remove 20261213101500123", "SendClipboardReply(1, 20261213101500123)")]
        [InlineData(ConstDefine.CLIPBOARD_REPLY_EVENT.CLIPBOARD_REPLY_EVENT_CHOOSE, "20261213101500456", "", "SendClipboardReply(0, 20261213101500456)")]
        public void SetUIReply_ChangesTheListAndTellsTheMessageCentre(ConstDefine.CLIPBOARD_REPLY_EVENT reply, string para, string change, string sent)
        {
            List<string> changes = new List<string>();
            ClipboardVM.RemoveClipboardEventHandler removed = key => changes.Add("remove " + key);
            ClipboardVM.ClearClipboardEventHandler cleared = () => changes.Add("clear");
            ClipboardVM vm = ClipboardVM.GetInstance();
            vm.RemoveClipboardEvent += removed;
            vm.ClearClipboardEvent += cleared;

            vm.SetUIReply(reply, para);

            vm.RemoveClipboardEvent -= removed;
            vm.ClearClipboardEvent -= cleared;
            Assert.Equal(change, string.Join(";", changes));
            Assert.Contains("MessageCenterUITrans." + sent, StandIns.Trace());
            Assert.DoesNotContain("SendUICloseTips", StandIns.Trace());
        }
    }
}
