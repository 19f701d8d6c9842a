/*
 * Drives the recent-clipboard view model ClipboardVM and records each event it raises as a string,
 * in order, so order and content are checked together. The message-centre data folder holds three
 * phone clipboard items. The static constructor calls StandIns.Use so that the trace, report and
 * data environment variables are set before the first ClipboardVM call. Each test removes its
 * handlers before asserting, so events raised later cannot reach its list.
 */
using System.Collections.Generic;
using RecentClipboard;
using RecentClipboard.Common;
using RecentClipboard.Model;
using RecentClipboard.ViewModel;
using Xunit;

namespace Cards.Tests
{
    /// <summary>
    /// 048 recent clipboard: ClipboardVM over the message centre stand-in, whose data folder (msgcenter/) holds
    /// the phone's three clipboard items.
    /// </summary>
    public class ClipboardTests
    {
        static ClipboardTests()
        {
            // Use has an empty body; calling it only forces StandIns' static constructor to run.
            StandIns.Use();
        }

        [Fact]
        public void RefreshRequest_BringsThePhoneClipboardItems()
        {
            List<string> changes = new List<string>();
            // Each added item is recorded as its Date key and body joined by a space.
            ClipboardVM.AddClipboardEventHandler added = item => changes.Add(item.Date + " " + item.Body);
            ClipboardVM.ClearClipboardEventHandler cleared = () => changes.Add("clear");
            ClipboardVM vm = ClipboardVM.GetInstance();
            vm.AddClipboardEvent += added;
            vm.ClearClipboardEvent += cleared;

            // Monitoring starts before the refresh request is sent; the expected sequence shows a
            // refresh first clears the list and then adds the three items in date order.
            IPCHelper.GetInstance().StartMonitor();
            CommonTools.SendRefreshMessageRequire(ConstDefine.MODULEID);

            vm.AddClipboardEvent -= added;
            vm.ClearClipboardEvent -= cleared;
            Assert.Equal(new[] { "clear", "20240501100000001 Meeting at ten", "20240501100100002 https://example.org/agenda",
                "20240501100200003 Photo and caption" }, changes);
            // GetMessages is keyed by the item's date string; the third item is expected to carry
            // both text and an image.
            Assert.Equal(ConstDefine.CLIPBOARD_ITEM_TYPE.CLIPBOARD_ITEM_TYPE_TXT_AND_IMAGE, vm.GetMessages()["20240501100200003"].ItemType);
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

            // para is the item's date key for remove and choose, and empty for clear; choose is
            // expected to raise no list event.
            vm.SetUIReply(reply, para);

            vm.RemoveClipboardEvent -= removed;
            vm.ClearClipboardEvent -= cleared;
            Assert.Equal(change, string.Join(";", changes));
            // The trace records which MessageCenterUITrans call was made, with its reply code and
            // key.
            Assert.Contains("MessageCenterUITrans." + sent, StandIns.Trace());
            // None of these replies may send the close-tips message.
            Assert.DoesNotContain("SendUICloseTips", StandIns.Trace());
        }
    }
}
