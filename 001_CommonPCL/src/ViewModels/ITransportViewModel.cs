using System;
using System.Linq;
using WingmanX.Models.Transport;
using WingmanX.Models.CLink.Packets;

namespace WingmanX.ViewModels
{
    /// <summary>
    /// The interface for the Transport viewmodel which contains all desired properties / functions needed for a Transport class
    /// </summary>
    public interface ITransportViewModel
    {
        /// <summary>
        /// Common enum of the PreRecord Transport Playback / Record State
        /// </summary>
        TransportStatus TransportStatus { get; }

        /// <summary>
        /// Event that triggers when the Transport Status Changes
        /// </summary>
        event EventHandler TransportChanged;

        /// <summary>
        /// Filled with the error code when the PreRecord returns an error when attempting to play / stop / rec
        /// </summary>
        event EventHandler<CLinkPacket.MixPreTransportErrorCodes> TransportControlError;

        /// <summary>
        /// Event response after transport is changed (success) that informs the device of the new state and updates the UI
        /// </summary>
        void OnSetTransport(object sender, TransportStatusArgs e);

        /// <summary>
        /// Event response for when a setting of false take is performed
        /// </summary>
        void OnFalseTake(object sender, FalseTakeArgs e);

        /// <summary>
        /// GET function for the DriveStatuses from MixPre
        /// </summary>
        void GetMixPreRecordDriveStatus();
    }
}
