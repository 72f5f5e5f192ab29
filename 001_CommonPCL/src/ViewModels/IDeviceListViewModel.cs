using System;
using System.Collections.Generic;

using WingmanX.Models;

namespace WingmanX.ViewModels
{
    public interface IDeviceListViewModel
    {
        IList<DeviceInfo> AvailableDevices { get; set; }
        IDeviceConnection DeviceConnection { get; set; }
        bool DeviceListVisible { get; }
        void ShowDeviceList();
        void OnConnectionComplete(bool connected);
        void RefreshUI();
        void OnDeviceIdentificationComplete();      // called by back-end after we turn futzed over to us from user search request


        // Notifications
        event EventHandler DeviceListClosed;

        void RedrawUIOnRotate();

        /// <summary>
        /// closeDeviceList chooses whether the list closes along with showing the unsupported
        /// device notice.
        /// </summary>
        void ShowUnsupportedDeviceUI(DeviceInfo device, bool closeDeviceList);

    }


}
