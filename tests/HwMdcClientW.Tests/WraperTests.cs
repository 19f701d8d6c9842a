/*
 * Exercises the client wrappers against the service directly. Discovery raises OnDevFindEvent for
 * devices listed in MDC_SERVICE_DEVICES, and connecting raises state and connection-state events
 * in a fixed order. Enabling a feature is echoed through OnFeatureStateChanged, and a card
 * operation marks a card from MDC_SERVICE_CARDS as clicked. The events arrive asynchronously, so
 * each test queues them in BlockingCollections and reads them through Next with a timeout.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using HwMdcClientW;
using Xunit;

namespace HwMdcClientW.Tests
{
    public class WraperTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Fails with a message, instead of blocking forever, when nothing arrives within five
        /// seconds.
        /// </summary>
        private static T Next<T>(BlockingCollection<T> received)
        {
            T item;
            Assert.True(received.TryTake(out item, Wait), "no notice from the service");
            return item;
        }

        [Fact]
        public void FoundDeviceConnectsAndReportsItsStates()
        {
            Environment.SetEnvironmentVariable("MDC_SERVICE_DEVICES", "phone-1,My Phone,DEV_TYPE_PHONE,DEV_FEATURE_CAST");
            HwMdcDevMgrWraper devMgr = HwMdcClientWraper.Create(IntPtr.Zero).CreateDevMgrProxy();
            var found = new BlockingCollection<MdcDeviceW>();
            var states = new BlockingCollection<DeviceStateW>();
            var connStates = new BlockingCollection<DevConnStateW>();
            devMgr.OnDevFindEvent += found.Add;
            devMgr.OnDevStateChanged += (devId, state) => states.Add(state);
            devMgr.OnDevConnStateChanged += (devId, state) => connStates.Add(state);

            devMgr.StartFindDev("FIND_NEW_DEVICE");
            MdcDeviceW dev = Next(found);
            // The type text DEV_TYPE_PHONE in the entry shows up on the found device as
            // SMART_PHONE.
            Assert.Equal(DeviceTypeW.SMART_PHONE, dev.GetDevBaseInfo().GetDevType());
            // Zero means the request was accepted; the states that follow arrive through the
            // events.
            Assert.Equal(0, devMgr.ConnectDev(dev.GetDevBaseInfo().GetDevId()));

            // Within each stream the order is fixed: the connecting state comes before the
            // connected state.
            Assert.Equal(DeviceStateW.DEVICE_CONNECTING, Next(states));
            Assert.Equal(DeviceStateW.DEV_CONNECTED, Next(states));
            Assert.Equal(DevConnStateW.CONNECTING, Next(connStates));
            Assert.Equal(DevConnStateW.CONNECTED, Next(connStates));
            Assert.Equal(DevConnStateW.CONN_STATE_CONNECTED, dev.GetConnState());
            devMgr.Dispose();
        }

        [Fact]
        public void UnknownDeviceFailsToConnect()
        {
            HwMdcDevMgrWraper devMgr = HwMdcClientWraper.Create(IntPtr.Zero).CreateDevMgrProxy();
            var failed = new BlockingCollection<string>();
            devMgr.OnDevConnFailed += failed.Add;

            // A device that discovery never reported gets a nonzero return and an OnDevConnFailed
            // event carrying its id.
            Assert.NotEqual(0, devMgr.ConnectDev("never-found"));
            Assert.Equal("never-found", Next(failed));
            devMgr.Dispose();
        }

        [Fact]
        public void EnabledFeatureIsEchoedBack()
        {
            Environment.SetEnvironmentVariable("MDC_SERVICE_DEVICES", "pad-1,My Pad,DEV_TYPE_PAD,DEV_FEATURE_PAD_CAST");
            HwMdcDevMgrWraper devMgr = HwMdcClientWraper.Create(IntPtr.Zero).CreateDevMgrProxy();
            var found = new BlockingCollection<MdcDeviceW>();
            var features = new BlockingCollection<DevFeatureStateInfoW>();
            devMgr.OnDevFindEvent += found.Add;
            devMgr.OnFeatureStateChanged += (devId, info) => features.Add(info);
            devMgr.StartFindDev("FIND_NEW_DEVICE");
            // Discovery has to report pad-1 before the feature is enabled on it.
            Next(found);

            Assert.Equal(0, devMgr.EnableFeature("pad-1", new DevFeatureStateInfoW(DevFeatureW.DEV_FEATURE_PAD_CAST, FeatureStateW.DEVICE_FEATURE_STATE_ON, "pc")));

            DevFeatureStateInfoW echo = Next(features);
            Assert.Equal(DevFeatureW.DEV_FEATURE_PAD_CAST, echo.GetDevFeature());
            // The requested DEVICE_FEATURE_STATE_ON comes back as ENABLED, and the ext info text
            // is unchanged.
            Assert.Equal(FeatureStateW.ENABLED, echo.GetFeatureState());
            Assert.Equal("pc", echo.GetExtInfo());
            devMgr.Dispose();
        }

        [Fact]
        public void CardOperationMarksTheCardClicked()
        {
            Environment.SetEnvironmentVariable("MDC_SERVICE_CARDS", "SN-1,pen-model,Pen,1,pen.png");
            HwMdcDevCardWraper cardMgr = HwMdcClientWraper.Create(IntPtr.Zero).CreateDevCardMgrProxy();
            var cards = new List<MdcAccessoriesCardDataInfoW>();
            cardMgr.GetAllDeviceCard(cards);
            MdcAccessoriesCardDataInfoW card = Assert.Single(cards);
            // The entry's last three fields come back, in order, as the card's contents.
            Assert.Equal(new[] { "Pen", "1", "pen.png" }, card.GetContents());

            // The card is addressed by its mode id and serial number together.
            Assert.Equal(0, cardMgr.HandleDevCardOperation(card.GetModeId(), card.GetSerialNumber(), CardActCodeW.HwCardOp_Launch_SubApp));

            cards.Clear();
            cardMgr.GetAllDeviceCard(cards);
            // Reading the cards again into the cleared list shows that the operation set the
            // clicked flag.
            Assert.True(Assert.Single(cards).GetIsClicked());
            cardMgr.Dispose();
        }
    }
}
