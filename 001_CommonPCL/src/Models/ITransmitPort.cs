/*
 * A disposable sending port that exposes TransmitBuffer and two Send overloads.
 */
using System;

namespace WingmanX.Models
{
    public interface ITransmitPort : IDisposable
    {
        byte[] TransmitBuffer { get; }
        void Send(byte[] data, int bytesToSend, bool throttleBuffers);
        void Send();
    }
}
