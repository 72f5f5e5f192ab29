/*
 * Tests the transport and mode rules below the screens, with no activity involved. Connect builds
 * an AppState on the UiThread against a simulated recorder and waits until it is connected. Each
 * test then subscribes to a view model event, calls a view model method on the UI thread and polls
 * with WaitFor for the resulting error, status or flag.
 */
using System;
using System.Collections.Generic;
using BluetoothLE.Simulation;
using WingmanX.Models;
using WingmanX.Models.CLink;
using WingmanX.Models.CLink.Packets;
using WingmanX.Models.Transport;
using WingmanX.ViewModels;
using Xunit;

namespace WingmanX.Tests
{
    // the rules of the jobs as the shared layer carries them out with a simulated recorder
    public class RecorderJobsTests
    {
        /// <summary>
        /// must be called inside the using block of the UiThread it is given; the Screens double
        /// from ConnectionTests fills three of the AppState parameters
        /// </summary>
        static AppState Connect(UiThread ui, SimulatedRecorder recorder)
        {
            // the recorder is put in range first, so that OpenConnection can find it
            RecorderRange.Add(recorder);
            var screens = new ConnectionTests.Screens();
            var app = ui.Run(() =>
            {
                var state = AppState.Create(screens, new BluetoothLE.Droid.Adapter(), screens, ui, screens);
                state.InitConnection();
                state.OpenConnection(true);
                return state;
            });
            // every test starts only after the connection is up, so its commands reach the
            // recorder
            Assert.True(ui.WaitFor(() => app.ConnectionViewModel.ConnectionStatus == ConnectionStatus.Connected));
            return app;
        }

        [Fact]
        public void MixPreRecordChecksTheSDCardFirst()
        {
            using (var ui = new UiThread())
            {
                var recorder = new SimulatedRecorder(14);
                recorder.SetMedia(SimulatedRecorder.DriveSD, SimulatedRecorder.MediaNone);
                var app = Connect(ui, recorder);
                var errors = new List<CLinkPacket.MixPreTransportErrorCodes>();
                // the handler is added on the UI thread before the request, so an error raised at
                // once is still caught
                ui.Run(() => app.TransportViewModel.TransportControlError += (s, e) => errors.Add(e));

                ui.Run(() => app.TransportViewModel.GetMixPreRecordDriveStatus());
                Assert.True(ui.WaitFor(() => errors.Count == 1));
                // with no SD card in, the drive check reports MediaNotFinalized and record is not
                // started
                Assert.Equal(CLinkPacket.MixPreTransportErrorCodes.MediaNotFinalized, errors[0]);

                recorder.SetMedia(SimulatedRecorder.DriveSD, SimulatedRecorder.MediaReady);
                ui.Run(() => app.TransportViewModel.GetMixPreRecordDriveStatus());
                // once the card is ready, the same check goes on to start recording
                Assert.True(ui.WaitFor(() => app.TransportViewModel.TransportStatus == TransportStatus.Record));
            }
        }

        [Fact]
        public void RecordRefusedByTheRecorderRaisesItsErrorCode()
        {
            using (var ui = new UiThread())
            {
                var recorder = new SimulatedRecorder(10);
                // with no tracks armed the recorder itself refuses record
                recorder.SetSetting(SimulatedRecorder.SettingRecordTrackArms, 0);
                var app = Connect(ui, recorder);
                var errors = new List<CLinkPacket.MixPreTransportErrorCodes>();
                ui.Run(() => app.TransportViewModel.TransportControlError += (s, e) => errors.Add(e));

                // the sender is passed as null, as the handler needs only the status in the
                // arguments
                ui.Run(() => app.TransportViewModel.OnSetTransport(null, new TransportStatusArgs(TransportStatus.Record)));
                Assert.True(ui.WaitFor(() => errors.Count == 1));
                Assert.Equal(CLinkPacket.MixPreTransportErrorCodes.NoTracksArmed, errors[0]);
                // after the refusal the app status stays Stop rather than showing Record
                Assert.Equal(TransportStatus.Stop, ui.Run(() => app.TransportViewModel.TransportStatus));
            }
        }

        [Fact]
        public void UnitModeChangesReachTheFeatureFlags()
        {
            using (var ui = new UiThread())
            {
                var recorder = new SimulatedRecorder(14);
                var app = Connect(ui, recorder);
                var changes = 0;
                ui.Run(() => app.UserSettingsViewModel.FeatureModeChanged += (s, e) => changes++);

                // music mode and the notes option change together in a single mode message
                recorder.SetMode(SimulatedRecorder.ModeMusic, metadataOptions: (ushort)ModeEnabledMetadataOptions.NotesVisible);
                // both the event and the music mode flag are awaited, since the event can fire
                // before the flag is set
                Assert.True(ui.WaitFor(() => changes > 0 && app.UserSettingsViewModel.IsInMusicMode));
                Assert.Equal(ModeEnabledMetadataOptions.NotesVisible, ui.Run(() => app.UserSettingsViewModel.MetadataFeaturesEnabled));
            }
        }
    }
}
