/*
 * Holds settable transmit and receive ports plus a BreakConnection event.
 */
using System;

namespace WingmanX.Models
{
    public interface IConnectable
    {
        ITransmitPort TransmitPort { get; set; }
        IReceivePort ReceivePort { get; set; }

        event EventHandler BreakConnection;
    }
}
