/*
 * Starts the app with a single recorder in range and checks that the transport page opens first,
 * that it connects without a choice and that the take list tab replaces the transport page.
 */
using BluetoothLE.Simulation;
using Xunit;

namespace WingmanX.Tests
{
    public class StartTests
    {
        [Fact]
        public void AppOpensOnTransportConnectsTheOnlyRecorderAndSwitchesTabs()
        {
            using (var host = App.Start(false, new SimulatedRecorder(14, "M6")))
            {
                var screen = host.Screen();
                Assert.Contains("record_button", screen);
                // each tab is matched with its BottomBarTab prefix, and only the meter tab is
                // marked selected
                foreach (var tab in new[] { "menu_meter_mixer (selected)", "menu_take_list", "menu_sound_reports", "menu_about" })
                    Assert.Contains("BottomBarTab " + tab, screen);

                host.WaitForScreen("connection_button [connection_green]");
                Assert.True(host.Connected());

                host.Tap("menu_take_list");
                host.WaitForScreen("take_list_table");
                Assert.DoesNotContain("record_button", host.Screen());
            }
        }
    }
}
