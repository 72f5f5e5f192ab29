/*
 * CL-link packet layout, as this app and the recorder use it (CLinkConstants in CLinkCommand.cs):
 *
 *   [0] header   0xA5 for a command (app -> recorder); 0xF0 acknowledge or 0xF1 data response (recorder -> app)
 *   [1] unit id  the app sends DeviceID_BroadcastAll (0xFE); the recorder answers with its own id
 *   [2] LEN      number of bytes from the command byte to the end of the data (1 + data length, so at most 255)
 *   [3] command  a CLinkCommand value; an answer repeats the command it answers
 *   [4..]        data
 *   last 2       checksum: the sum of every byte from [0] to the end of the data, modulo 65536, least significant byte first
 *
 * An acknowledge (0xF0) holds a CLinkResponseCode in [4]; command specific data starts at [5]
 * (AcknowledgeCommandSpecificDataIndex). Every command gets exactly one answer: a data response for the Get commands
 * below, an acknowledge for the others and for any command that failed.
 * Numbers wider than a byte are least significant byte first; strings are ASCII ended by a 0 byte.
 *
 * Data of each command -> data of its answer:
 *   GetDeviceInfo       [param]                                  -> [param, value]  (ProductID: 1 byte; SoftwareVersion and
 *                                                                   CL12SoftwareVersion: major, minor (0.0 = no CL-12); SerialNumber: string)
 *   Authenticate        []                                       -> [1 if a password is required, else 0]
 *   Authenticate        [SHA-1 of the password, 20 bytes]        -> ack Success, or CommandSpecific when refused
 *   GetParameterChangeStatus []                                  -> [takeFlags, takeHandle(4), takeInfo1, takeInfo2, flags1, flags2, flags3]
 *                                                                   (ChangeStatusStruct; the recorder clears what it reported)
 *   TransportControl    [TransportStatus]                        -> ack; CommandSpecific with [5] = MixPreTransportErrorCodes
 *   TransportStatus     []                                       -> [TransportStatus]
 *   GetTimecode         []                                       -> [generator(4), received(4), file time(4)], each frames, seconds, minutes, hours
 *   GetTakeList         [start(4), number]                       -> [count, handle(4) x count]: next take, current take, then older takes
 *   GetTakeParameter    [handle(4), CLTakeParameter, param2]     -> [handle(4), CLTakeParameter, param2, value]
 *   SetTakeParameter    [handle(4), CLTakeParameter, param2, value] -> ack
 *                        value: a string for names, scene, notes, take number and timecode start; 1 byte for circle and wild take;
 *                        4 bytes for the playback track bitmap and timecode length; param2 is the track (CL-link index) of a track name
 *   FalseTake           [handle(4)]                              -> ack (removes that take; refused while recording)
 *   GetSetting          [CLSetting]                              -> [CLSetting, value(2)]
 *   SetSetting          [CLSetting, value(2)]                    -> ack
 *   GetChannelLinking   []                                       -> [outputs(2), inputs(2), inputsMS(2)]
 *   GetUnitMode         []                                       -> [DeviceMode, feature groups(2), record options(4), channel options(2), metadata options(2)]
 *   GetDynSettingsList  [CLSettingsListID, CLSettingsListGetAction, index] -> [CLSettingsListID, index, string]
 *                        (SelectedItem answers the selected index and its string; ItemAtIndex the item at index)
 *   SetDynSettingsList  [CLSettingsListID, CLSettingsListSetAction, index, string] -> ack
 *   ShowMessage         [CLShowMessageOptions, string]           -> ack
 *   GetDriveStatus      []                                       -> [CF, SD], each 0 no media, 1 ready, 2 full
 *   SoundReport         [CLSoundReportCommand, ...]:
 *                        StartCreation [0, CLSoundReportDrive] -> ack; GetStatus [1] -> [1, CLSoundReportStatus];
 *                        OpenReport [2] -> [2, size(4)]; ReadData [3, offset(4), count] -> [3, bytes]; CloseReport [4] -> ack
 *   GetMeters           [MeterType mask]                         -> [mask, then for each group in the mask, in the order inputs, outputs,
 *                                                                   returns, tracks, aux: 12 x (VU, Peak, Extra)]
 *                        VU and Peak count 1 dB ticks down from the top of the model's meter (0 = +20 dB on the 6-series,
 *                        0 dBFS on a MixPre; 50 = -30 dB, -50 dBFS; 51 and above = nothing lit)
 */
