/*
 * Tests for CLink packet framing: a packet built with ToBytes is parsed back out of a byte list.
 * Parse takes a whole packet off the front of the list. It returns null when the checksum is bad
 * or the packet is incomplete, and it exposes the acknowledge fields.
 */
using System.Collections.Generic;
using WingmanX.Models.CLink;
using WingmanX.Models.CLink.Packets;
using Xunit;

namespace WingmanX.Tests
{
    public class CLinkPacketTests
    {
        [Fact]
        public void FramedCommandParsesBackToTheSameCommandAndData()
        {
            var bytes = new CLinkPacket(CLinkCommand.SetSetting, (byte)CLSetting.RecordTrackArms, 0x33, 0x00).ToBytes();
            // Only the first seven bytes are pinned here; bytes 4 to 6 are the data 2, 0x33, 0
            // that Parse returns as Data below.
            Assert.Equal(new byte[] { 0xA5, 0xFE, 4, 0x3D, 2, 0x33, 0 }, bytes[..7]);
            var buffer = new List<byte>(bytes);
            buffer.AddRange(new CLinkPacket(CLinkCommand.GetTimecode).ToBytes());

            var first = CLinkPacket.Parse(buffer);
            // Two parses from one buffer show that Parse removes each packet it returns, so the
            // second call starts at the GetTimecode packet and the buffer ends empty.
            var second = CLinkPacket.Parse(buffer);

            Assert.Equal(CLinkCommand.SetSetting, first.Command);
            Assert.Equal(new byte[] { 2, 0x33, 0 }, first.Data);
            Assert.Equal(CLinkCommand.GetTimecode, second.Command);
            Assert.Empty(second.Data);
            Assert.Empty(buffer);
        }

        [Fact]
        public void CorruptedChecksumIsRefusedAndShortPacketWaits()
        {
            var bytes = new CLinkPacket(CLinkCommand.GetSetting, 4).ToBytes();
            // Inverting every bit of the last byte is the corrupted checksum; Parse must then give
            // null.
            bytes[^1] ^= 0xFF;
            Assert.Null(CLinkPacket.Parse(new List<byte>(bytes)));

            var good = new CLinkPacket(CLinkCommand.GetSetting, 4).ToBytes();
            var buffer = new List<byte>(good[..5]);
            // With only five bytes present, Parse gives null and leaves all five in the buffer, so
            // a later call can complete the packet once the rest is appended.
            Assert.Null(CLinkPacket.Parse(buffer));
            Assert.Equal(5, buffer.Count);
            buffer.AddRange(good[5..]);
            Assert.Equal(CLinkCommand.GetSetting, CLinkPacket.Parse(buffer).Command);
        }

        [Fact]
        public void AcknowledgeCarriesResponseCodeAndCommandSpecificData()
        {
            var bytes = new CLinkPacket(CLinkConstants.AcknowlegeID, 1, CLinkCommand.TransportControl,
                new byte[] { (byte)CLinkResponseCode.CommandSpecific, (byte)CLinkPacket.MixPreTransportErrorCodes.MediaFull }).ToBytes();

            var ack = CLinkPacket.Parse(new List<byte>(bytes));

            Assert.True(ack.IsAcknowledge);
            Assert.Equal(CLinkResponseCode.CommandSpecific, ack.ResponseCode);
            // The command-specific error byte is checked in the raw bytes at
            // AcknowledgeCommandSpecificDataIndex, not through the parsed packet.
            Assert.Equal((byte)CLinkPacket.MixPreTransportErrorCodes.MediaFull, bytes[CLinkConstants.AcknowledgeCommandSpecificDataIndex]);
        }
    }
}
