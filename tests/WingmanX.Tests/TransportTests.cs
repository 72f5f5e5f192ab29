/*
 * Tests the transport page against a simulated recorder: record, stop and false take through the
 * buttons, the dialogs that refuse them, and the timecode and frame rate labels that follow
 * recorder settings. Most tests wait for the connection, act on the screen and then wait both on
 * the recorder state and on the screen text. The first test checks the Timer used for blinking on
 * its own, on a UiThread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using BluetoothLE.Simulation;
using WingmanX.Models;
using Xunit;

namespace WingmanX.Tests
{
    // the transport page (TransportFragment) driven through MainActivity in the host, against a simulated recorder
    public class TransportTests
    {
        [Fact]
        public void BlinkTimerStoppedAndStartedWithinAnIntervalTicksOncePerInterval()
        {
            using (var ui = new UiThread())
            {
                var clock = Stopwatch.StartNew();
                var ticks = new List<long>();
                // each tick records the time since the start, so the gaps between ticks can be
                // checked
                var timer = new WingmanX.Models.Timers.Timer(TimeSpan.FromMilliseconds(200), () => ticks.Add(clock.ElapsedMilliseconds));
                // stop and restart run inside the same UI call, well within one interval
                ui.Run(() => { timer.Start(); timer.Stop(); timer.Start(); });
                Assert.True(ui.WaitFor(() => ticks.Count >= 4, 5000));
                ui.Run(() => timer.Stop());
                // with gaps of at least 100 ms against a 200 ms interval, two timers running at
                // once would show as ticks too close together
                Assert.All(ui.Run(() => ticks.Zip(ticks.Skip(1), (a, b) => b - a).ToList()), gap => Assert.True(gap >= 100, gap + " ms between ticks"));
            }
        }

        [Fact]
        public void RecordAndStopFromTheTransportPage()
        {
            var recorder = new SimulatedRecorder(12, "T1");
            recorder.AddTake("S1", "1");
            using (var host = App.Start(false, recorder))
            {
                host.WaitForScreen("connection_button [connection_green]");
                // the app must know the armed tracks before record is tapped; with none armed it
                // refuses to record
                Assert.True(host.WaitFor(() => AppState.Instance.UserSettingsViewModel.trackArms != 0, 10000));

                host.Tap("record_button");
                Assert.True(host.WaitFor(() => recorder.TransportStatus == SimulatedRecorder.TransportRecord, 10000));
                // the record button turns red and the timecode block takes its recording
                // background
                host.WaitForScreen("record_button [btn_rec_red]");
                Assert.Contains("timecodeBlockLayout bg=bg_timecodeblock_recording", host.Screen());

                host.Tap("stop_button");
                Assert.True(host.WaitFor(() => recorder.TransportStatus == SimulatedRecorder.TransportStop, 10000));
                host.WaitForScreen("stop_button [stop_on]");
                // stopping leaves a new take next to the one added before the start
                Assert.Equal(2, recorder.Takes.Count);
                Assert.Contains("record_button [btn_rec_fat]", host.Screen());
            }
        }

        [Fact]
        public void FalseTakeAsksFirstAndDeleteRemovesTheLastTake()
        {
            var recorder = new SimulatedRecorder(14, "F1");
            recorder.AddTake("S1", "1");
            var last = recorder.AddTake("S1", "2");
            using (var host = App.Start(false, recorder))
            {
                host.WaitForScreen("connection_button [connection_green]");
                // the false take acts on the current take, so the test waits until the app holds
                // the last one
                Assert.True(host.WaitFor(() => AppState.Instance.TakeListViewModel.TakeList.CurrentTake().TakeHandle == last, 10000));

                host.Tap("false_button");
                host.WaitForScreen("Delete last recording?");   // a MixPre says recording, not take
                host.Tap("Cancel");
                // the pause leaves time for a delete to reach the recorder if Cancel had not
                // stopped it
                host.Wait(300);
                Assert.Equal(2, recorder.Takes.Count);

                host.Tap("false_button");
                host.WaitForScreen("Delete last recording?");
                host.Tap("Delete");
                Assert.True(host.WaitFor(() => recorder.Takes.Count == 1, 10000));
                // only the last take is removed, take 1 is kept
                Assert.Equal("1", recorder.Takes[0].TakeNumber);

                recorder.Record();
                // the app must follow a recording it did not start
                host.WaitForScreen("record_button [btn_rec_red]");   // started on the recorder itself
                host.Tap("false_button");
                host.WaitForScreen("Undo is not allowed during recording");
                host.Tap("OK");
                // the take being recorded was added, and the refused undo deleted none
                Assert.Equal(2, recorder.Takes.Count);
            }
        }

        [Fact]
        public void RecordIsRefusedWithADialogWithoutArmedTracksOrWithFullMedia()
        {
            var recorder = new SimulatedRecorder(14, "R1");
            recorder.SetSetting(SimulatedRecorder.SettingRecordTrackArms, 0);
            using (var host = App.Start(false, recorder))
            {
                host.WaitForScreen("connection_button [connection_green]");

                host.Tap("record_button");
                host.WaitForScreen("You cannot record if no tracks are armed or no media is available.");
                host.Tap("OK");
                Assert.Equal(SimulatedRecorder.TransportStop, recorder.TransportStatus);

                recorder.SetSetting(SimulatedRecorder.SettingRecordTrackArms, 0x0003);
                recorder.SetMedia(SimulatedRecorder.DriveSD, SimulatedRecorder.MediaFull);
                // the wait makes sure the app holds the new arms, so the next refusal comes from
                // the full media alone
                Assert.True(host.WaitFor(() => AppState.Instance.UserSettingsViewModel.trackArms == 0x0003, 10000));
                host.Tap("record_button");
                host.WaitForScreen("Media is full.");
                host.Tap("OK");
                Assert.Equal(SimulatedRecorder.TransportStop, recorder.TransportStatus);
                // neither refused attempt left a take behind
                Assert.Empty(recorder.Takes);
            }
        }

        [Fact]
        public void TimecodeAndFrameRateLabelsFollowTheRecorder()
        {
            var recorder = new SimulatedRecorder(12, "C1");
            using (var host = App.Start(false, recorder))
            {
                host.WaitForScreen("frame_rate_label \"30 ND\"");   // a 6-series shows its frame rate
                var timecode = new Regex("time_code_label \"(\\d\\d:\\d\\d:\\d\\d:\\d\\d)\"");
                // the timecode must be running from the recorder, not left at zeros
                Assert.True(host.WaitFor(() => timecode.IsMatch(host.Screen()) && timecode.Match(host.Screen()).Groups[1].Value != "00:00:00:00", 10000));

                recorder.SetSetting(SimulatedRecorder.SettingTimecodeFrameRate, 4);
                // a frame rate change on the recorder is shown without reconnecting
                host.WaitForScreen("frame_rate_label \"29.97 DF\"");

                recorder.SetSetting(SimulatedRecorder.SettingTimecodeMode, 0);
                // turning the timecode mode off shows dashes in place of the timecode
                host.WaitForScreen("time_code_label \"--:--:--:--\"");
            }
        }
    }
}
