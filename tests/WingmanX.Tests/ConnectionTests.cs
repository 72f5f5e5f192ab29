/*
 * Runs the shared connection layer (AppState, DeviceConnection, CLinkDevice) without Android
 * views. Screens stands in for the native app, the device list and the password dialog, and
 * records what the layer asks of them. Start creates AppState on a UiThread, initialises the
 * connection and opens it. Tests then read the view models through ui.Run and ui.WaitFor, so reads
 * happen on that thread. Recorders come within reach through RecorderRange and are found by the
 * Droid adapter. Other tests feed the layer directly: one with a link that never answers, one with
 * a hand-raised discovery event.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using BluetoothLE.Core;
using BluetoothLE.Core.Events;
using BluetoothLE.Simulation;
using WingmanX.Models;
using WingmanX.ViewModels;
using Xunit;

namespace WingmanX.Tests
{
    public class ConnectionTests
    {
        // the screens' part, as plain as the shared layer needs it
        internal class Screens : INativeApp, IDeviceListViewModel, IRemotePasswordViewModel
        {
            /// <summary>
            /// Handed back for every serial by GetHashForSN; null by default.
            /// </summary>
            public byte[] RememberedHash;
            public byte[] TypedHash;
            public int PasswordAsked;
            /// <summary>
            /// One entry per OnConnectionComplete call, in call order, true for a connection made.
            /// </summary>
            public readonly List<bool> Completed = new List<bool>();

            public IList<DeviceInfo> AvailableDevices { get; set; }
            public IDeviceConnection DeviceConnection { get; set; }
            public bool DeviceListVisible { get; private set; }
            public event EventHandler DeviceListClosed;
            public void ShowDeviceList() => DeviceListVisible = true;
            public void OnConnectionComplete(bool connected) => Completed.Add(connected);
            public void RefreshUI() { }
            public void OnDeviceIdentificationComplete() { }
            public void RedrawUIOnRotate() { }
            public void ShowUnsupportedDeviceUI(DeviceInfo device, bool closeDeviceList) { }
            public void EnableAppNavigation(bool enable) { }
            public void ShowTransportPage() { }

            /// <summary>
            /// Answers at once with TypedHash and counts the prompt, so a password request never
            /// waits for a user; with no TypedHash set the callback gets null.
            /// </summary>
            public void ShowRemotePasswordUI(DeviceInfo device, Action<byte[]> onOk)
            {
                PasswordAsked++;
                onOk(TypedHash);
            }

            public void DismissRemotePasswordUI() { }
            public byte[] GetHashForSN(string sn) => RememberedHash;
            public void RedrawOnRotate() { }
        }

        /// <summary>
        /// Everything is built inside ui.Run, so the app is created and opened on the UiThread;
        /// without an adapter the Droid one is used, which finds the recorders in RecorderRange.
        /// </summary>
        static AppState Start(UiThread ui, Screens screens, IAdapter adapter = null)
        {
            return ui.Run(() =>
            {
                var app = AppState.Create(screens, adapter ?? new BluetoothLE.Droid.Adapter(), screens, ui, screens);
                app.InitConnection();
                app.OpenConnection(true);
                return app;
            });
        }

        /// <summary>
        /// SHA-1 of the UTF-8 bytes of a password; tests hand these to the layer as remembered or
        /// typed passwords.
        /// </summary>
        static byte[] Hash(string password) => SHA1.HashData(Encoding.UTF8.GetBytes(password));

        [Fact]
        public void OnlyRecorderConnectsByItselfAndItsSettingsReachTheViewModel()
        {
            using (var ui = new UiThread())
            {
                // Firmware 4 and 5 must come out as "4.05", with the minor number padded to two
                // digits.
                var recorder = new SimulatedRecorder(14, "A1234") { FirmwareMajor = 4, FirmwareMinor = 5 };
                RecorderRange.Add(recorder);
                var screens = new Screens();
                var app = Start(ui, screens);

                Assert.True(ui.WaitFor(() => app.ConnectionViewModel.ConnectionStatus == ConnectionStatus.Connected));
                var info = ui.Run(() => app.ConnectionViewModel.DeviceInfo);
                Assert.Equal(ProductID.MixPre6, info.ProductID);
                Assert.Equal("A1234", info.SerialNumber);
                Assert.Equal("4.05", info.DeviceFirmwareVersion);
                Assert.Equal("1.0.00", info.DongleFirmwareVersion);
                // A single recorder in range connects without any list tap, and the native app
                // hears of exactly one successful completion.
                Assert.Equal(new[] { true }, screens.Completed);
                // The first settings read carries the simulator's arms, 0x0033, into the user
                // settings view model.
                Assert.True(ui.WaitFor(() => app.UserSettingsViewModel.trackArms == 0x0033));

                var changed = 0;
                ui.Run(() => app.UserSettingsViewModel.TrackArmsChanged += (s, e) => changed++);
                // A setting changed on the recorder side must reach the view model and raise
                // TrackArmsChanged exactly once.
                recorder.SetSetting(SimulatedRecorder.SettingRecordTrackArms, 0x0013);
                Assert.True(ui.WaitFor(() => app.UserSettingsViewModel.trackArms == 0x0013 && changed == 1));
            }
        }

        [Fact]
        public void WrongRememberedPasswordIsRefusedAndTheTypedOneConnects()
        {
            using (var ui = new UiThread())
            {
                // The remembered hash is for "old", so the recorder refuses it; the layer must
                // then ask once and connect with the typed "secret".
                RecorderRange.Add(new SimulatedRecorder(12, "P688") { Password = "secret" });
                var screens = new Screens { RememberedHash = Hash("old"), TypedHash = Hash("secret") };
                var app = Start(ui, screens);

                Assert.True(ui.WaitFor(() => app.ConnectionViewModel.ConnectionStatus == ConnectionStatus.Connected));
                Assert.Equal(1, screens.PasswordAsked);
            }
        }

        [Fact]
        public void TakeListIsReadTakeByTake()
        {
            using (var ui = new UiThread())
            {
                var recorder = new SimulatedRecorder(12, "T688");
                recorder.AddTake("S1", "1");
                recorder.AddTake("S1", "2", "noisy");
                // AddTake returns the take's handle; this third take is the newest and the only
                // circled one.
                var newest = recorder.AddTake("S2", "1", circled: true);
                RecorderRange.Add(recorder);
                var app = Start(ui, new Screens());
                var complete = 0;
                // The handler is attached on the UI thread before waiting, so the first completed
                // update is counted.
                ui.Run(() => app.TakeListViewModel.TakeListUpdatesComplete += (s, e) => complete++);

                Assert.True(ui.WaitFor(() => complete > 0));
                var takes = app.TakeListViewModel.TakeList;
                // Three added takes give four entries, so the list holds one more take than was
                // added.
                Assert.Equal(4, ui.Run(() => takes.Count));
                var current = ui.Run(() => takes.CurrentTake());
                Assert.Equal(newest, current.TakeHandle);
                // The filename is built from scene and take number, here S2 and 1 to "S2T1.WAV".
                Assert.Equal(("S2", "1", true, "S2T1.WAV"), ui.Run(() => (current.Scene, current.TakeNumber, current.Circled, current.Filename)));
                // Index 2 holds the second added take, the one with notes.
                Assert.Equal(("S1", "noisy"), ui.Run(() => (takes.GetTakeByIndex(2).Scene, takes.GetTakeByIndex(2).Notes)));
                Assert.Equal(4, ui.Run(() => current.TrackNames.NumberPlaybackTracks));   // L, R, inputs 1 and 2 were armed
            }
        }

        // a link to a recorder that never answers
        class SilentLink : ITransmitPort, IReceivePort
        {
            public int Sent;
            public event EventHandler<WingmanX.Models.CLink.CLinkDataReceivedEventArgs> DataReceived;
            public byte[] TransmitBuffer => null;
            public void Send(byte[] data, int bytesToSend, bool throttleBuffers) => Sent++;
            public void Send() { }
            public void Dispose() { }
        }

        [Fact]
        public void UnansweredCommandBreaksTheConnection()
        {
            using (var ui = new UiThread())
            {
                var link = new SilentLink();
                var broken = 0;
                ui.Run(() =>
                {
                    // The UiThread serves as action invoker and a Screens as password view model.
                    // Setting both ports starts the device talking over the silent link.
                    var device = new WingmanX.Models.CLink.CLinkDevice(ui, new Screens());
                    device.BreakConnection += (s, e) => broken++;
                    device.DeviceInfo = new DeviceInfo(Guid.NewGuid(), "rec");
                    device.TransmitPort = link;
                    device.ReceivePort = link;
                });

                // Within 8 s the unanswered first command must raise BreakConnection exactly once.
                Assert.True(ui.WaitFor(() => broken == 1, 8000));
                Assert.Equal(1, link.Sent);   // the other commands wait for the answer that never came
            }
        }

        [Fact]
        public void RecorderOutOfRangeDisconnectsAndScanningStartsAgain()
        {
            using (var ui = new UiThread())
            {
                var recorder = new SimulatedRecorder(10, "S664");
                RecorderRange.Add(recorder);
                var app = Start(ui, new Screens());
                Assert.True(ui.WaitFor(() => app.ConnectionViewModel.ConnectionStatus == ConnectionStatus.Connected));

                var statuses = new List<ConnectionStatus>();
                ui.Run(() => app.ConnectionViewModel.ConnectionStatusChanged += (s, e) => statuses.Add(e.ConnectionStatus));
                // Taking the recorder out of range must first report NoDevice, then Scanning, with
                // DeviceInfo cleared along the way.
                RecorderRange.Remove(recorder);

                Assert.True(ui.WaitFor(() => statuses.Contains(ConnectionStatus.Scanning)));
                Assert.Equal(ConnectionStatus.NoDevice, statuses[0]);
                Assert.Null(ui.Run(() => app.ConnectionViewModel.DeviceInfo));
            }
        }

        // a device in range that is not a recorder of this app's kind
        class OtherDevice : IDevice
        {
            public Guid Id { get; } = Guid.NewGuid();
            public string Name => "other";
            public event EventHandler<ServiceDiscoveredEventArgs> ServiceDiscovered;
            public void DiscoverServices() { }
            public void Disconnect() { }
        }

        [Fact]
        public void AdvertWithShortDeviceInfoIsNotListed()
        {
            using (var ui = new UiThread())
            {
                var adapter = new BluetoothLE.Droid.Adapter();
                var screens = new Screens();
                Start(ui, screens, adapter);
                // The adapter's private backing field of DeviceDiscovered is read by reflection so
                // the test can raise the event itself. Start has subscribed the layer by then.
                var discovered = (EventHandler<DeviceDiscoveredEventArgs>)typeof(BluetoothLE.Droid.Adapter)
                    .GetField("DeviceDiscovered", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(adapter);
                // Only two bytes of service data under "180a", the Device Information service's
                // 16-bit UUID, which the test treats as too short to list.
                var advert = new Advertisement(new Dictionary<string, byte[]> { { "180a", new byte[] { 14, 4 } } });

                ui.Run(() => discovered(adapter, new DeviceDiscoveredEventArgs { Device = new OtherDevice(), AdvertisementData = advert }));
                Assert.Empty(ui.Run(() => screens.AvailableDevices));
            }
        }

        [Fact]
        public void PickingASecondUnseenRecorderWhileWaitingForTheFirstTimesOutForTheSecond()
        {
            using (var ui = new UiThread())
            {
                var screens = new Screens();
                Start(ui, screens);
                // Neither device is ever in range, so both connection attempts can only end by
                // timing out.
                var first = new DeviceInfo(Guid.NewGuid(), "gone 1") { ProductID = ProductID.MixPre6 };
                var second = new DeviceInfo(Guid.NewGuid(), "gone 2") { ProductID = ProductID.MixPre6 };

                ui.Run(() => DeviceConnection.Instance.ConnectToDevice(first));
                Thread.Sleep(1500);
                // The second pick comes 1.5 s after the first, while the first is still waiting.
                ui.Run(() => DeviceConnection.Instance.ConnectToDevice(second));
                Thread.Sleep(2300);
                // 3.8 s after the first pick and 2.3 s after the second nothing has completed, so
                // the second pick replaced the first wait instead of letting it report.
                Assert.Empty(ui.Run(() => screens.Completed));   // the first wait gave way to the second

                Assert.True(ui.WaitFor(() => screens.Completed.Count > 0, 5000));
                // The second wait then ends with exactly one failed completion, never two.
                Assert.Equal(new[] { false }, ui.Run(() => screens.Completed));
            }
        }
    }
}
