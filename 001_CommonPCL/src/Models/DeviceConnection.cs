/*
 * Manages a Bluetooth LE link to one device: it scans for adverts carrying a given service, keeps
 * a dictionary of discovered devices plus a list for the device-list view model, and drops entries
 * whose adverts go stale. It connects when the user picks a device, when exactly one device is
 * found after the startup scan, or when the last device reappears. A connection proceeds from
 * ConnectToDevice through the adapter's connected event, service discovery and characteristic
 * discovery to CompleteConnection, which hands both ports to the IConnectable. Create, then
 * InitConnection, must run before OpenConnection, since the scan path uses ConnectionViewModel
 * without a null check.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using BluetoothLE.Core;
using BluetoothLE.Core.Events;

using WingmanX.ViewModels;

namespace WingmanX.Models
{
    /// <summary>
    /// Singleton: the constructor is private and Create hands out the single instance.
    /// </summary>
    public class DeviceConnection : IDeviceConnection
    {
        private const String SDServiceUuid = "91a7b1c3-f9d5-4679-9d26-e134067591fb";
        private const String DeviceInfoServiceUuid = "180a";
        private const String FullDeviceInfoServiceUuid = "0000180a-0000-1000-8000-00805f9b34fb";
        private const String SDCharacteristicCLinkInUuid = "e66f3aa8-e06b-4b7d-a77e-3aa08ebb3f7f";
        private const String SDCharacteristicCLinkOutUuid = "5049f187-3415-4e2d-bad5-00be79793d27";
        private const String FirmwareRevisionUuid = "2a26";
        private const String FullFirmwareRevisionUuid = "00002a26-0000-1000-8000-00805f9b34fb";
        /// <summary>
        /// Two seconds after a scan starts during the initial phase, OnScanTimeoutElapsed decides
        /// between auto-connecting and showing the list.
        /// </summary>
        private readonly TimeSpan StartupScanTimeout = TimeSpan.FromSeconds(2);
        /// <summary>
        /// A device whose LastSeen is older than this at a stale check is removed; checks are
        /// scheduled 1.8 + 1 = 2.8 s after being armed.
        /// </summary>
        private readonly TimeSpan AdvertStaleAfterDuration = TimeSpan.FromSeconds(1.8);
        /// <summary>
        /// Extra grace for a recently disconnected device: its first stale check comes after 1.8 +
        /// 10 = 11.8 s.
        /// </summary>
        private readonly TimeSpan DisconnectedListRetainDuration = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Set by IdentifyDevice; the next ScanForDevices skips the list rebuild once, reports
        /// identification complete and clears it.
        /// </summary>
        private bool DidIdentify = false;
        private IAdapter BTAdapter;
        private IDeviceListViewModel DeviceListViewModel;
        private IConnectionViewModel ConnectionViewModel;
        private IConnectable Connectable;
        /// <summary>
        /// Token source of the current WaitForMissingDevice; each wait replaces it, and the wait
        /// clears it on exit only if it is still its own.
        /// </summary>
        private CancellationTokenSource MissingDeviceFoundCancelationToken;
        private bool missingDeviceWaitPeriodTimedOut = false;
        public DeviceInfo LastDevice { get; private set; }
        private DeviceInfo DeviceInfo { get; set; }
        public bool AutoConnect { get; set; } = true;
        public bool AutoScan { get; set; } = true;
        /// <summary>
        /// True from OnDeviceConnected until a disconnect or failure clears DeviceInfo, so it is
        /// already true while services are still being discovered.
        /// </summary>
        bool IsConnected => DeviceInfo != null;
        /// <summary>
        /// Cleared only in OnScanTimeoutElapsed while scanning, so each scan started before then
        /// arms another startup timer.
        /// </summary>
        bool InitialScan = true;
        private Dictionary<Guid, DeviceInfo> DiscoveredDevices = new Dictionary<Guid, DeviceInfo>();
        /// <summary>
        /// Devices that disconnected: re-shown on the next scan and given the longer stale window
        /// once, after which they are removed here.
        /// </summary>
        private Dictionary<Guid, DeviceInfo> DisconnectedDevices = new Dictionary<Guid, DeviceInfo>();
        ITransmitPort TransmitPort;
        IReceivePort ReceivePort;
        /// <summary>
        /// Device connected to only for identification; such a connection does not update
        /// LastDevice.
        /// </summary>
        DeviceInfo DeviceToID;
        /// <summary>
        /// Device the user picked that the adapter has not seen yet; OnDeviceDiscovered connects
        /// when a matching advert arrives.
        /// </summary>
        DeviceInfo DeviceToConnectTo;
        public static DeviceConnection Instance { get; private set; }
        DateTime? ScanForDeviceToConnectToStarted;
        /// <summary>
        /// Set by CancelMissingDeviceTimeout to end a pending WaitForMissingDevice early.
        /// </summary>
        ManualResetEventSlim FoundMissingDeviceEvent = new ManualResetEventSlim(false);

        /// <summary>
        /// Registers this instance with the view model and subscribes to every adapter event this
        /// class reacts to.
        /// </summary>
        private DeviceConnection(IAdapter adapter, IDeviceListViewModel deviceListViewModel)
        {
            if (adapter == null) throw new ArgumentNullException(nameof(adapter));
            if (deviceListViewModel == null) throw new ArgumentNullException(nameof(deviceListViewModel));
            BTAdapter = adapter;
            DeviceListViewModel = deviceListViewModel;
            DeviceListViewModel.DeviceConnection = this;
            DeviceListViewModel.DeviceListClosed += OnDeviceListClosed;
            BTAdapter.DeviceDiscovered += OnDeviceDiscovered;
            BTAdapter.DeviceConnected += OnDeviceConnected;
            BTAdapter.DeviceFailedToConnect += OnDeviceFailedToConnect;
            BTAdapter.DeviceDisconnected += OnDeviceDisconnected;
            BTAdapter.AdapterEnabledChanged += OnAdapterStateChanged;
        }

        /// <summary>
        /// Only the first call builds the instance; later calls return it and ignore their
        /// arguments, nulls included.
        /// </summary>
        public static DeviceConnection Create(IAdapter adapter, IDeviceListViewModel deviceListViewModel)
        {
            if (Instance == null) Instance = new DeviceConnection(adapter, deviceListViewModel);
            return Instance;
        }

        private void OnAdapterStateChanged(object sender, EventArgs e)
        {
            // Enabling reopens with the current AutoConnect; disabling only changes the status and
            // leaves the device list as it is.
            if (BTAdapter.IsEnabled) OpenConnection(AutoConnect);
            else if (ConnectionViewModel != null) ConnectionViewModel.ConnectionStatus = ConnectionStatus.NoDevice;
        }

        /// <summary>
        /// Acts as a toggle: if a device is connected, this disconnects it instead, and AutoScan
        /// then decides whether scanning resumes.
        /// </summary>
        public void OpenConnection(bool autoConnect)
        {
            AutoConnect = autoConnect;
            if (BTAdapter.IsEnabled)
            {
                if (!IsConnected)
                {
                    // if we have no last device, then always autoconnect
                    AutoConnect = (LastDevice == null) | autoConnect;
                    ConnectionViewModel.ConnectionStatus = ConnectionStatus.NoDevice;
                    ScanForDevices();
                }
                else DisconnectDevice(AutoScan);
            }
            else // bluetooth disabled, just show the disconnected devices.
            {
                // With the adapter off, the discovered devices are dropped; ScanForDevices below
                // refills them from DisconnectedDevices and still asks the adapter to scan.
                DiscoveredDevices = new Dictionary<Guid, DeviceInfo>();
                ResetViewModelList(DisconnectedDevices.Count, false);
                DeviceListViewModel.RefreshUI();
                ScanForDevices();
            }
        }

        /// <summary>
        /// Each call adds another BreakConnection subscription to the connectable it is given.
        /// </summary>
        public void InitConnection(IConnectionViewModel connectionViewModel, IConnectable connectable)
        {
            if (connectionViewModel == null) throw new ArgumentNullException(nameof(connectionViewModel));
            if (connectable == null) throw new ArgumentNullException(nameof(connectable));
            ConnectionViewModel = connectionViewModel;
            ConnectionViewModel.ConnectionStatus = ConnectionStatus.NoDevice;
            Connectable = connectable;
            Connectable.BreakConnection += OnBreakConnection;
        }

        private void ScanForDevices()
        {
            // Does nothing while connected.
            if (IsConnected == false)
            {
                // The rebuild is skipped while identifying, and right after an identify
                // connection, so the list the user is looking at stays as it is.
                if (DeviceToID == null && !DidIdentify)
                {
                    DiscoveredDevices = new Dictionary<Guid, DeviceInfo>();
                    ResetViewModelList(DisconnectedDevices.Count, false);
                    foreach (var disconnected in DisconnectedDevices.Values)
                    {
                        // Recently disconnected devices go back into DiscoveredDevices so they
                        // stay listed; their stale timers then use the longer window.
                        DiscoveredDevices[disconnected.BTDeviceID] = disconnected;
                        AddToViewModelList(disconnected, false);
                    }
                    if (DisconnectedDevices.Count > 0) DeviceListViewModel.RefreshUI();
                }
                if (DidIdentify) DeviceListViewModel.OnDeviceIdentificationComplete();
                DidIdentify = false;
                if (DeviceListViewModel.AvailableDevices != null)
                    foreach (var device in DeviceListViewModel.AvailableDevices) StartTimeout(device.BTDeviceID, true);
                ConnectionViewModel.ConnectionStatus = ConnectionStatus.Scanning;
                if (!BTAdapter.IsScanning) BTAdapter.StartScanningForDevices(new[] { SDServiceUuid });
                if (!AutoConnect && !DeviceListViewModel.DeviceListVisible) DeviceListViewModel.ShowDeviceList();
                if (InitialScan) StartScanTimeout();
            }
        }

        /// <summary>
        /// Fire-and-forget with no cancellation; OnScanTimeoutElapsed ignores the timer if scanning
        /// has stopped in the meantime.
        /// </summary>
        private async void StartScanTimeout()
        {
            await Task.Delay(StartupScanTimeout);
            OnScanTimeoutElapsed();
        }

        public void ConnectToDevice(DeviceInfo info)
        {
            // Sets the found event first, so an earlier missing-device wait ends without reporting
            // a timeout.
            CancelMissingDeviceTimeout();
            if (info.IsSupported)
            {
                BTAdapter.ConnectionTimeout = TimeSpan.FromSeconds(1);
                // SingleOrDefault throws if the adapter lists the same id more than once.
                var found = BTAdapter.DiscoveredDevices.Where(d => d.Id.Equals(info.BTDeviceID)).SingleOrDefault();
                if (found != null)
                {
                    // then stop scanning, and connect.
                    StopScanning();
                    BTAdapter.ConnectToDevice(found);
                }
                else
                {
                    ScanForDeviceToConnectToStarted = DateTime.Now;
                    // the device has not been seen by the adapter yet, so wait for its advertisement.
                    if (DeviceToID == null) DeviceToConnectTo = info;
                    WaitForMissingDevice();
                }
            }
            else
            {
                // Unsupported device
                if (DeviceToID != null)
                {
                    DeviceListViewModel.ShowUnsupportedDeviceUI(info, false);
                    DeviceListViewModel.OnDeviceIdentificationComplete();
                }
                else
                {
                    DeviceListViewModel.ShowUnsupportedDeviceUI(info, false);
                    DeviceListViewModel.OnConnectionComplete(false);
                }
                DeviceToID = null;
                DeviceToConnectTo = null;
            }
        }

        /// <summary>
        /// Waits on a worker thread for the found event, with a 3 s cancel. For example, with the
        /// request at t=0 and an advert at t=1, OnDeviceDiscovered calls ConnectToDevice, the event
        /// is set, the flag stays false and nothing is reported. With no advert by t=3, the token
        /// cancels, the flag is set, failure is reported and both targets are cleared.
        /// </summary>
        private async void WaitForMissingDevice()
        {
            var tokenSource = MissingDeviceFoundCancelationToken = new CancellationTokenSource();
            var cancellationToken = tokenSource.Token;
            // Reset before waiting, so a Set left over from an earlier call cannot end this wait
            // at once.
            FoundMissingDeviceEvent.Reset();
            Action FoundMissingDeviceAction = () =>
            {
                FoundMissingDeviceEvent.Wait(Timeout.Infinite, cancellationToken);
            };
            tokenSource.CancelAfter(TimeSpan.FromSeconds(3));
            try
            {
                // If the token is already cancelled, Task.Run can throw OperationCanceledException
                // without running the action; the catch covers that case too.
                await Task.Run(FoundMissingDeviceAction, cancellationToken);
            }
            catch (OperationCanceledException) { /* canceled by the timeout, the flag below tells what happened */ }
            finally
            {
                // a wait that a newer one replaced reports nothing: the newer wait reports for the device now picked
                missingDeviceWaitPeriodTimedOut = cancellationToken.IsCancellationRequested && !FoundMissingDeviceEvent.IsSet && MissingDeviceFoundCancelationToken == tokenSource;
                tokenSource.Dispose();
                if (MissingDeviceFoundCancelationToken == tokenSource) MissingDeviceFoundCancelationToken = null;
            }
            if (missingDeviceWaitPeriodTimedOut)
            {
                if (DeviceToID != null)
                {
                    DeviceListViewModel.OnDeviceIdentificationComplete();
                }
                else
                {
                    DeviceListViewModel.OnConnectionComplete(false);
                }
                DeviceToID = DeviceToConnectTo = null;
            }
        }

        /// <summary>
        /// Sets the event instead of cancelling the token, so the waiting task returns normally and
        /// the timeout flag stays false.
        /// </summary>
        void CancelMissingDeviceTimeout() => FoundMissingDeviceEvent.Set();

        /// <summary>
        /// Connects only to identify the device; passing null just clears DeviceToID.
        /// </summary>
        public void IdentifyDevice(DeviceInfo info)
        {
            DeviceToID = info;
            if (DeviceToID != null)
            {
                DidIdentify = true;
                ConnectToDevice(DeviceToID);
            }
        }

        public void StopScanning()
        {
            if (BTAdapter.IsScanning) BTAdapter.StopScanningForDevices();
        }

        public void DisconnectDevice(bool resumeScan)
        {
            // Stored in AutoScan, which HandleDisconnect reads later, when the adapter reports the
            // disconnect.
            AutoScan = resumeScan;
            if (IsConnected)
            {
                // Single throws unless the adapter lists the connected device exactly once.
                BTAdapter.DiscoveredDevices.Where(d => d.Id.Equals(this.DeviceInfo.BTDeviceID)).Single().Disconnect();
            }
            else // weren't connected, but decided to stop scanning anyway.
            {
                if (resumeScan) OpenConnection(AutoConnect);
            }
        }

        private void OnScanTimeoutElapsed()
        {
            // With AutoConnect on and exactly one known device, that device is connected;
            // otherwise the list is shown. Re-added disconnected devices count toward that one.
            if (BTAdapter.IsScanning)
            {
                if (AutoConnect && DiscoveredDevices.Count == 1) ConnectToDevice(DiscoveredDevices.Values.Single());
                else if (!DeviceListViewModel.DeviceListVisible) DeviceListViewModel.ShowDeviceList();
                InitialScan = false;
            }
        }

        /// <summary>
        /// Reads the device-info service data: byte 0 is the product id, bytes 1–2 the firmware
        /// version, and bytes 3–14 up to 12 serial characters, stopping at a zero byte or the end.
        /// For example, 8 bytes with bytes 3–7 non-zero give a 5-character serial; 2 bytes give no
        /// update.
        /// </summary>
        private bool UpdateDeviceInfoFromAdvertisement(Advertisement advertisement, DeviceInfo deviceInfo)
        {
            var didUpdate = false;
            if (advertisement != null)
            {
                var serviceData = advertisement.ServiceData;
                if (serviceData != null && serviceData.Count() > 0)
                {
                    byte[] data;
                    // Four key forms are tried: short and full UUID, each in upper and lower case.
                    var foundData = serviceData.TryGetValue(DeviceInfoServiceUuid.ToUpper(), out data);
                    if (!foundData) foundData = serviceData.TryGetValue(DeviceInfoServiceUuid.ToLower(), out data);
                    if (!foundData) foundData = serviceData.TryGetValue(FullDeviceInfoServiceUuid.ToUpper(), out data);
                    if (!foundData) foundData = serviceData.TryGetValue(FullDeviceInfoServiceUuid.ToLower(), out data);
                    if (foundData)
                    {
                        if (data != null && data.Length >= 3)
                        {
                            deviceInfo.ProductID = (ProductID)data[0];
                            deviceInfo.SetDeviceFirmwareVersion(data[1], data[2]);
                            var sb = new StringBuilder();
                            for (var i = 3; i < 15; i++)
                            {
                                if (i >= data.Length || data[i] == 0) break;
                                sb.Append((Char)data[i]);
                            }
                            deviceInfo.SerialNumber = sb.ToString();
                            didUpdate = true;
                        }
                    }
                }
            }
            return didUpdate;
        }

        /// <summary>
        /// After the delay, looks the id up again because the device may have been removed;
        /// clearing CheckingForStale lets StartTimeout arm a new check.
        /// </summary>
        private async void CheckForLife(Guid id, TimeSpan Timeout)
        {
            await Task.Delay(Timeout);
            if (DiscoveredDevices.TryGetValue(id, out DeviceInfo foundDevice))
            {
                foundDevice.CheckingForStale = false;
                // When scanning has stopped, nothing is removed or rescheduled, and the entry
                // stays until StartTimeout runs for it again.
                if (BTAdapter.IsScanning)
                {
                    // For example, LastSeen 3 s ago is more than 1.8 s, so the device is removed;
                    // LastSeen 0.5 s ago arms another check 2.8 s later.
                    if ((DateTime.Now - foundDevice.LastSeen) > AdvertStaleAfterDuration)
                    {
                        DiscoveredDevices.Remove(foundDevice.BTDeviceID);
                        RemoveFromViewModelList(foundDevice, true);
                    }
                    else
                    {
                        StartTimeout(foundDevice.BTDeviceID, false);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps at most one pending stale check per device through CheckingForStale; ids not in
        /// DiscoveredDevices are ignored.
        /// </summary>
        private void StartTimeout(Guid id, bool refreshLastSeen)
        {
            if (DiscoveredDevices.TryGetValue(id, out DeviceInfo foundDevice))
            {
                if (refreshLastSeen) foundDevice.LastSeen = DateTime.Now;
                if (!foundDevice.CheckingForStale)
                {
                    foundDevice.CheckingForStale = true;
                    TimeSpan timeout;
                    if (!DisconnectedDevices.ContainsKey(foundDevice.BTDeviceID))
                    {
                        timeout = AdvertStaleAfterDuration + TimeSpan.FromSeconds(1);
                        CheckForLife(id, timeout);
                    }
                    else // wait for a bit longer if the device was recently connected.
                    {
                        timeout = AdvertStaleAfterDuration + DisconnectedListRetainDuration;
                        // Removed here so the long window is used only once per disconnect.
                        DisconnectedDevices.Remove(foundDevice.BTDeviceID);
                        CheckForLife(id, timeout);
                    }
                }
            }
        }

        /// <summary>
        /// Runs for each advert; the first sighting creates an entry named by the adapter. Only
        /// devices whose advert carried service data are added to the list.
        /// </summary>
        void OnDeviceDiscovered(object sender, DeviceDiscoveredEventArgs e)
        {
            var id = e.Device.Id;
            if (!DiscoveredDevices.TryGetValue(id, out DeviceInfo deviceInfo))
            {
                deviceInfo = new DeviceInfo(id, e.Device.Name);
                DiscoveredDevices[id] = deviceInfo;
            }
            StartTimeout(deviceInfo.BTDeviceID, true);
            var updated = UpdateDeviceInfoFromAdvertisement(e.AdvertisementData, deviceInfo);
            if (updated) AddToViewModelList(deviceInfo, true);

            // Order of precedence: a pending user pick, then the identify target, then LastDevice
            // when auto-connecting. That last case needs an earlier sighting or fresh service
            // data.
            if (deviceInfo.AdvertisementEquals(DeviceToConnectTo))
            {
                ConnectToDevice(deviceInfo);
                // Cleared after connecting so later adverts from this device do not connect it
                // again.
                DeviceToConnectTo = null;
            }
            else if (deviceInfo.AdvertisementEquals(DeviceToID)) ConnectToDevice(deviceInfo);
            else if (AutoConnect && (deviceInfo.SeenBefore || updated) && deviceInfo.AdvertisementEquals(LastDevice)) ConnectToDevice(deviceInfo);
            // Set after the checks, so on the first advert it is still false.
            deviceInfo.SeenBefore = true;
        }

        void OnDeviceConnected(object sender, DeviceConnectionEventArgs e)
        {
            var id = e.Device.Id;
            // Connections to ids not in DiscoveredDevices still go on to service discovery but set
            // no state here.
            if (DiscoveredDevices.TryGetValue(id, out DeviceInfo deviceInfo))
            {
                ScanForDeviceToConnectToStarted = null;
                this.DeviceInfo = deviceInfo;
                if (DeviceToID != null) ConnectionViewModel.ConnectionStatus = ConnectionStatus.IdentifyingDevice;
                else
                {
                    LastDevice = this.DeviceInfo;
                    ConnectionViewModel.ConnectionStatus = ConnectionStatus.Connecting;
                }
                DeviceToID = null;
            }
            e.Device.ServiceDiscovered += OnServiceDiscovered;
            e.Device.DiscoverServices();
        }

        /// <summary>
        /// Reports failure, clears all targets and state, then reopens; with a known LastDevice and
        /// AutoConnect off, this shows the list again.
        /// </summary>
        void OnDeviceFailedToConnect(object sender, DeviceConnectionEventArgs e)
        {
            DeviceListViewModel.OnConnectionComplete(false);
            DeviceToID = null;
            DeviceToConnectTo = null;
            DeviceInfo = null;
            if (ConnectionViewModel != null)
            {
                ConnectionViewModel.DeviceInfo = null;
                ConnectionViewModel.ConnectionStatus = ConnectionStatus.NoDevice;
            }
            OpenConnection(AutoConnect);
        }

        /// <summary>
        /// Takes the ports away from the connectable before updating status, and restarts scanning
        /// only when AutoScan is set.
        /// </summary>
        private void HandleDisconnect()
        {
            DeviceInfo = null;
            if (Connectable != null)
            {
                Connectable.TransmitPort = null;
                Connectable.ReceivePort = null;
            }
            if (ConnectionViewModel != null)
            {
                ConnectionViewModel.DeviceInfo = null;
                ConnectionViewModel.ConnectionStatus = ConnectionStatus.NoDevice;
                ConnectionViewModel.DeviceDidDisconnect(BTAdapter.IsEnabled);
            }
            DeviceToConnectTo = null;
            DeviceToID = null;
            if (AutoScan) OpenConnection(AutoConnect);
        }

        void OnDeviceDisconnected(object sender, DeviceConnectionEventArgs e)
        {
            var id = e.Device.Id;
            if (DiscoveredDevices.TryGetValue(id, out DeviceInfo deviceInfo))
            {
                // Every known device that disconnects is recorded, but only the current device
                // triggers HandleDisconnect.
                DisconnectedDevices[id] = deviceInfo;
                if (deviceInfo.AdvertisementEquals(this.DeviceInfo)) HandleDisconnect();
            }
        }

        void OnServiceDiscovered(object sender, ServiceDiscoveredEventArgs e)
        {
            var service = e.Service;
            // Only these services get characteristic discovery.
            if (service.Uuid == SDServiceUuid || service.Uuid == DeviceInfoServiceUuid || service.Uuid == FullDeviceInfoServiceUuid)
            {
                service.CharacteristicDiscovered += OnCharacteristicDiscovered;
                service.DiscoverCharacteristics();
            }
        }

        /// <summary>
        /// Each arrival tries CompleteConnection, which succeeds once both ports and the
        /// firmware-filled ConnectionViewModel.DeviceInfo exist, in any order. For example,
        /// in-port, then firmware, then out-port hands over on the out-port.
        /// </summary>
        void OnCharacteristicDiscovered(object sender, CharacteristicDiscoveredEventArgs e)
        {
            var characteristic = e.Characteristic;
            if (characteristic.Uuid == SDCharacteristicCLinkInUuid)
            {
                TransmitPort = new BluetoothTransmitPort(characteristic);
                CompleteConnection();
            }
            else if (characteristic.Uuid == SDCharacteristicCLinkOutUuid)
            {
                ReceivePort = new BluetoothReceivePort(characteristic);
                CompleteConnection();
            }
            else if (characteristic.Uuid == FirmwareRevisionUuid || characteristic.Uuid == FullFirmwareRevisionUuid)
            {
                characteristic.ValueUpdated += OnFirmwareRevisionUpdated;
                characteristic.Read();
            }
        }

        private void OnFirmwareRevisionUpdated(object sender, CharacteristicReadEventArgs e)
        {
            // Ignores a read that arrives after the connection was dropped.
            if (DeviceInfo == null) return;
            DeviceInfo.DongleFirmwareVersion = e.StringValue;
            ConnectionViewModel.DeviceInfo = DeviceInfo;
            CompleteConnection();
        }

        void OnBreakConnection(object sender, EventArgs e) => DisconnectDevice(AutoScan);

        private void CompleteConnection()
        {
            // The ports are handed over once, and the fields are cleared so a later call cannot
            // hand them over again.
            if (ReceivePort != null && TransmitPort != null && ConnectionViewModel.DeviceInfo != null)
            {
                Connectable.TransmitPort = TransmitPort;
                Connectable.ReceivePort = ReceivePort;
                ReceivePort = null;
                TransmitPort = null;
            }
        }

        private void ResetViewModelList(int deviceCount, bool refreshUI)
        {
            // Replaces the list with a new empty one sized from DiscoveredDevices.Count.
            DeviceListViewModel.AvailableDevices = new List<DeviceInfo>(DiscoveredDevices.Count);
            if (refreshUI) DeviceListViewModel.RefreshUI();
        }

        /// <summary>
        /// False sorts before true, so LastDevice comes first.
        /// </summary>
        private IList<DeviceInfo> SortViewModelList(IList<DeviceInfo> deviceList)
        {
            // the last device first, then by serial number
            return deviceList.OrderBy(device => !device.AdvertisementEquals(LastDevice)).ThenBy(device => device.SerialNumber).ToList();
        }

        /// <summary>
        /// Duplicates are detected by AdvertisementEquals. LastDevice is inserted at the front of
        /// the existing list; other devices are appended, and the list is re-sorted into a new list
        /// that is assigned back. Nothing happens while the list is null.
        /// </summary>
        private void AddToViewModelList(DeviceInfo device, bool refreshUI)
        {
            var deviceList = DeviceListViewModel.AvailableDevices;
            if (deviceList != null)
            {
                var found = false;
                foreach (var d in deviceList) if (d.AdvertisementEquals(device)) { found = true; break; }
                if (!found)
                {
                    if (device.AdvertisementEquals(LastDevice)) deviceList.Insert(0, device);
                    else
                    {
                        deviceList.Add(device);
                        deviceList = SortViewModelList(deviceList);
                        DeviceListViewModel.AvailableDevices = deviceList;
                    }
                    if (refreshUI) DeviceListViewModel.RefreshUI();
                }
            }
        }

        private void RemoveFromViewModelList(DeviceInfo device, bool refreshUI)
        {
            var deviceList = DeviceListViewModel.AvailableDevices;
            // The identify or connect target is never removed; its LastSeen is refreshed and its
            // stale timer re-armed instead, so it stays listed.
            if (!device.AdvertisementEquals(DeviceToID) && !device.AdvertisementEquals(DeviceToConnectTo))
           {
                if (deviceList != null && deviceList.Remove(device)) if (refreshUI) DeviceListViewModel.RefreshUI();
            }
            else StartTimeout(device.BTDeviceID, true);
        }

        /// <summary>
        /// Closing the list drops pending targets; a running missing-device wait still times out
        /// and reports.
        /// </summary>
        void OnDeviceListClosed(object sender, EventArgs e)
        {
            DeviceToID = null;
            DeviceToConnectTo = null;
        }
    }
}
