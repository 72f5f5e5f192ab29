/*
 * Connects to or identifies a device given its DeviceInfo, and exposes LastDevice.
 */
namespace WingmanX.Models
{
    public interface IDeviceConnection
    {
        void ConnectToDevice(DeviceInfo info);
        void IdentifyDevice(DeviceInfo info);
        DeviceInfo LastDevice { get; }
    }
}