using System;
using System.Collections.Generic;
using System.Text;
using WingmanX.Models.Meters;

namespace WingmanX.Models.CLink.Packets
{
    public class CLinkPacket
    {
        /// <summary>
        /// Carried in [5] of a CommandSpecific acknowledge to TransportControl. The declaration
        /// order gives the values 0 to 4.
        /// </summary>
        public enum MixPreTransportErrorCodes
        {
            NoError,
            MediaNotFinalized,
            MediaFull,
            NoTracksArmed,
            NotAllowed
        }

        public static event EventHandler<CLinkGetChannelLinkingArgs> ChannelLinkingChanged;

        public byte Header { get; private set; }
        public byte UnitID { get; private set; }
        public CLinkCommand Command { get; private set; }
        public byte[] Data { get; private set; }

        public CLinkPacket(CLinkCommand command, params byte[] data)
            : this(CLinkConstants.PacketHeader, CLinkConstants.DeviceID_BroadcastAll, command, data) { }

        public CLinkPacket(byte header, byte unitID, CLinkCommand command, byte[] data)
        {
            Header = header;
            UnitID = unitID;
            Command = command;
            Data = data ?? new byte[0];
        }

        public bool IsAcknowledge => Header == CLinkConstants.AcknowlegeID;

        public bool IsDataResponse => Header == CLinkConstants.DataResponseID;

        // the CLinkResponseCode of an acknowledge
        public CLinkResponseCode ResponseCode => IsAcknowledge && Data.Length > 0 ? (CLinkResponseCode)Data[0] : CLinkResponseCode.Success;

        public byte[] ToBytes()
        {
            // With 2 data bytes the packet is 4 + 2 + 2 = 8 bytes and LEN is 3.
            var bytes = new byte[CLinkConstants.PacketDataStartIndex + Data.Length + CLinkConstants.CheckSumBytes];
            bytes[CLinkConstants.PacketHeaderIndex] = Header;
            bytes[CLinkConstants.PacketUnitIDIndex] = UnitID;
            bytes[CLinkConstants.PacketLengthIndex] = (byte)(Data.Length + 1);
            bytes[CLinkConstants.PacketCommandIndex] = (byte)Command;
            Array.Copy(Data, 0, bytes, CLinkConstants.PacketDataStartIndex, Data.Length);
            // The checksum covers the header through the last data byte and is stored least
            // significant byte first.
            var sum = CheckSum(bytes, bytes.Length - CLinkConstants.CheckSumBytes);
            bytes[bytes.Length - 2] = (byte)sum;
            bytes[bytes.Length - 1] = (byte)(sum >> 8);
            return bytes;
        }

        /// <summary>
        /// The int sum is cut to 16 bits, which is the modulo 65536. For example, 0xA5 + 0xFE +
        /// 0x01 + 0x10 = 0x01B4, sent as B4 01.
        /// </summary>
        public static ushort CheckSum(byte[] bytes, int count)
        {
            int sum = 0;
            for (var i = 0; i < count; i++) sum += bytes[i];
            return (ushort)sum;
        }

