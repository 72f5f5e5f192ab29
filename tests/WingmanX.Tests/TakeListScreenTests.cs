/*
 * Drives the take list tab and the take entry against a simulated recorder. Tests open the list,
 * tap a take by its file name and check that edits in the app reach the recorder and changes on
 * the recorder reach the entry. TrackRows reads the track row labels out of the screen text, so a
 * test can compare them with what the playback bitmaps select.
 */
using System.Linq;
using BluetoothLE.Simulation;
using Xunit;

namespace WingmanX.Tests
{
    // the take list tab and the take entry, driven through MainActivity in the host
    public class TakeListScreenTests
    {
        /// <summary>
        /// the list fills take by take, so waiting for the last file name means every row is on
        /// screen
        /// </summary>
        static void OpenTakeList(Android.Host.AndroidHost host, string lastFile)
        {
            host.WaitForScreen("connection_button [connection_green]");
            host.Tap("menu_take_list");
            host.WaitForScreen("\"" + lastFile + "\"");
        }

        [Fact]
        public void TakeListShowsTheTakesAndTheEntryEditsTheSelectedOne()
        {
            var recorder = new SimulatedRecorder(12, "TL1");
            recorder.AddTake("A1", "1");
            // the handle is kept so the test can find this take on the recorder after it is edited
            var second = recorder.AddTake("B2", "1");
            recorder.AddTake("C3", "1");
            using (var host = App.Start(false, recorder))
            {
                OpenTakeList(host, "C3T1.WAV");
                var screen = host.Screen();
                Assert.Contains("\"A1T1.WAV\"", screen);
                Assert.Contains("\"B2T1.WAV\"", screen);

                // the entry replaces the table rather than showing beside it
                host.Tap("B2T1.WAV");
                host.WaitForScreen("UnfocusableEditText \"B2\"");
                Assert.DoesNotContain("take_list_table", host.Screen());

                host.Type("Scene:", "Z9");
                // the scene typed in the entry must be written to that take on the recorder
                Assert.True(host.WaitFor(() => recorder.Takes.Single(t => t.Handle == second).Scene == "Z9", 10000));

                // a change made on the recorder side must show in the open entry
                recorder.SetTakeParameter(second, SimulatedRecorder.TakeNotes, "wind");
                host.WaitForScreen("UnfocusableEditText \"wind\"");
            }
        }

        [Fact]
        public void EditsOfATakeThatTheRecorderDeletedAreDropped()
        {
            var recorder = new SimulatedRecorder(12, "TL4");
            recorder.AddTake("A1", "1");
            var last = recorder.AddTake("B2", "1");
            using (var host = App.Start(false, recorder))
            {
                OpenTakeList(host, "B2T1.WAV");
                host.Tap("B2T1.WAV");
                host.WaitForScreen("UnfocusableEditText \"B2\"");

                // the recorder deletes the take while its entry is open
                Assert.True(recorder.FalseTake(last));
                // the edits below only start once the app's list has dropped the handle, so they
                // target a take it no longer has
                Assert.True(host.WaitFor(() => host.Run(() => WingmanX.Models.AppState.Instance.TakeListViewModel.TakeList.GetTakeByHandle(last)) == null, 10000));
                host.Type("Scene:", "Z9");
                host.Type("Take:", "5");
                host.Type("Notes:", "late");
                // none of the edits may land on the remaining take, whose scene stays A1
                Assert.Equal(new[] { "A1" }, recorder.Takes.Select(t => t.Scene));
            }
        }

        [Fact]
        public void TrackRowsFollowTheTakeBitmapAndTheModelsBitmapForTheNextTake()
        {
            var recorder = new SimulatedRecorder(14, "TL2");
            var take = recorder.AddTake("A1", "1");
            // bits 0, 3 and 15 are set, and the entry must show just the rows L:, 2: and X2:
            recorder.SetTakeParameter(take, SimulatedRecorder.TakePlaybackTrackBitmap, (1 | 1 << 3 | 1 << 15).ToString());
            using (var host = App.Start(true, recorder))
            {
                OpenTakeList(host, "A1T1.WAV");
                host.Tap("A1T1.WAV");
                Assert.True(host.WaitFor(() => TrackRows(host).SequenceEqual(new[] { "L:", "2:", "X2:" }), 10000), host.Screen());

                // the next take row is found by the file name the model gives it; its rows follow
                // the model's bitmap, here all ten
                host.Tap(host.Run(() => WingmanX.Models.AppState.Instance.TakeListViewModel.TakeList.NextTake().Filename));
                Assert.True(host.WaitFor(() => TrackRows(host).SequenceEqual(new[] { "L:", "R:", "1:", "2:", "3:", "4:", "5:", "6:", "X1:", "X2:" }), 10000), host.Screen());
            }
        }

        /// <summary>
        /// returns an empty array while the TRACKS heading is not on screen; otherwise it keeps
        /// each trimmed line of the form TextView "…:" after it and cuts off the 10 characters of
        /// the prefix and the closing quote, so TextView "L:" gives L:
        /// </summary>
        static string[] TrackRows(Android.Host.AndroidHost host)
        {
            var screen = host.Screen();
            int start = screen.IndexOf("\"TRACKS\"");
            if (start < 0) return new string[0];
            return screen.Substring(start).Split('\n')
                .Select(l => l.Trim())
                .Where(l => l.StartsWith("TextView \"") && l.EndsWith(":\""))
                .Select(l => l.Substring(10, l.Length - 11))
                .ToArray();
        }

        [Fact]
        public void TakeNumberOver32000IsRefusedWithADialogAndTheOldNumberComesBack()
        {
            var recorder = new SimulatedRecorder(12, "TL3");
            var take = recorder.AddTake("A1", "7");
            using (var host = App.Start(false, recorder))
            {
                OpenTakeList(host, "A1T7.WAV");
                host.Tap("A1T7.WAV");
                host.WaitForScreen("UnfocusableEditText \"7\"");

                // a take number above 32000 brings up a dialog instead of being sent
                host.Type("Take:", "32001");
                host.WaitForScreen("Maximum size is 32000.");
                host.Tap("OK");
                // after OK the field returns to the old number and the recorder still holds 7
                host.WaitForScreen("UnfocusableEditText \"7\"");
                Assert.Equal("7", recorder.Takes.Single(t => t.Handle == take).TakeNumber);

                host.Type("Take:", "32000");
                // 32000 itself is the limit and is sent with no dialog
                Assert.True(host.WaitFor(() => recorder.Takes.Single(t => t.Handle == take).TakeNumber == "32000", 10000));
                Assert.Empty(host.Dialogs);
            }
        }
    }
}
