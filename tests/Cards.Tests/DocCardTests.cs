/*
 * Drives the recent-documents view model DocVM while no phone is linked. It records the list
 * events each UI reply raises and checks the MessageCenterUITrans call found in the trace file.
 * The static constructor sets the environment through StandIns. It then creates the DocVM instance
 * and starts IPC monitoring once for the whole class, in that order. Each test removes its
 * handlers before asserting.
 */
using System.Collections.Generic;
using DllCardDoc;
using DllCardDoc.Model;
using DllCardDoc.ViewModel;
using Xunit;

namespace Cards.Tests
{
    /// <summary>
    /// 014 recent documents: DocVM over the message centre stand-in, which has no phone linked.
    /// </summary>
    public class DocCardTests
    {
        static DocCardTests()
        {
            StandIns.Use();
            DocVM.GetInstance();
            IPCHelper.GetInstance().StartMonitor();
        }

        [Fact]
        public void DocSync_WithNoPhone_EndsInAFailedResult()
        {
            // Stays null unless the result event fires; the assertion right after SetUIReply
            // expects it to have fired before the call returned.
            DocSyncResult received = null;
            DocVM.DocSyncResultEventHandler handler = result => received = result;
            DocVM.GetInstance().OnRecvDocSyncResultEvent += handler;

            DocVM.GetInstance().SetUIReply(ConstDefine.DOC_REPLY_EVENT.DOC_REPLY_EVENT_DOC_SYNC, "");

            DocVM.GetInstance().OnRecvDocSyncResultEvent -= handler;
            Assert.NotNull(received);
            // With no phone linked, the sync is expected to end as failed.
            Assert.Equal(ConstDefine.DOC_SYNC_STATUS.DOC_SYNC_STATUS_FAIL, received.Status);
            // The sync request is still sent, with an empty parameter.
            Assert.Contains("MessageCenterUITrans.SendDocReply(6, )", StandIns.Trace());
        }

        [Theory]
        [InlineData(ConstDefine.DOC_REPLY_EVENT.DOC_REPLY_EVENT_IGNORE, "3", "remove 3", "SendDocReply(4, 3)")]
        [InlineData(ConstDefine.DOC_REPLY_EVENT.DOC_REPLY_EVENT_CLEAR, "", "clear", "SendDocReply(2, )")]
        [InlineData(ConstDefine.DOC_REPLY_EVENT.DOC_REPLY_EVENT_REFRESH, "", "refresh 0", "SendDocReply(9, )")]
        [InlineData(ConstDefine.DOC_REPLY_EVENT.DOC_REPLY_EVENT_OPEN, "5", "", "SendDocReply(0, 5)")]
        public void SetUIReply_ChangesTheListAndTellsTheMessageCentre(ConstDefine.DOC_REPLY_EVENT reply, string para, string change, string sent)
        {
            List<string> changes = new List<string>();
            DocVM.RemoveDocEventHandler removed = index => changes.Add("remove " + index);
            DocVM.ClearDocEventHandler cleared = () => changes.Add("clear");
            // Records how many documents a refresh delivered; with no phone the expected count is
            // 0.
            DocVM.RefreshDocEventHandler refreshed = docs => changes.Add("refresh " + docs.Count);
            DocVM vm = DocVM.GetInstance();
            vm.RemoveDocEvent += removed;
            vm.ClearDocEvent += cleared;
            vm.RefreshDocEvent += refreshed;

            // para is the document index for ignore and open, and empty otherwise; open is
            // expected to raise no list event.
            vm.SetUIReply(reply, para);

            vm.RemoveDocEvent -= removed;
            vm.ClearDocEvent -= cleared;
            vm.RefreshDocEvent -= refreshed;
            Assert.Equal(change, string.Join(";", changes));
            Assert.Contains("MessageCenterUITrans." + sent, StandIns.Trace());
        }
    }
}
