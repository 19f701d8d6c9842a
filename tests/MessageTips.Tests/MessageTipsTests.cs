/*
 * Tests MessageTips on three paths: HTMLLanguageConvert turning tag markup into styled runs,
 * MessageVM raising add and clear events when the message centre delivers popups, and replies
 * going out through the message centre. Incoming IPC is replayed by calling IPCHelper's private
 * callbacks through reflection, with unmanaged structs built by NewPopup and ToPointer. Outgoing
 * calls are checked in the trace file named by STANDIN_TRACE.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using MessageTips;
using MessageTips.Common;
using MessageTips.Models;
using Xunit;

// The stand-ins trace to the one file STANDIN_TRACE names, so tests that read it do not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MessageTips.Tests
{
    public class MessageTipsTests
    {
        [Fact]
        public void BoldAndLinkRunsBecomeStyledParagraphs()
        {
            // Text between tags becomes its own run with its spaces kept, so three runs come back.
            List<HTML_FONT_STYLE> runs = HTMLLanguageConvert.GetHTMLFromString("<b>Hi</b> see <a>link</a>");

            Assert.Equal(new[] { "Hi", " see ", "link" }, runs.Select(r => r.content));
            Assert.Equal(new[] { true, false, false }, runs.Select(r => r.bold));
            Assert.Equal(new[] { false, false, true }, runs.Select(r => r.hypelink));
        }

        [Fact]
        public void ColorTagIsReadAsHex()
        {
            List<HTML_FONT_STYLE> runs = HTMLLanguageConvert.GetHTMLFromString("<c#ff0000>red</c>");

            // The digits after c# are read as hexadecimal RGB, so ff0000 becomes 0xFF0000.
            Assert.Equal(0xFF0000, Assert.Single(runs).color);
            Assert.Equal(0x00CC00, Assert.Single(HTMLLanguageConvert.GetHTMLFromString("<c#00cc00>green</c>")).color);
        }

        [Fact]
        public void PopupFromMessageCentreReachesTheTipListWithItsLists()
        {
            TipsBase received = null;
            MessageVM.AddMessageEventHandler handler = m => received = m;
            MessageVM.GetInstance().AddMessageEvent += handler;
            try
            {
                // As DllMessageViewModel starts: the stand-in answers from its data folder (msgcenter/popups).
                CommonVM.GetInstance().StartIPCMonitor();
                CommonTools.SendRefreshMessageRequire(ConstDefine.MODULEID);
            }
            finally
            {
                MessageVM.GetInstance().AddMessageEvent -= handler;
            }

            // IsType requires exactly PopupMessage, not a subclass.
            PopupMessage popup = Assert.IsType<PopupMessage>(received);
            Assert.Equal(("tip-1", ConstDefine.TIPS_TYPE.TIPS_TYPE_POPUP_WND_TYPE_DROPLIST, "Files received", "Saved to Documents", "Open"),
                (popup.Guid, popup.Type, popup.TitleTxt, popup.Content, popup.FirstBtnText));
            Assert.Equal(new[] { "Copy", "Move" }, popup.DropListOption);
            // Each item keeps its title, description and selected flag, in the order sent.
            Assert.Equal(new[] { ("Report.docx", "12 KB", true), ("Budget.xlsx", "30 KB", false) },
                popup.ItemsTxt.Select(item => (item.Title, item.Description, item.Selected)));
        }

        /// <summary>
        /// A full sync must clear the existing tips first and then add each popup in array order.
        /// </summary>
        [Fact]
        public void FullListClearsTheTipsThenAddsEachPopup()
        {
            var events = new List<string>();
            MessageVM.AddMessageEventHandler add = m => events.Add("add " + m.Guid);
            MessageVM.ClearMessageEventHandler clear = () => events.Add("clear");
            MessageVM.GetInstance().AddMessageEvent += add;
            MessageVM.GetInstance().ClearMessageEvent += clear;
            IntPtr first = ToPointer(NewPopup("a", new string[0], new (string, string, bool)[0]));
            IntPtr second = ToPointer(NewPopup("b", new string[0], new (string, string, bool)[0]));
            try
            {
                // Only the first PopupItemsLength entries are filled; the rest of the 1024 slots
                // stay zero.
                var sync = new ConstDefine.UISyncMessage_IPC { PopupItems = new IntPtr[1024], PopupItemsLength = 2 };
                sync.PopupItems[0] = first;
                sync.PopupItems[1] = second;
                Receive("OnRecvUISyncMessage", sync);
            }
            finally
            {
                MessageVM.GetInstance().AddMessageEvent -= add;
                MessageVM.GetInstance().ClearMessageEvent -= clear;
            }

            Assert.Equal(new[] { "clear", "add a", "add b" }, events);
        }

        [Fact]
        public void ButtonReplyIsSentToTheMessageCentre()
        {
            string trace = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("STANDIN_TRACE", trace);
            try
            {
                MessageVM.GetInstance().SetUIReply("g1", ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_POPUP_BTN, "btnFirst");
            }
            finally
            {
                Environment.SetEnvironmentVariable("STANDIN_TRACE", null);
            }

            // The reply event is traced as its number, 9, followed by the guid and button name
            // passed in.
            Assert.Contains("MessageCenterUITrans.SendMessageReply(g1, 9, btnFirst)", File.ReadAllLines(trace));
        }

        /// <summary>
        /// Calls the IPCHelper callback the native message centre calls.
        /// </summary>
        private static void Receive(string callback, object message)
        {
            // Looks up the private instance method by name and invokes it on the singleton with
            // the message as its only argument.
            typeof(IPCHelper).GetMethod(callback, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(IPCHelper.GetInstance(), new[] { message });
        }

        /// <summary>
        /// Arrays are created at fixed sizes, and the Length fields tell the reader how many
        /// entries to take. Drop-list strings are copied to unmanaged UTF-16 strings, and each item
        /// becomes an unmanaged ITEM_DATA_TXT referenced by pointer.
        /// </summary>
        private static ConstDefine.PopupStyle1Message NewPopup(string guid, string[] dropList, (string, string, bool)[] items)
        {
            var popup = new ConstDefine.PopupStyle1Message
            {
                Guid = guid,
                Type = ConstDefine.TIPS_TYPE.TIPS_TYPE_POPUP_WND_TYPE_DROPLIST,
                CloseOption = new IntPtr[10],
                DropListOption = new IntPtr[10],
                DropListOptionLength = dropList.Length,
                SecondDropListOption = new IntPtr[10],
                ThirdDropListOption = new IntPtr[10],
                ItemsTxt = new IntPtr[1024],
                ItemsTxtLength = items.Length,
            };
            for (int i = 0; i < dropList.Length; i++)
            {
                popup.DropListOption[i] = Marshal.StringToHGlobalUni(dropList[i]);
            }
            for (int i = 0; i < items.Length; i++)
            {
                popup.ItemsTxt[i] = ToPointer(new ConstDefine.ITEM_DATA_TXT { Title = items[i].Item1, Description = items[i].Item2, Selected = items[i].Item3 });
            }
            return popup;
        }

        /// <summary>
        /// Allocates an unmanaged block the marshalled size of T and copies the struct into it. The
        /// block is fresh, so there is no old content to free.
        /// </summary>
        private static IntPtr ToPointer<T>(T value)
        {
            IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(T)));
            Marshal.StructureToPtr(value, p, false);
            return p;
        }
    }
}
