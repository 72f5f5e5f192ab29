using System;
using WingmanX.Models;

namespace WingmanX.ViewModels
{
    /// <summary>
    /// onOk receives a byte array, the same type that Authenticate(byte[]) takes.
    /// </summary>
    public interface IRemotePasswordViewModel
    {
        // show the password UI, using the device to verify, 
        void ShowRemotePasswordUI(DeviceInfo device, Action<byte[]> onOk);

        void DismissRemotePasswordUI();

        byte[] GetHashForSN(string sn);
        void RedrawOnRotate();

    }
}
