/*
 * Two read-only event argument types: one carries a new transport status, the other the take ID of
 * a take marked false.
 */
using System;

namespace WingmanX.Models.Transport
{
    public class TransportStatusArgs : EventArgs
    {
        public TransportStatusArgs(TransportStatus status)
        {
            Status = status;
        }

        public TransportStatus Status { get; }
    }

    public class FalseTakeArgs : EventArgs
    {
        public FalseTakeArgs(uint take_id)
        {
            TakeID = take_id;
        }

        // 0 for the current take
        public uint TakeID { get; }
    }
}
