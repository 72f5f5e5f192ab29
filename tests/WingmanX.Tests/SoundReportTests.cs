/*
 * Drives the sound reports tab against a simulated recorder. The project typed in the app must
 * reach a recorder list, and a generated report must be written as SoundReport.csv in the app's
 * files folder and handed to a send intent with the email address. Media that is not online, or a
 * drive with no takes, must end in a dialog with no intent started.
 */
using System.IO;
using System.Linq;
using Android.Content;
using BluetoothLE.Simulation;
using Xunit;

namespace WingmanX.Tests
{
    // the sound reports tab, driven through MainActivity in the host
    public class SoundReportTests
    {
        /// <summary>
        /// id of the recorder list the test reads the project name back from
        /// </summary>
        const int ProjectList = 10;

        /// <summary>
        /// starts the app, waits for the connection and opens the tab; the caller disposes the host
        /// it gets back
        /// </summary>
        static Android.Host.AndroidHost OpenSoundReports(SimulatedRecorder recorder)
        {
            var host = App.Start(false, recorder);
            host.WaitForScreen("connection_button [connection_green]");
            host.Tap("menu_sound_reports");
            host.WaitForScreen("sound_report_button");
            return host;
        }

        [Fact]
        public void ProjectGoesToTheRecorderAndTheReportIsMailedAsCsv()
        {
            var recorder = new SimulatedRecorder(12, "SR1");
            recorder.AddTake("A1", "1");
            recorder.AddTake("B2", "4");
            using (var host = OpenSoundReports(recorder))
            {
                host.Type("Email To", "mixer@example.org");
                host.Tap("Email Report");
                // tapping Email Report must check its box before the project is typed
                host.WaitForScreen("(checked)");
                host.Type("Project", "Alpha");
                // the project counts as sent only when it is the selected entry of that list
                Assert.True(host.WaitFor(() => recorder.GetList(ProjectList)[recorder.GetListSelection(ProjectList)] == "Alpha", 10000));

                host.Tap("sound_report_button");
                host.WaitForScreen("Sound Report successfully generated.", 20000);
                // the screen text is passed as the message, so a failure shows where the app
                // stopped
                Assert.True(host.WaitFor(() => host.StartedIntents.Any(i => i.Action == Intent.ActionSend), 20000), host.Screen());
                var mail = host.StartedIntents.Single(i => i.Action == Intent.ActionSend);
                Assert.Equal(new[] { "mixer@example.org" }, mail.GetStringArrayExtra(Intent.ExtraEmail));
                Assert.EndsWith("/SoundReport.csv", mail.Extras.GetParcelable(Intent.ExtraStream).ToString());

                // FilesDir is read on the host's thread, through Run
                var csv = File.ReadAllText(Path.Combine(host.Run(() => host.Activity.FilesDir.Path), "SoundReport.csv"));
                Assert.Contains("Project,Alpha", csv);
                // each row holds the file name built from scene, T and take number, then the scene
                // and take
                Assert.Contains("A1T1.WAV,A1,1", csv);
                Assert.Contains("B2T4.WAV,B2,4", csv);
            }
        }

        [Fact]
        public void DriveNotOnlineAndNoTakesEndInTheirDialogs()
        {
            var recorder = new SimulatedRecorder(12, "SR2");
            recorder.SetMedia(SimulatedRecorder.DriveCF, SimulatedRecorder.MediaNone);
            using (var host = OpenSoundReports(recorder))
            {
                host.Tap("sound_report_button");
                host.WaitForScreen("The selected media CF is not currently online for writing.");
                host.Tap("OK");

                // the media is now ready, but no takes were added, so the next report finds
                // nothing to list
                recorder.SetMedia(SimulatedRecorder.DriveCF, SimulatedRecorder.MediaReady);
                host.Tap("sound_report_button");
                host.WaitForScreen("No WAV files found in record folder.", 20000);
                // neither dialog may lead to a mail intent
                Assert.Empty(host.StartedIntents);
            }
        }
    }
}