        /// <summary>
        /// Takes the first whole packet from the front of the buffer. Bytes that cannot start a packet and packets with a
        /// wrong checksum are dropped; an incomplete packet stays in the buffer for the bytes still to come.
        /// </summary>
        public static CLinkPacket Parse(List<byte> buffer)
        {
            // Loops so that dropped bytes lead straight to another try at the new front of the
            // buffer.
            while (buffer.Count > 0)
            {
                var header = buffer[0];
                if (header != CLinkConstants.PacketHeader && header != CLinkConstants.AcknowlegeID && header != CLinkConstants.DataResponseID)
                {
                    // Only one byte is dropped at a time, so a header value among stray bytes can
                    // still start the next packet.
                    buffer.RemoveAt(0);
                    continue;
                }
                // The preamble is the bytes before the command byte. LEN cannot be read until they
                // have all arrived.
                if (buffer.Count < CLinkConstants.PacketPreambleLength) return null;
                var length = buffer[CLinkConstants.PacketLengthIndex];
                var total = CLinkConstants.PacketPreambleLength + length + CLinkConstants.CheckSumBytes;
                // LEN 0 would leave no command byte and a data length of -1, so this header is
                // treated as a stray byte.
                if (length == 0)
                {
                    buffer.RemoveAt(0);
                    continue;
                }
                // The packet is incomplete; it stays in place until more bytes are appended.
                if (buffer.Count < total) return null;
                var bytes = buffer.GetRange(0, total).ToArray();
                var sum = CheckSum(bytes, total - CLinkConstants.CheckSumBytes);
                // On a mismatch only the first byte is dropped, not the claimed length. LEN itself
                // may be wrong, and a real packet may start inside those bytes.
                if (bytes[total - 2] != (byte)sum || bytes[total - 1] != (byte)(sum >> 8))
                {
                    buffer.RemoveAt(0);
                    continue;
                }
                // Bytes leave the buffer only once the packet has passed the checksum.
                buffer.RemoveRange(0, total);
                // LEN counts the command byte, so the data is one byte shorter.
                var data = new byte[length - 1];
                Array.Copy(bytes, CLinkConstants.PacketDataStartIndex, data, 0, data.Length);
                return new CLinkPacket(header, bytes[CLinkConstants.PacketUnitIDIndex], (CLinkCommand)bytes[CLinkConstants.PacketCommandIndex], data);
            }
            return null;
        }

        /// <summary>
        /// The event is static, so every subscriber hears every linking change whichever instance
        /// sent it.
        /// </summary>
        public static void TriggerChannelLinkingChanged(object sender, ChannelLinkingStruct linking)
        {
            ChannelLinkingChanged?.Invoke(sender, new CLinkGetChannelLinkingArgs(linking));
        }

        // helpers for the data of commands and answers

        public static byte[] Pack16(ushort value) => new[] { (byte)value, (byte)(value >> 8) };

        public static byte[] Pack32(uint value) => new[] { (byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24) };

        /// <summary>
        /// ASCII encoding turns characters outside ASCII into '?'. The new array is zeroed, so its
        /// last byte is the terminating 0, and null or empty gives just that 0.
        /// </summary>
        public static byte[] PackString(string value)
        {
            var text = Encoding.ASCII.GetBytes(value ?? string.Empty);
            var bytes = new byte[text.Length + 1];
            Array.Copy(text, bytes, text.Length);
            return bytes;
        }

        /// <summary>
        /// Indices count from Data[0], which is packet [4]. A short packet throws
        /// IndexOutOfRangeException.
        /// </summary>
        public ushort Get16(int index) => (ushort)(Data[index] | (Data[index + 1] << 8));

        public uint Get32(int index) => (uint)(Data[index] | (Data[index + 1] << 8) | (Data[index + 2] << 16) | (Data[index + 3] << 24));

        public string GetString(int index)
        {
            var end = index;
            while (end < Data.Length && Data[end] != 0) end++;
            // Reads up to the first 0 byte or the end of the data, so a string without a
            // terminator is still returned. An index past the data gives an empty string.
            return index >= Data.Length ? string.Empty : Encoding.ASCII.GetString(Data, index, end - index);
        }

        /// <summary>
        /// Joins packed parts, in the order given, into the data of one command.
        /// </summary>
        public static byte[] Concat(params byte[][] parts)
        {
            var bytes = new List<byte>();
            foreach (var part in parts) bytes.AddRange(part);
            return bytes.ToArray();
        }
    }
}
