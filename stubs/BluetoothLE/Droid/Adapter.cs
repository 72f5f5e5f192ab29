// Stand-in for the BluetoothLE plugin's Android adapter (BluetoothLE.Droid): no Bluetooth on this machine, so it
// "discovers" the simulated recorders in BluetoothLE.Simulation.RecorderRange and carries the CL-link bytes to and
// from them. Every event and callback is posted to the SynchronizationContext of the thread that created the adapter
// (Android's main looper), or, when there is none, to one private event thread of the adapter.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using BluetoothLE.Core;
using BluetoothLE.Core.Events;
using BluetoothLE.Simulation;

namespace BluetoothLE.Droid
{
    public class Adapter : IAdapter
    {
        internal const string SDServiceUuid = "91a7b1c3-f9d5-4679-9d26-e134067591fb";
        internal const string DeviceInfoServiceUuid = "180a";
        internal const string CLinkInUuid = "e66f3aa8-e06b-4b7d-a77e-3aa08ebb3f7f";
        internal const string CLinkOutUuid = "5049f187-3415-4e2d-bad5-00be79793d27";
        internal const string FirmwareRevisionUuid = "2a26";
        private const int AdvertIntervalMs = 250;

        private readonly object sync = new object();
        private readonly SynchronizationContext context;
        private readonly BlockingCollection<Action> queue;
        private readonly Dictionary<SimulatedRecorder, Device> seen = new Dictionary<SimulatedRecorder, Device>();
        private readonly List<IDevice> discovered = new List<IDevice>();
        private readonly List<Device> connected = new List<Device>();
        private Timer advertTimer;
        private bool scanning;

        public Adapter()
        {
            context = SynchronizationContext.Current;
            if (context == null)
            {
                queue = new BlockingCollection<Action>();
                var thread = new Thread(() => { foreach (var action in queue.GetConsumingEnumerable()) action(); });
                thread.IsBackground = true;
                thread.Name = "BluetoothLE events";
                thread.Start();
            }
            RecorderRange.Register(this);
        }

        public event EventHandler<DeviceDiscoveredEventArgs> DeviceDiscovered;
        public event EventHandler<DeviceConnectionEventArgs> DeviceConnected;
        public event EventHandler<DeviceConnectionEventArgs> DeviceFailedToConnect;
        public event EventHandler<DeviceConnectionEventArgs> DeviceDisconnected;
        public event EventHandler AdapterEnabledChanged;

        public bool IsEnabled => RecorderRange.BluetoothEnabled;

        public bool IsScanning { get { lock (sync) return scanning; } }

        public TimeSpan ConnectionTimeout { get; set; } = TimeSpan.FromSeconds(10);

        /// <summary>The devices seen since scanning started (and the connected ones), a snapshot.</summary>
        public IList<IDevice> DiscoveredDevices { get { lock (sync) return discovered.ToArray(); } }

        public void StartScanningForDevices(string[] serviceUuids)
        {
            lock (sync)
            {
                if (scanning) return;
                scanning = true;
                // a new scan: fresh device objects (as the plugin creates them from the scan results), connected ones stay
                seen.Clear();
                discovered.Clear();
                foreach (var device in connected) { seen[device.Recorder] = device; discovered.Add(device); }
                advertTimer = new Timer(_ => Advertise(), null, 0, AdvertIntervalMs);
            }
        }

        public void StopScanningForDevices()
        {
            lock (sync)
            {
                scanning = false;
                advertTimer?.Dispose();
                advertTimer = null;
            }
        }

        public void ConnectToDevice(IDevice device)
        {
            var d = device as Device;
            Post(() =>
            {
                var ok = d != null && d.Adapter == this && RecorderRange.BluetoothEnabled && RecorderRange.Contains(d.Recorder);
                if (ok && !d.IsConnected)
                {
                    d.Open();
                    lock (sync)
                    {
                        connected.Add(d);
                        seen[d.Recorder] = d;
                        discovered.RemoveAll(x => ((Device)x).Recorder == d.Recorder);
                        discovered.Add(d);
                    }
                }
                var args = new DeviceConnectionEventArgs { Device = device };
                if (ok) DeviceConnected?.Invoke(this, args);
                else DeviceFailedToConnect?.Invoke(this, args);
            });
        }

        // one round of adverts, every AdvertIntervalMs while scanning (timer thread: it only posts)
        private void Advertise()
        {
            if (!RecorderRange.BluetoothEnabled) return;
            foreach (var recorder in RecorderRange.InRange)
            {
                Device device;
                lock (sync)
                {
                    if (!scanning) return;
                    if (!seen.TryGetValue(recorder, out device))
                    {
                        device = new Device(this, recorder);
                        seen[recorder] = device;
                    }
                    if (!discovered.Contains(device)) discovered.Add(device);
                }
                var serviceData = new Dictionary<string, byte[]> { { DeviceInfoServiceUuid, recorder.AdvertisementData() } };
                Post(() =>
                {
                    if (!IsScanning || !RecorderRange.Contains(recorder)) return;
                    DeviceDiscovered?.Invoke(this, new DeviceDiscoveredEventArgs { Device = device, AdvertisementData = new Advertisement(serviceData) });
                });
            }
        }

