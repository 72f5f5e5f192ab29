using System;
using System.Collections.Generic;
using System.Text;
using BluetoothLE.Simulation;
using WingmanX.Models;
using WingmanX.Models.CLink;
using WingmanX.Models.CLink.Packets;
using WingmanX.Models.SoundReports;
using WingmanX.Models.Transport;
using WingmanX.ViewModels;
using Xunit;

namespace WingmanX.Tests
{
    // the rules of the jobs as the shared layer carries them out with a simulated recorder
    public class RecorderJobsTests
    {
        static AppState Connect(UiThread ui, SimulatedRecorder recorder)
        {
            RecorderRange.Add(recorder);
            var screens = new ConnectionTests.Screens();
            var app = ui.Run(() =>
            {
                var state = AppState.Create(screens, new BluetoothLE.Droid.Adapter(), screens, ui, screens);
                state.InitConnection();
                state.OpenConnection(true);
                return state;
            });
            Assert.True(ui.WaitFor(() => app.ConnectionViewModel.ConnectionStatus == ConnectionStatus.Connected));
            return app;
        }

        [Fact]
        public void MixPreRecordChecksTheSDCardFirst()
        {
            using (var ui = new UiThread())
            {
                var recorder = new SimulatedRecorder(14);
                recorder.SetMedia(SimulatedRecorder.DriveSD, SimulatedRecorder.MediaFull);
                var app = Connect(ui, recorder);
                var errors = new List<CLinkPacket.MixPreTransportErrorCodes>();
                ui.Run(() => app.TransportViewModel.TransportControlError += (s, e) => errors.Add(e));

                ui.Run(() => app.TransportViewModel.GetMixPreRecordDriveStatus());
                Assert.True(ui.WaitFor(() => errors.Count == 1));
                Assert.Equal(CLinkPacket.MixPreTransportErrorCodes.MediaFull, errors[0]);

                recorder.SetMedia(SimulatedRecorder.DriveSD, SimulatedRecorder.MediaReady);
                ui.Run(() => app.TransportViewModel.GetMixPreRecordDriveStatus());
                Assert.True(ui.WaitFor(() => app.TransportViewModel.TransportStatus == TransportStatus.Record));
                ui.Run(() => app.TransportViewModel.OnSetTransport(null, new TransportStatusArgs(TransportStatus.Stop)));
                Assert.True(ui.WaitFor(() => app.TransportViewModel.TransportStatus == TransportStatus.Stop && app.TakeListViewModel.TakeList.Count == 2));
                Assert.Single(recorder.Takes);
            }
        }

        [Fact]
        public void RecordRefusedWithoutArmedTrackAndFalseTakeRemovesTheNewest()
        {
            using (var ui = new UiThread())
            {
                var recorder = new SimulatedRecorder(10);
                recorder.AddTake("S1", "1");
                var last = recorder.AddTake("S1", "2");
                recorder.SetSetting(SimulatedRecorder.SettingRecordTrackArms, 0);
                var app = Connect(ui, recorder);
                var errors = new List<CLinkPacket.MixPreTransportErrorCodes>();
                ui.Run(() => app.TransportViewModel.TransportControlError += (s, e) => errors.Add(e));

                ui.Run(() => app.TransportViewModel.OnSetTransport(null, new TransportStatusArgs(TransportStatus.Record)));
                Assert.True(ui.WaitFor(() => errors.Count == 1));
                Assert.Equal(CLinkPacket.MixPreTransportErrorCodes.NoTracksArmed, errors[0]);

                Assert.True(ui.WaitFor(() => app.TakeListViewModel.TakeList.CurrentTake().TakeHandle == last));
                ui.Run(() => app.TransportViewModel.OnFalseTake(null, new FalseTakeArgs(take_id: 0)));
                Assert.True(ui.WaitFor(() => recorder.Takes.Count == 1 && app.TakeListViewModel.TakeList.CurrentTake().Scene == "S1"
                    && app.TakeListViewModel.TakeList.CurrentTake().TakeNumber == "1"));
            }
        }

        [Fact]
        public void SoundReportIsCreatedOnTheChosenMediaAndReadForTheEmail()
        {
            using (var ui = new UiThread())
            {
                var recorder = new SimulatedRecorder(11);
                var app = Connect(ui, recorder);
                var reports = app.SoundReportsViewModel;
                var results = new List<CLSoundReportStatus>();
                var drives = new List<bool>();
                var mails = 0;
                ui.Run(() =>
                {
                    reports.OnRecievedReportStatus += (s, e) => results.Add(e.Result);
                    reports.OnRecievedDriveStatus += (s, e) => drives.Add(e.DriveGood);
                    reports.OnShouldSendEmail += (s, e) => mails++;
                    reports.ShouldSendEmail = true;
                    reports.OnCreateReport(null, EventArgs.Empty);
                });
                Assert.True(ui.WaitFor(() => results.Count == 1));
                Assert.Equal(CLSoundReportStatus.FailedNoWavFiles, results[0]);

                recorder.AddTake("S3", "7");
                ui.Run(() => reports.OnDynSettingChanged(null, new WingmanX.Models.DynLists.SetDynSettingsListArgs(
                    CLSettingsListID.SoundReportInfoProject, CLSettingsListSetAction.EditAddItem, 0, "Nightfall")));
                Assert.True(ui.WaitFor(() => reports.dynSettingsList.GetDynStringListbyID(CLSettingsListID.SoundReportInfoProject).selectedStringOnDevice == "Nightfall"));
                ui.Run(() => reports.OnCreateReport(null, EventArgs.Empty));
                Assert.True(ui.WaitFor(() => mails == 1));
                Assert.Equal(CLSoundReportStatus.CreatedSuccessfully, results[1]);
                var csv = Encoding.UTF8.GetString(ui.Run(() => reports.SoundReportData));
                Assert.Contains("Nightfall", csv);
                Assert.Contains("S3T7.WAV,S3,7", csv);

                recorder.SetMedia(SimulatedRecorder.DriveSD, SimulatedRecorder.MediaNone);
                ui.Run(() => { reports.SelectedMedia = CLSoundReportDrive.SD; reports.OnCreateReport(null, EventArgs.Empty); });
                Assert.True(ui.WaitFor(() => drives.Count == 3));
                Assert.Equal(new[] { true, true, false }, drives);
                Assert.Equal(2, results.Count);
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

                recorder.SetMode(SimulatedRecorder.ModeMusic, metadataOptions: (ushort)ModeEnabledMetadataOptions.NotesVisible);
                Assert.True(ui.WaitFor(() => changes > 0 && app.UserSettingsViewModel.IsInMusicMode));
                Assert.Equal(ModeEnabledMetadataOptions.NotesVisible, ui.Run(() => app.UserSettingsViewModel.MetadataFeaturesEnabled));
            }
        }
    }
}
