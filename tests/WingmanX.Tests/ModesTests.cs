/*
 * Each test starts the app in the host against a simulated recorder placed in a given mode, waits
 * for the screen text the mode must produce, and asserts on it. Some tests then change the mode or
 * a setting on the recorder while the app is running, so the screen must follow the change live.
 * The screen is read as text, so the asserts match widget ids, labels and state markers such as
 * "(disabled, filtered)".
 */
using System.Linq;
using System.Text.RegularExpressions;
using BluetoothLE.Simulation;
using WingmanX.Models;
using WingmanX.Models.CLink;
using Xunit;

namespace WingmanX.Tests
{
    // the recorder's modes (music, file transfer, ambisonic) and the about tab, through MainActivity in the host
    public class ModesTests
    {
        [Fact]
        public void MixPreInMusicModeDropsTheReportTabShowsPlayAndItsFirmwareInAbout()
        {
            var recorder = new SimulatedRecorder(14, "M1") { FirmwareMajor = 4, FirmwareMinor = 5 };
            recorder.SetMode(SimulatedRecorder.ModeMusic);
            using (var host = App.Start(false, recorder))
            {
                // in music mode the false button carries the play_off image, and the report and
                // take list tabs are left out of the bottom bar
                host.WaitForScreen("false_button [play_off]");
                var screen = host.Screen();
                Assert.DoesNotContain("menu_sound_reports", screen);
                Assert.DoesNotContain("menu_take_list", screen);

                recorder.SetSetting(SimulatedRecorder.SettingPlaybackEnableBitmap, 0x0030);   // inputs 1 and 2 play back
                // once the recorder reports tracks to play back, the play button turns green
                host.WaitForScreen("Button bg=Green");

                host.Tap("menu_about");
                // the minor firmware number is padded to two digits, so 4 and 5 show as 4.05
                host.WaitForScreen("MixPre-6 Firmware Version: 4.05");
            }
        }

        [Fact]
        public void MetadataOptionsRelabelTheTabletTakeFieldsAndGreyTheFalseButton()
        {
            var recorder = new SimulatedRecorder(12, "D1");
            // with only notes visible, the scene and take labels read NAME and NUMBER and the
            // false take button is greyed
            recorder.SetMode(SimulatedRecorder.ModeAdvanced, metadataOptions: (ushort)ModeEnabledMetadataOptions.NotesVisible);
            using (var host = App.Start(true, recorder))
            {
                host.WaitForScreen("current_scene_label \"NAME\"");
                var screen = host.Screen();
                Assert.Contains("next_take_label \"NUMBER\"", screen);
                Assert.Contains("current_notes_field", screen);
                Assert.Contains("false_button [recordfalsetake_btn] (disabled, filtered)", screen);

                recorder.SetMode(SimulatedRecorder.ModeAdvanced, metadataOptions: (ushort)ModeEnabledMetadataOptions.AllOptionsEnabled);
                host.WaitForScreen("current_scene_label \"SCENE\"");
                // carriage returns are stripped so the trailing newline proves nothing follows the
                // button name, whatever the line endings
                Assert.Contains("false_button [recordfalsetake_btn]\n", host.Screen().Replace("\r", ""));
            }
        }

        [Fact]
        public void FileTransferPopupIsShownOnce()
        {
            var recorder = new SimulatedRecorder(12, "X1");
            recorder.SetMode(SimulatedRecorder.ModeFileTransfer);
            using (var host = App.Start(false, recorder))
            {
                host.WaitForScreen("File Transfer Mode");

                // the same mode is sent again with other options, which must not raise the popup a
                // second time
                recorder.SetMode(SimulatedRecorder.ModeFileTransfer, metadataOptions: (ushort)ModeEnabledMetadataOptions.NotesVisible);
                // waiting until the view model holds the new options proves the repeated mode
                // message was processed
                Assert.True(host.WaitFor(() => AppState.Instance.UserSettingsViewModel.MetadataFeaturesEnabled == ModeEnabledMetadataOptions.NotesVisible, 10000));
                host.Wait(300);
                // the pattern matches the message followed by a literal backslash and n, so Single
                // fails if the popup text is there twice
                Assert.Single(Regex.Matches(host.Screen(), "File Transfer Mode\\\\n"));
            }
        }

        [Fact]
        public void AmbisonicRecordOptionRelabelsTheInputMeters()
        {
            var recorder = new SimulatedRecorder(14, "A1");
            recorder.SetMode(SimulatedRecorder.ModeAdvanced, recordOptions: (uint)(ModeEnabledRecordOptions.AllOptionsEnabled | ModeEnabledRecordOptions.AmbisonicsMode_AtoB_FuMa));
            using (var host = App.Start(false, recorder))
            {
                host.WaitForScreen("TextView \"W\"");   // FuMa order: W, X, Y, Z on inputs 1 to 4
                var screen = host.Screen();
                // a label that is missing gives -1, which puts it out of order and fails the next
                // assert
                var labels = new[] { "W", "X", "Y", "Z" }.Select(l => screen.IndexOf("TextView \"" + l + "\"")).ToArray();
                Assert.Equal(labels.OrderBy(i => i), labels);
                // the plain input number labels are replaced, not shown next to the new ones
                Assert.DoesNotContain("TextView \"1\"", screen);
            }
        }
    }
}
