/*
 * Drives the whole app on an Android host with simulated recorders in range, and checks how a user
 * picks, identifies, unlocks, releases and resumes a recorder. Each test reads the rendered screen
 * dump and the app's connection view model. The helpers read AppState.Instance inside host.Run, so
 * the values are taken on the app's side of the host. Connecting happens asynchronously, so every
 * test waits for the device list before tapping and then polls with WaitFor or WaitForScreen
 * instead of reading state right after an action.
 */
using Android.Bluetooth;
using Android.Graphics;
using Android.Widget;
using Android.Host;
using BluetoothLE.Simulation;
using WingmanX.Models;
using Xunit;

namespace WingmanX.Tests
{
    // connecting from the screens: the device list, identify, the password dialog, the connection button, pause/resume
    public class ConnectScreenTests
    {
        /// <summary>
        /// Row label of the recorder built as product 12, serial B2. Waiting for it tells a test
        /// that the device list has been drawn with that row; the A1 row is checked on its own
        /// where it matters.
        /// </summary>
        const string ListOfBoth = "device_list_item_label \"688 B2\"";

        /// <summary>
        /// Returns null while no DeviceInfo is set, so a comparison with a serial fails quietly
        /// instead of throwing before the link is up.
        /// </summary>
        static string ConnectedSerial(AndroidHost host) =>
            host.Run(() => AppState.Instance.ConnectionViewModel.DeviceInfo?.SerialNumber);

        static ConnectionStatus Status(AndroidHost host) =>
            host.Run(() => AppState.Instance.ConnectionViewModel.ConnectionStatus);

        /// <summary>
        /// Both conditions must hold within 15 s: a live link and the expected serial. On failure
        /// the message carries the screen dump.
        /// </summary>
        static void WaitForConnection(AndroidHost host, string serial) =>
            Assert.True(host.WaitFor(() => host.Connected() && ConnectedSerial(host) == serial, 15000), "not connected to " + serial + "\n" + host.Screen());

        [Fact]
        public void DeviceListShowsBothRecordersAndTheTappedOneConnects()
        {
            // With two recorders in range the test expects the list dialog rather than an
            // automatic connection; product 14 is listed as MixPre-6 and product 12 as 688.
            using (var host = App.Start(false, new SimulatedRecorder(14, "A1"), new SimulatedRecorder(12, "B2")))
            {
                host.WaitForScreen(ListOfBoth);
                Assert.Contains("dialog DeviceListDialog \"Devices Found\"", host.Screen());
                Assert.Contains("device_list_item_label \"MixPre-6 A1\"", host.Screen());

                host.Tap("688 B2");
                WaitForConnection(host, "B2");
                // A green connection button and a closed list together mark a completed connection
                // from a list tap.
                host.WaitForScreen("connection_button [connection_green]");
                Assert.DoesNotContain("Devices Found", host.Screen());
            }
        }

        [Fact]
        public void WrongPasswordIsAskedAgainAndTheRememberedOneIsUsedNextTime()
        {
            var locked = new SimulatedRecorder(12, "B2") { Password = "secret" };
            using (var host = App.Start(false, new SimulatedRecorder(14, "A1"), locked))
            {
                host.WaitForScreen(ListOfBoth);
                host.Tap("688 B2");
                host.WaitForScreen("remote_password_prompt_tv \"688 B2 requires a password to connect.\"");
                // The Remember switch starts checked, which is what lets the later reconnect go
                // through without a prompt.
                Assert.Contains("remote_password_remember_sw \"Remember Password\" (checked)", host.Screen());

                host.Type("remote_password_password_et", "wrong");
                host.Tap("Ok");
                // After a wrong password the same dialog comes back with its field focused, and
                // the status stays Authenticating, so the link was not dropped.
                host.WaitForScreen("EditText remote_password_password_et (focused)");   // asked again, the field emptied
                Assert.Contains("Password Required", host.Screen());
                Assert.Equal(ConnectionStatus.Authenticating, Status(host));

                host.Type("remote_password_password_et", "secret");
                host.Tap("Ok");
                WaitForConnection(host, "B2");
                Assert.DoesNotContain("Password Required", host.Screen());

                // the connection button lets go of it; connecting again uses the remembered hash without asking
                host.Tap("connection_button");
                // Waiting until the simulated recorder itself reports the link gone makes the next
                // tap start a fresh connection.
                host.WaitForScreen(ListOfBoth);
                Assert.True(host.WaitFor(() => !locked.IsConnected));
                host.Tap("688 B2");
                WaitForConnection(host, "B2");
                Assert.DoesNotContain("Password Required", host.Screen());
            }
        }

        [Fact]
        public void PasswordCancelReturnsToTheDeviceList()
        {
            var locked = new SimulatedRecorder(12, "B2") { Password = "secret" };
            using (var host = App.Start(false, new SimulatedRecorder(14, "A1"), locked))
            {
                host.WaitForScreen(ListOfBoth);
                host.Tap("688 B2");
                host.WaitForScreen("Password Required");

                host.Tap("Cancel");
                // Cancel has to both free the recorder and put the app back to Scanning, and the
                // list must come back with no progress bar left over.
                Assert.True(host.WaitFor(() => !locked.IsConnected && Status(host) == ConnectionStatus.Scanning));
                host.WaitForScreen(ListOfBoth);
                Assert.DoesNotContain("Password Required", host.Screen());
                Assert.DoesNotContain("ProgressBar", host.Screen());
            }
        }

