/*
 * Holds the single app-wide state object, which Create builds once by wiring the device connection
 * singleton, one CLinkDevice and a meter view model together. That one CLinkDevice backs the
 * connection, timecode, transport, settings, reports and take-list properties, so they all share
 * state. Connection commands forward to DeviceConnection.Instance, which exists only after Create
 * has run. Handlers subscribed in Create react when the device list closes and when a device
 * connects or disconnects.
 */
using System;
using WingmanX.Models.CLink;
using WingmanX.ViewModels;
using BluetoothLE.Core;

namespace WingmanX.Models
{
    /// <summary>
    /// Hold the state of the current app.
    /// Create one instance
    /// </summary>
    public class AppState
    {
        private CLinkDevice Device;
        private MeterViewModel displayMetersViewModel;
        private readonly INativeApp NativeApp;

        public static AppState Instance { get; private set; }

        private AppState(INativeApp nativeApp)
        {
            NativeApp = nativeApp;
        }

        /// <summary>
        /// Later calls return the existing instance and ignore every argument, so the first
        /// caller's adapter, invoker and view models stay in use.
        /// </summary>
        public static AppState Create(INativeApp nativeApp, IAdapter adapter, IDeviceListViewModel deviceListViewModel, IUIActionInvoker invoker, IRemotePasswordViewModel remotePassword)
        {
            if (Instance == null)
            {
                Instance = new AppState(nativeApp);
                Instance.DeviceListViewModel = deviceListViewModel;
                // This must run inside Create because AutoConnect, InitConnection and the other
                // commands read DeviceConnection.Instance.
                DeviceConnection.Create(adapter, deviceListViewModel);
                Instance.Device = new CLinkDevice(invoker, remotePassword);
                // The same CLinkDevice is passed for all six constructor parameters.
                Instance.displayMetersViewModel = new MeterViewModel(Instance.Device, Instance.Device, Instance.Device
                    , Instance.Device, Instance.Device, Instance.Device);

                deviceListViewModel.DeviceListClosed += Instance.OnDeviceListClosed;
                // These subscriptions go through ConnectionViewModel, which returns Device, so
                // they must come after the line that assigns Device.
                Instance.ConnectionViewModel.DeviceDisconnected += Instance.OnDeviceDisconnected;
                Instance.ConnectionViewModel.DeviceConnected += Instance.OnDeviceConnected;
            }
            return Instance;
        }

        public IConnectionViewModel ConnectionViewModel { get { return Device; } }

        public ITimecodeViewModel TimecodeViewModel { get { return Device; } }

        public IMeterViewModel MeterViewModel { get { return displayMetersViewModel; } }

        public ITransportViewModel TransportViewModel { get { return Device; } }

        public IUserSettingsViewModel UserSettingsViewModel { get { return Device; } }

        public ISoundReportsViewModel SoundReportsViewModel { get { return Device; } }

        public ITakeListViewModel TakeListViewModel { get { return Device; } }


        public bool AutoConnect
        {
            get { return DeviceConnection.Instance.AutoConnect; }
            set { DeviceConnection.Instance.AutoConnect = value; }
        }

        public void InitConnection()
        {
            DeviceConnection.Instance.InitConnection(ConnectionViewModel, Device);
        }

        public void OpenConnection(bool autoConnect)
        {
            // Scanning is switched on before the connection opens, whatever the value of
            // autoConnect.
            DeviceConnection.Instance.AutoScan = true;
            DeviceConnection.Instance.OpenConnection(autoConnect);
        }

        public void CloseConnection()
        {
            DeviceConnection.Instance.DisconnectDevice(false);
        }

        public void IdentifyDevice(DeviceInfo deviceInfo, string message)
        {
            if (deviceInfo != null)
            {
                // The message is stored on the device before identification is requested. A null
                // deviceInfo does nothing.
                Device.DeviceIdentificationMessage = message;
                DeviceConnection.Instance.IdentifyDevice(deviceInfo);
            }
        }

        public void StopScanning()
        {
            // The status is captured before scanning stops. Only a Scanning status is reset to
            // NoDevice; any other status is kept.
            ConnectionStatus connectionStatus = this.ConnectionViewModel.ConnectionStatus;
            DeviceConnection.Instance.StopScanning();
            if (connectionStatus == ConnectionStatus.Scanning)
            {
                this.ConnectionViewModel.ConnectionStatus = ConnectionStatus.NoDevice;
            }
        }

        private void OnDeviceListClosed(object sender, EventArgs e)
        {
            // Re-enables navigation, stops any scan and then turns auto-connect back on, in that
            // order.
            this.NativeApp.EnableAppNavigation(true);
            this.StopScanning();
            this.AutoConnect = true;
        }

        private void OnDeviceDisconnected(object sender, EventArgs e)
        {
            this.NativeApp.ShowTransportPage();
        }

        private void OnDeviceConnected(object sender, EventArgs e)
        {
            this.DeviceListViewModel.OnConnectionComplete(true);
        }

        public IDeviceListViewModel DeviceListViewModel { get; private set; }
    }
}
