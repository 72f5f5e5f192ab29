/*
 * Carries CL-link bytes over Bluetooth LE through two characteristics. BluetoothTransmitPort
 * copies the requested number of bytes into a new array and writes it to its characteristic.
 * BluetoothReceivePort subscribes to its characteristic's value updates and raises each non-null
 * value as DataReceived. Both ports let go of the characteristic in Dispose: after that a send
 * writes nothing, and the receiver has already stopped its updates.
 */
using System;
using BluetoothLE.Core;
using BluetoothLE.Core.Events;
using WingmanX.Models.CLink;

namespace WingmanX.Models
{
    /// <summary>
    /// Sends CL-link bytes by writing the recorder's CLink In characteristic.
    /// </summary>
    public class BluetoothTransmitPort : ITransmitPort
    {
        private ICharacteristic characteristic;

        public BluetoothTransmitPort(ICharacteristic characteristic)
        {
            this.characteristic = characteristic;
        }

        /// <summary>
        /// Room for a 256-byte payload plus the header bytes that come before PacketDataStartIndex.
        /// </summary>
        public byte[] TransmitBuffer { get; } = new byte[256 + CLinkConstants.PacketDataStartIndex];

        public void Send(byte[] data, int bytesToSend, bool throttleBuffers)
        {
            // Copying trims the write to bytesToSend bytes, because Write sends the whole array it
            // is given; data must hold at least that many bytes or Array.Copy throws.
            var bytes = new byte[bytesToSend];
            Array.Copy(data, bytes, bytesToSend);
            characteristic?.Write(bytes);
        }

        // sends the packet in TransmitBuffer, its length taken from its LEN byte
        public void Send()
        {
            // Total length is preamble, then payload, then checksum: with a LEN byte of 10 this
            // sends PacketPreambleLength + 10 + CheckSumBytes bytes from the start of
            // TransmitBuffer.
            Send(TransmitBuffer, CLinkConstants.PacketPreambleLength + TransmitBuffer[CLinkConstants.PacketLengthIndex] + CLinkConstants.CheckSumBytes, false);
        }

        public void Dispose()
        {
            characteristic = null;
        }
    }

    /// <summary>
    /// Receives CL-link bytes from the notifications of the recorder's CLink Out characteristic.
    /// </summary>
    public class BluetoothReceivePort : IReceivePort
    {
        private ICharacteristic characteristic;

        public event EventHandler<CLinkDataReceivedEventArgs> DataReceived;

        public BluetoothReceivePort(ICharacteristic characteristic)
        {
            this.characteristic = characteristic;
            characteristic.ValueUpdated += OnValueUpdated;
            characteristic.StartUpdates();
        }

        private void OnValueUpdated(object sender, CharacteristicReadEventArgs e)
        {
            if (e.Value != null) DataReceived?.Invoke(this, new CLinkDataReceivedEventArgs(e.Value));
        }

        public void Dispose()
        {
            // Returning on a null characteristic lets a second Dispose do nothing instead of
            // unsubscribing and stopping updates again.
            if (characteristic == null) return;
            characteristic.ValueUpdated -= OnValueUpdated;
            characteristic.StopUpdates();
            characteristic = null;
        }
    }
}
