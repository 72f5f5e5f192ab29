/*
 * Carries one chunk of received bytes to the handler that appends them to the parse buffer.
 */
using System;

namespace WingmanX.Models.CLink
{
    public class CLinkDataReceivedEventArgs : EventArgs
    {
        public CLinkDataReceivedEventArgs(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }
    }
}
