/*
 * Drives the app's meter strips on an Android host against one simulated recorder, and checks what
 * they show and what tapping them does to the recorder. Strips walks the window's view tree to
 * find every ChannelStrip. Strip, Page and Mask then pick one strip by meter type and index, list
 * the shown short labels, or find the black rectangle drawn over a strip's unlit ticks in the last
 * frame. Recorder sets the arms and take number before the app starts, and Arms reads the
 * recorder's own copy back, so arming checks look at what reached the recorder, not at the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Host;
using Android.Views;
using BluetoothLE.Simulation;
using WingmanX.Droid.Meters;
using WingmanX.Models;
using WingmanX.Models.CLink;
using WingmanX.Models.Meters;
using Xunit;

namespace WingmanX.Tests
{
    public class MetersTests
    {
        const int Track1 = 2;   // the recorder's track of input 1 (0, 1 = L, R)

        /// <summary>
        /// Depth-first, in child order; a ChannelStrip is returned without looking inside it.
        /// </summary>
        static IEnumerable<ChannelStrip> Strips(View v)
        {
            if (v is ChannelStrip c) yield return c;
            else if (v is ViewGroup g)
                for (int i = 0; i < g.ChildCount; i++)
                    foreach (var s in Strips(g.GetChildAt(i))) yield return s;
        }

        /// <summary>
        /// Only valid strips count; null when none matches yet, which is why callers use ?. while
        /// waiting.
        /// </summary>
        static ChannelStrip Strip(AndroidHost host, MeterType type, int index) =>
            Strips(host.Activity.Window.DecorView).FirstOrDefault(s => s.isValid && s.Meter?.Type == type && s.Meter.index == index);

        // the short labels of the strips shown, in order
        static string Page(AndroidHost host) =>
            host.Run(() => string.Join(",", Strips(host.Activity.Window.DecorView).Where(s => s.isValid).Select(s => s.Meter.ShortLabel)));

        // the black rectangle that a strip draws over its unlit ticks, from the last frame
        static Canvas.Op Mask(AndroidHost host, ChannelStrip strip)
        {
            // Draw ops are matched against the strip's window position: a black DrawRect inside
            // the strip's width and below its top. The default op, whose Name is null, comes back
            // when none is found.
            var at = new int[2];
            strip.GetLocationInWindow(at);
            return host.LastFrame.Ops.FirstOrDefault(o => o.Name == "DrawRect" && o.Color == Color.Black
                && o.Left >= at[0] && o.Right <= at[0] + strip.Width && o.Top >= at[1]);
        }

        /// <summary>
        /// Arms start at 0x0003 unless given, the value the arming tests add to.
        /// </summary>
        static SimulatedRecorder Recorder(int productId, ushort arms = 0x0003)
        {
            var recorder = new SimulatedRecorder(productId, "M1");
            recorder.SetSetting(SimulatedRecorder.SettingRecordTrackArms, arms);
            recorder.SetTakeParameter(recorder.NextTake.Handle, SimulatedRecorder.TakeTakeNumber, "7");   // no other "1" on the screen
            return recorder;
        }

        static ushort Arms(SimulatedRecorder recorder) => recorder.GetSetting(SimulatedRecorder.SettingRecordTrackArms);

        [Fact]
        public void InputLevelLightsTheFirstInputStripAndTappingItsArmBoxArmsTheTrack()
        {
            var recorder = Recorder(14);
            recorder.SetInputLevel(1, -6);   // 6 ticks down from 0 dBFS (a MixPre): 45 of 51 ticks lit
            using (var host = App.Start(true, recorder))
            {
                host.WaitForScreen("connection_button [connection_green]");
                // A -6 dB input is expected to show as VU 6 on the first input strip.
                Assert.True(host.WaitFor(() => host.Run(() => Strip(host, MeterType.InputMeters, 0)?.Meter.VU == 6), 15000), host.Screen());

                // lit ticks: the part of the tick column that input 1's mask leaves open, against input 3 (silent, all masked)
                Assert.True(host.WaitFor(() => host.Run(() =>
                {
                    var lit = Mask(host, Strip(host, MeterType.InputMeters, 0));
                    var dark = Mask(host, Strip(host, MeterType.InputMeters, 2));
                    // The silent strip's mask covers the whole tick column, so its height is the
                    // column height. For example, a 510 px column whose lit-mask bottom sits 450
                    // px above the column bottom gives 450 / 510 * 51 = 45 lit ticks, within one
                    // tick of the target.
                    return lit.Name != null && dark.Name != null
                        && Math.Abs((dark.Bottom - lit.Bottom) / (dark.Bottom - dark.Top) * 51 - 45) < 1;
                }), 15000));

                // Tapping the strip labelled "1" must add 0x0010 to the recorder's arms, and the
                // strip then shows itself armed.
                host.Tap("1");
                Assert.True(host.WaitFor(() => Arms(recorder) == 0x0013, 10000), "arms " + Arms(recorder).ToString("x4"));
                Assert.True(host.WaitFor(() => host.Run(() => Strip(host, MeterType.InputMeters, 0).Meter.Armed)));
            }
        }

        [Fact]
        public void PhoneArmsATrackOnTheMetersPageAndADisconnectBringsBackTheTransportPage()
        {
            var recorder = Recorder(14);
            using (var host = App.Start(false, recorder))
            {
                host.WaitForScreen("connection_button [connection_green]", 15000);
                // The wait requires an armable strip "3" that sits on the meters page, so the tap
                // below finds a strip that could arm.
                Assert.True(host.WaitFor(() => host.Run(() => Strips(host.Activity.Window.DecorView).Any(s => s.isValid && s.Meter.ShortLabel == "3"
                    && s.userAllowedToArm && ((View)s.Parent).Id == WingmanX.Droid.Resource.Id.meters_page)), 15000));
                host.Tap("3");   // the transport page's meters do not arm on a phone
                host.Wait(1000);
                // One second after the tap the recorder's arms are still 0x0003.
                Assert.Equal(0x0003, Arms(recorder));

                // A 400 px left swipe on the background brings the meters page, which has no
                // record button.
                host.Swipe("background", -400, 0);
                host.WaitForScreen("MetersBlock meters_page");
                Assert.DoesNotContain("record_button", host.Screen());
                host.Tap("3");
                // On the meters page the same tap arms input 3, adding 0x0040.
                Assert.True(host.WaitFor(() => Arms(recorder) == 0x0043, 10000), "arms " + Arms(recorder).ToString("x4"));

                // Taking the recorder out of range disconnects it, and the transport page with its
                // record button comes back in place of the meters page.
                RecorderRange.Remove(recorder);
                host.WaitForScreen("record_button");
                Assert.DoesNotContain("meters_page", host.Screen());
            }
        }

        [Theory]
        [InlineData(12, false, 3, 14)]   // MIX688: tracks and inputs, tracks and returns, outputs
        [InlineData(13, false, 2, 5)]    // MixPre-3: outputs and inputs, outputs and aux
        [InlineData(14, true, 1, 14)]    // MixPre-6 in music mode: one page
        public void SwipesPageThroughTheModelsMeterPages(int productId, bool music, int pages, int firstPageStrips)
        {
            var recorder = Recorder(productId);
            if (music) recorder.SetMode(SimulatedRecorder.ModeMusic);
            using (var host = App.Start(true, recorder))
            {
                host.WaitForScreen("connection_button [connection_green]");
                // Waits for the model's first page, counted by its strip labels.
                Assert.True(host.WaitFor(() => Page(host).Split(',').Length == firstPageStrips, 15000), Page(host));
                var seen = new List<string> { Page(host) };
                for (int i = 1; i < pages; i++)
                {
                    host.Swipe("metersBlock", true);
                    // Each forward swipe must show a page not seen before.
                    Assert.DoesNotContain(Page(host), seen);
                    seen.Add(Page(host));
                    // return meters come in stereo pairs: the even one linked to its right, the odd one to its left
                    Assert.All(host.Run(() => Strips(host.Activity.Window.DecorView).Where(s => s.isValid && s.Meter.Type == MeterType.ReternMeters).ToList()),
                        s => Assert.Equal((s.Meter.index % 2 == 1, s.Meter.index % 2 == 0), (s.Meter.LinkedLeft, s.Meter.LinkedRight)));
                }
                // One more forward swipe from the last page wraps to the first, and a backward
                // swipe from the first goes to the last.
                host.Swipe("metersBlock", true);
                Assert.Equal(seen[0], Page(host));
                host.Swipe("metersBlock", false);
                Assert.Equal(seen[pages - 1], Page(host));
            }
        }

        [Fact]
        public void ArmingALinkedInputArmsItsPairAndIsRefusedWhileRecordingOrWhenIsosAreNotArmable()
        {
            var recorder = Recorder(14);
            recorder.SetChannelLinking(0, 0x0002, 0);   // inputs 3 and 4
            using (var host = App.Start(true, recorder))
            {
                host.WaitForScreen("connection_button [connection_green]");
                // Linking must show on both strips before tapping: input 3 linked to its right,
                // input 4 to its left.
                Assert.True(host.WaitFor(() => host.Run(() => Strip(host, MeterType.InputMeters, 2)?.Meter.LinkedRight == true
                    && Strip(host, MeterType.InputMeters, 3).Meter.LinkedLeft), 15000));

                host.Tap("3");
                // Tapping a linked input arms both: 0x0040 for input 3, as on the meters page,
                // plus 0x0080 for its pair.
                Assert.True(host.WaitFor(() => Arms(recorder) == 0x00C3, 10000), "arms " + Arms(recorder).ToString("x4"));

                // While recording, input 5 must refuse arming, and a tap leaves the arms
                // unchanged.
                Assert.Equal(SimulatedRecorder.ErrorNone, recorder.Record());
                Assert.True(host.WaitFor(() => host.Run(() => !Strip(host, MeterType.InputMeters, 4).userAllowedToArm), 10000));
                host.Tap("5");
                host.Wait(1000);
                Assert.Equal(0x00C3, Arms(recorder));
                recorder.Stop();

                recorder.SetMode(recorder.Mode, recordOptions: 0x10);   // L/R disarmable, ISOs not armable
                // Waits until the new record options reach the view model before checking the
                // strips.
                Assert.True(host.WaitFor(() => host.Run(() => AppState.Instance.UserSettingsViewModel.RecordFeaturesEnabled) == (ModeEnabledRecordOptions)0x10, 10000));
                Assert.True(host.WaitFor(() => host.Run(() => Strip(host, MeterType.OutputMeters, 0).userAllowedToArm
                    && !Strip(host, MeterType.InputMeters, 4).userAllowedToArm), 10000));
                // With ISOs not armable the tap on 5 does nothing, while L can still be disarmed,
                // clearing 0x0001 to leave 0x00C2.
                host.Tap("5");
                host.Tap("L");
                Assert.True(host.WaitFor(() => Arms(recorder) == 0x00C2, 10000), "arms " + Arms(recorder).ToString("x4"));
            }
        }

        [Fact]
        public void TrackNameEditsReachTheNextTakeOnlyWhenTheModeAllowsIt()
        {
            var recorder = Recorder(14);
            recorder.SetTakeParameter(recorder.NextTake.Handle, SimulatedRecorder.TakeTrackName, "Boom", Track1);
            recorder.SetMode(recorder.Mode, channelOptions: 0xFB);   // track names not editable
            using (var host = App.Start(true, recorder))
            {
                // Track names are shown with a leading space.
                host.WaitForScreen(" Boom", 15000);
                Assert.True(host.WaitFor(() => host.Run(() => AppState.Instance.UserSettingsViewModel.ChannelFeaturesEnabled) == (ModeEnabledChannelOptions)0xFB, 10000));
                Assert.True(host.WaitFor(() => host.Run(() => !Strip(host, MeterType.InputMeters, 0).userAllowedToNameTrack), 10000));
                // While the mode forbids naming, a tap on the name opens no edit field.
                host.Tap("Boom");
                Assert.DoesNotContain("TrackEditField", host.Screen());

                recorder.SetMode(recorder.Mode, channelOptions: 0xFF);
                Assert.True(host.WaitFor(() => host.Run(() => Strip(host, MeterType.InputMeters, 0).userAllowedToNameTrack), 10000));
                host.Tap("Boom");
                host.WaitForScreen("TrackEditField");
                // Back closes the editor and sends nothing.
                host.Back();
                Assert.DoesNotContain("TrackEditField", host.Screen());

                host.Tap("Boom");
                // The typed name must reach the recorder's next take for this track, and the strip
                // then shows it with the editor closed.
                host.Type("Boom", "Lav");
                Assert.True(host.WaitFor(() => recorder.NextTake.TrackNames[Track1] == "Lav", 10000));
                host.WaitForScreen("VerticalTextView \" Lav\"");
                Assert.DoesNotContain("TrackEditField", host.Screen());
            }
        }
    }
}
