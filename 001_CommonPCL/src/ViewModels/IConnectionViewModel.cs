/*
 * Connection state for the UI. DeviceDidConnect and DeviceDidDisconnect receive connection
 * results, ConnectionStatus and DeviceInfo can be set, and four events announce info, status,
 * connect and disconnect changes.
 */
using System;
using WingmanX.Models;

namespace WingmanX.ViewModels
{
    public interface IConnectionViewModel
    {
		void DeviceDidConnect(bool newDevice);
		void DeviceDidDisconnect(bool bluetoothReady);
		ConnectionStatus ConnectionStatus { get; set; }

		DeviceInfo DeviceInfo { get; set; }  // wwe update this for status reporting

		event EventHandler<DeviceInfoChangedEventArgs> DeviceInfoChanged;
		event EventHandler<ConnectionStatusChangedEventArgs> ConnectionStatusChanged;
		event EventHandler DeviceConnected;
		event EventHandler DeviceDisconnected;
    }
}