        [Fact]
        public void IdentifyShowsTheMessageOnTheRecorderAndReturnsToTheList()
        {
            var first = new SimulatedRecorder(14, "A1");
            using (var host = App.Start(false, first, new SimulatedRecorder(12, "B2")))
            {
                host.WaitForScreen(ListOfBoth);
                host.Tap("device_list_item_button");   // the first row's ID button

                // Exactly one message is expected. The text is "Identifying from", "Wingman
                // Device:" and the phone adapter's Bluetooth name on three lines.
                Assert.True(host.WaitFor(() => first.Messages.Count == 1));
                var btName = host.Run(() => BluetoothAdapter.DefaultAdapter.Name);
                Assert.Equal("Identifying from\nWingman Device:\n" + btName, first.Messages[0]);
                // Identify connects only long enough to send the message, then lets go and scans
                // again.
                Assert.True(host.WaitFor(() => !first.IsConnected && Status(host) == ConnectionStatus.Scanning));
                host.WaitForScreen(ListOfBoth);
                // Only the dump text ahead of the first "activity " entry is checked, so no list
                // row may stay disabled and filtered once identify is over.
                Assert.DoesNotContain("(disabled, filtered)", host.Screen().Substring(0, host.Screen().IndexOf("activity ")));
                Assert.False(host.Connected());
            }
        }

        [Fact]
        public void ConnectionButtonListsTheLastRecorderFirstAndCloseStopsScanning()
        {
            using (var host = App.Start(false, new SimulatedRecorder(14, "A1"), new SimulatedRecorder(12, "B2")))
            {
                host.WaitForScreen(ListOfBoth);
                host.Tap("688 B2");
                WaitForConnection(host, "B2");

                host.Tap("connection_button");
                host.WaitForScreen(ListOfBoth);
                host.WaitForScreen("device_list_item_label \"MixPre-6 A1\"");
                Assert.True(host.WaitFor(() => Status(host) == ConnectionStatus.Scanning));
                var screen = host.Screen();
                // After a disconnect through the button, the last-used recorder comes first in the
                // list, drawn in green Rgb(0, 127, 0), while the other row stays black.
                Assert.True(screen.IndexOf("\"688 B2\"") < screen.IndexOf("\"MixPre-6 A1\""), screen);
                Assert.Equal(Color.Rgb(0, 127, 0).ToArgb(), host.Run(() => ((TextView)host.FindView("688 B2")).CurrentTextColor));
                Assert.Equal(Color.Black.ToArgb(), host.Run(() => ((TextView)host.FindView("MixPre-6 A1")).CurrentTextColor));

                // Close ends scanning: the status drops to NoDevice, and three quiet seconds show
                // that the list does not come back.
                host.Tap("Close");
                Assert.DoesNotContain("Devices Found", host.Screen());
                Assert.Equal(ConnectionStatus.NoDevice, Status(host));
                host.Wait(3000);   // no scan: the list does not come back and nothing connects
                Assert.DoesNotContain("Devices Found", host.Screen());
                Assert.Equal(ConnectionStatus.NoDevice, Status(host));
            }
        }

        [Fact]
        public void PauseClosesTheLinkAndResumeReconnectsTheLastRecorder()
        {
            var second = new SimulatedRecorder(12, "B2");
            using (var host = App.Start(false, new SimulatedRecorder(14, "A1"), second))
            {
                host.WaitForScreen(ListOfBoth);
                host.Tap("688 B2");
                WaitForConnection(host, "B2");

                // Pausing the activity closes the link. Resuming reconnects the same recorder
                // straight away, without showing the list.
                host.Pause();
                Assert.True(host.WaitFor(() => !second.IsConnected && Status(host) == ConnectionStatus.NoDevice));
                host.Resume();
                WaitForConnection(host, "B2");
                Assert.DoesNotContain("Devices Found", host.Screen());
            }
        }

        [Fact]
        public void UnsupportedRecorderGivesAToast()
        {
            // Product 5 is listed as 788T. Tapping it raises an "Unsupported Device" toast and
            // leaves the list open and nothing connected.
            using (var host = App.Start(false, new SimulatedRecorder(14, "A1"), new SimulatedRecorder(5, "C3")))
            {
                host.WaitForScreen("device_list_item_label \"788T C3\"");
                host.Tap("788T C3");
                Assert.True(host.WaitFor(() => host.Toasts.Contains("Unsupported Device")));
                Assert.False(host.Connected());
                Assert.Contains("Devices Found", host.Screen());
            }
        }

        [Fact]
        public void LocationPopupIsOfferedWithTheListUntilDontAskAgain()
        {
            using (var host = App.Start(false, new SimulatedRecorder(14, "A1"), new SimulatedRecorder(12, "B2")))
            {
                host.WaitForScreen(ListOfBoth);
                // Location is switched off and then a pause/resume cycle runs, so that the app
                // checks again on resume and offers the popup along with the list.
                host.LocationEnabled = false;
                host.Pause();
                host.Resume();
                host.WaitForScreen("Location Services required to scan for Bluetooth devices");

                // "Don't ask again" followed by Cancel must stop the popup, so the next resume
                // brings only the device list.
                host.Tap("Don't ask again");
                host.Tap("Cancel");
                Assert.DoesNotContain("Location Services", host.Screen());
                host.Pause();
                host.Resume();
                host.WaitForScreen(ListOfBoth);
                Assert.DoesNotContain("Location Services", host.Screen());
            }
        }
    }
}
