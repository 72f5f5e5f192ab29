// Stand-in for the BluetoothLE.Core plugin's interfaces (no Bluetooth on this machine):
// the adapter, devices, services, characteristics and advertisements that DeviceConnection uses.
using System;
using System.Collections.Generic;
using BluetoothLE.Core.Events;

namespace BluetoothLE.Core
{
    public interface IAdapter
    {
        event EventHandler<DeviceDiscoveredEventArgs> DeviceDiscovered;
        event EventHandler<DeviceConnectionEventArgs> DeviceConnected;
        event EventHandler<DeviceConnectionEventArgs> DeviceFailedToConnect;
        event EventHandler<DeviceConnectionEventArgs> DeviceDisconnected;
        event EventHandler AdapterEnabledChanged;

        bool IsEnabled { get; }
        bool IsScanning { get; }
        TimeSpan ConnectionTimeout { get; set; }
        IList<IDevice> DiscoveredDevices { get; }

        void StartScanningForDevices(string[] serviceUuids);
        void StopScanningForDevices();
        void ConnectToDevice(IDevice device);
    }

    public interface IDevice
    {
        Guid Id { get; }
        string Name { get; }
        event EventHandler<ServiceDiscoveredEventArgs> ServiceDiscovered;
        void DiscoverServices();
        void Disconnect();
    }

    public interface IService
    {
        string Uuid { get; }
        event EventHandler<CharacteristicDiscoveredEventArgs> CharacteristicDiscovered;
        void DiscoverCharacteristics();
    }

    public interface ICharacteristic
    {
        string Uuid { get; }
        byte[] Value { get; }
        event EventHandler<CharacteristicReadEventArgs> ValueUpdated;
        void Read();
        void Write(byte[] data);
        void StartUpdates();
        void StopUpdates();
    }

    public class Advertisement
    {
        public Advertisement(IDictionary<string, byte[]> serviceData)
        {
            ServiceData = serviceData;
        }

        public IDictionary<string, byte[]> ServiceData { get; }
    }
}

namespace BluetoothLE.Core.Events
{
    public class DeviceDiscoveredEventArgs : EventArgs
    {
        public IDevice Device { get; set; }
        public Advertisement AdvertisementData { get; set; }
    }

    public class DeviceConnectionEventArgs : EventArgs
    {
        public IDevice Device { get; set; }
    }

    public class ServiceDiscoveredEventArgs : EventArgs
    {
        public IService Service { get; set; }
    }

    public class CharacteristicDiscoveredEventArgs : EventArgs
    {
        public ICharacteristic Characteristic { get; set; }
    }

    public class CharacteristicReadEventArgs : EventArgs
    {
        public ICharacteristic Characteristic { get; set; }
        public byte[] Value { get; set; }
        public string StringValue { get { return Value == null ? null : System.Text.Encoding.UTF8.GetString(Value); } }
    }
}

namespace BluetoothLE.Droid
{
    public partial class Resource
    {
        public partial class String
        {
            public static int library_name;
        }
    }
}
