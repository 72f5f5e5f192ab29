/*
 * Checks which recorder parameters DeviceParameterInfo asks for: on first connection, after a
 * change mask from the recorder, and for urgent flags. Link is the whole world of a CLinkDevice.
 * It parses each sent packet, logs it, answers it on the spot, and runs UI actions inline, so each
 * call finishes before the test's next line. Connect builds a device for one product, marks it
 * connected, drains the startup reads and clears the log, so later checks see only what their own
 * flags cause. serviceUpdates returns true while it still has a request to send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WingmanX.Models;
using WingmanX.Models.CLink;
using WingmanX.Models.CLink.Packets;
using WingmanX.Models.DeviceParameters;
using WingmanX.ViewModels;
using Xunit;

namespace WingmanX.Tests
{
    public class DeviceParameterInfoTests
    {
        // A CLinkDevice whose link acknowledges every command at once and writes it down.
        // The recorder asks for a password that nobody gives, so the device stays where the test puts it.
        class Link : ITransmitPort, IReceivePort, IUIActionInvoker, IRemotePasswordViewModel
        {
            public readonly List<CLinkPacket> Sent = new List<CLinkPacket>();
            public event EventHandler<CLinkDataReceivedEventArgs> DataReceived;
            public byte[] TransmitBuffer => null;

            public void Send(byte[] data, int bytesToSend, bool throttleBuffers)
            {
                var packet = CLinkPacket.Parse(new List<byte>(data));
                Sent.Add(packet);
                // An Authenticate with no data gets a data response with byte 1; every other
                // command gets an acknowledge with byte 0.
                var answer = packet.Command == CLinkCommand.Authenticate && packet.Data.Length == 0
                    ? new CLinkPacket(CLinkConstants.DataResponseID, 1, packet.Command, new byte[] { 1 })
                    : new CLinkPacket(CLinkConstants.AcknowlegeID, 1, packet.Command, new byte[] { 0 });
                DataReceived?.Invoke(this, new CLinkDataReceivedEventArgs(answer.ToBytes()));
            }

            public void Send() { }
            public void Dispose() { }
            public void Invoke(Action action) => action();
            public void ShowRemotePasswordUI(DeviceInfo device, Action<byte[]> onOk) { }
            public void DismissRemotePasswordUI() { }
            public byte[] GetHashForSN(string sn) => null;
            public void RedrawOnRotate() { }

            /// <summary>
            /// The first data byte of each GetSetting packet, read as a CLSetting, in send order.
            /// </summary>
            public IEnumerable<CLSetting> SettingsAsked() =>
                Sent.Where(p => p.Command == CLinkCommand.GetSetting).Select(p => (CLSetting)p.Data[0]);
        }

        /// <summary>
        /// The sender passed to OnConnectionStatusChanged is null; the Connected status alone
        /// starts the initial reads.
        /// </summary>
        static (DeviceParameterInfo, Link) Connect(ProductID product)
        {
            var link = new Link();
            var device = new CLinkDevice(link, link);
            device.DeviceInfo = new DeviceInfo(Guid.NewGuid(), "rec") { ProductID = product };
            device.TransmitPort = link;
            device.ReceivePort = link;
            var info = new DeviceParameterInfo(device);
            info.OnConnectionStatusChanged(null, new ConnectionStatusChangedEventArgs(ConnectionStatus.Connected));
            // Draining the startup reads before clearing the log leaves no queued request to mix
            // into a test's own results.
            while (info.serviceUpdates()) { }
            link.Sent.Clear();
            return (info, link);
        }

        static ParameterChangedArgs Changes(byte flags1, byte flags2, byte flags3) =>
            new ParameterChangedArgs(new ChangeStatusStruct { pFlags = new ParameterFlagsStruct { flags1 = flags1, flags2 = flags2, flags3 = flags3 } });

        [Fact]
        public void FirstConnectionReadsEverySupportedParameterOnce()
        {
            var link = new Link();
            var device = new CLinkDevice(link, link);
            device.DeviceInfo = new DeviceInfo(Guid.NewGuid(), "rec") { ProductID = ProductID.MixPre6 };
            device.TransmitPort = link;
            device.ReceivePort = link;
            var info = new DeviceParameterInfo(device);
            info.OnConnectionStatusChanged(null, new ConnectionStatusChangedEventArgs(ConnectionStatus.Connected));
            // The log is cleared after the status change, so only requests sent through
            // serviceUpdates are counted below.
            link.Sent.Clear();

            var requests = 0;
            while (info.serviceUpdates()) requests++;

            // Six of the ten are GetSetting reads, in exactly this order.
            Assert.Equal(10, requests);   // every init flag bit that a MixPre supports, one at a time
            Assert.Equal(new[] { CLSetting.RecordTrackArms, CLSetting.MeterBallistics, CLSetting.PeakHold,
                CLSetting.InputEnableBitmap, CLSetting.TimecodeFrameRate, CLSetting.TimecodeMode }, link.SettingsAsked());
            Assert.Contains(link.Sent, p => p.Command == CLinkCommand.GetUnitMode);
            Assert.Contains(link.Sent, p => p.Command == CLinkCommand.GetDynSettingsList);
            // Once drained, serviceUpdates keeps returning false.
            Assert.False(info.serviceUpdates());
        }

        [Fact]
        public void ChangeMaskAsksOnlyForWhatTheProductSupports()
        {
            var (mixPre, link) = Connect(ProductID.MixPre6);
            mixPre.ServiceParameterChanges(null, Changes(0x02 | 0x04, 0x08, 0x04 | 0x01));
            while (mixPre.serviceUpdates()) { }
            // arms, linking and frame rate; no record folder (flags1 0x04) and no auto mixer (flags3 0x04) on a MixPre
            Assert.Equal(new[] { CLSetting.RecordTrackArms, CLSetting.TimecodeFrameRate }, link.SettingsAsked());
            Assert.Contains(link.Sent, p => p.Command == CLinkCommand.GetChannelLinking);

            var (mix688, link688) = Connect(ProductID.MIX688);
            // On a MIX688 the same flags3 bit 0x04 does apply and brings three automixer reads, in
            // this order.
            mix688.ServiceParameterChanges(null, Changes(0, 0, 0x04));
            while (mix688.serviceUpdates()) { }
            Assert.Equal(new[] { CLSetting.AutoMixerMode, CLSetting.AutoMixerEnables, CLSetting.AutoMixerAttenuation }, link688.SettingsAsked());
        }

        [Fact]
        public void UrgentFlagsAreServedAtOnce()
        {
            var (info, link) = Connect(ProductID.MIX664);
            // A plain change mask with flags1 0x01 does not send a TransportStatus by itself.
            info.ServiceParameterChanges(null, Changes(0x01, 0, 0));
            Assert.DoesNotContain(link.Sent, p => p.Command == CLinkCommand.TransportStatus);

            info.SetUrgentFlags(new UrgentFlagsStruct { pFlags = new ParameterFlagsStruct { flags1 = 0x01 } });
            // The urgent flag sends it exactly once and at once, and nothing is left for
            // serviceUpdates even though the earlier mask carried the same bit.
            Assert.Single(link.Sent, p => p.Command == CLinkCommand.TransportStatus);
            Assert.False(info.serviceUpdates());
        }

        [Fact]
        public void ChannelsInGroupIgnoresFadersOnlyMode()
        {
            // LinkStereoMS gives 2; adding FadersOnlyMode to Link6Channels still gives 6; the
            // value 9 gives 0.
            Assert.Equal(2, MultiChannelLink.ChannelsInGroup(MultiChannelLink.LinkStereoMS));
            Assert.Equal(6, MultiChannelLink.ChannelsInGroup(MultiChannelLink.Link6Channels | MultiChannelLink.FadersOnlyMode));
            Assert.Equal(0, MultiChannelLink.ChannelsInGroup(9));
        }
    }
}