        internal void Disconnect(Device device)
        {
            Post(() =>
            {
                if (!device.IsConnected) return;
                device.Close();
                lock (sync) connected.Remove(device);
                DeviceDisconnected?.Invoke(this, new DeviceConnectionEventArgs { Device = device });
            });
        }

        internal void OnRecorderLost(SimulatedRecorder recorder)
        {
            lock (sync) foreach (var device in connected) if (device.Recorder == recorder) Disconnect(device);
        }

        internal void OnEnabledChanged(bool enabled)
        {
            if (!enabled) lock (sync) foreach (var device in connected) Disconnect(device);
            Post(() => AdapterEnabledChanged?.Invoke(this, EventArgs.Empty));
        }

        internal void Post(Action action)
        {
            if (context != null) context.Post(_ => action(), null);
            else queue.Add(action);
        }
    }

    /// <summary>A recorder as the adapter sees it; the connection (link) to its firmware while connected.</summary>
    internal class Device : IDevice
    {
        private readonly object sync = new object();
        private RecorderLink link;

        internal Device(Adapter adapter, SimulatedRecorder recorder)
        {
            Adapter = adapter;
            Recorder = recorder;
        }

        internal Adapter Adapter { get; }
        internal SimulatedRecorder Recorder { get; }

        public Guid Id => Recorder.BluetoothId;
        public string Name => Recorder.BluetoothName;

        public event EventHandler<ServiceDiscoveredEventArgs> ServiceDiscovered;

        internal bool IsConnected { get { lock (sync) return link != null; } }

        internal void Open() { lock (sync) link = Recorder.OpenLink(); }

        internal void Close()
        {
            RecorderLink old;
            lock (sync) { old = link; link = null; }
            if (old != null) Recorder.CloseLink(old);
        }

        internal RecorderLink Link { get { lock (sync) return link; } }

        public void DiscoverServices()
        {
            // new service objects for each discovery, as the plugin makes them from the GATT callback
            var clinkOut = new Characteristic(this, Adapter.CLinkOutUuid, null);
            var clinkIn = new Characteristic(this, Adapter.CLinkInUuid, clinkOut);
            var firmware = new Characteristic(this, Adapter.FirmwareRevisionUuid, null);
            var services = new[]
            {
                new Service(this, Adapter.SDServiceUuid, clinkIn, clinkOut),
                new Service(this, Adapter.DeviceInfoServiceUuid, firmware)
            };
            foreach (var service in services)
                Adapter.Post(() => { if (IsConnected) ServiceDiscovered?.Invoke(this, new ServiceDiscoveredEventArgs { Service = service }); });
        }

        public void Disconnect() => Adapter.Disconnect(this);
    }

    internal class Service : IService
    {
        private readonly Device device;
        private readonly Characteristic[] characteristics;

        internal Service(Device device, string uuid, params Characteristic[] characteristics)
        {
            this.device = device;
            Uuid = uuid;
            this.characteristics = characteristics;
        }

        public string Uuid { get; }

        public event EventHandler<CharacteristicDiscoveredEventArgs> CharacteristicDiscovered;

        public void DiscoverCharacteristics()
        {
            foreach (var c in characteristics)
                device.Adapter.Post(() => { if (device.IsConnected) CharacteristicDiscovered?.Invoke(this, new CharacteristicDiscoveredEventArgs { Characteristic = c }); });
        }
    }

    internal class Characteristic : ICharacteristic
    {
        private readonly Device device;
        private readonly Characteristic answers;   // CLink In: where the recorder's answers are notified (CLink Out)
        private volatile bool notifying;

        internal Characteristic(Device device, string uuid, Characteristic answers)
        {
            this.device = device;
            Uuid = uuid;
            this.answers = answers;
        }

        public string Uuid { get; }

        public byte[] Value { get; private set; }

        public event EventHandler<CharacteristicReadEventArgs> ValueUpdated;

        public void Read()
        {
            if (Uuid != Adapter.FirmwareRevisionUuid) return;
            var value = Encoding.UTF8.GetBytes(device.Recorder.DongleFirmware ?? string.Empty);
            device.Adapter.Post(() => { if (device.IsConnected) Update(value); });
        }

        public void Write(byte[] data)
        {
            var link = device.Link;
            if (answers == null || link == null || data == null) return;
            foreach (var answer in device.Recorder.Receive(link, data))
                device.Adapter.Post(() => { if (device.Link == link && answers.notifying) answers.Update(answer); });
        }

        public void StartUpdates() => notifying = true;

        public void StopUpdates() => notifying = false;

        private void Update(byte[] value)
        {
            Value = value;
            ValueUpdated?.Invoke(this, new CharacteristicReadEventArgs { Characteristic = this, Value = value });
        }
    }
}
