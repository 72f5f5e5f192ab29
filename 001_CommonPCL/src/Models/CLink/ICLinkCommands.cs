/*
 * Declares the requests a CLink client can issue. Every method returns void, so any answer from
 * the device has to reach the caller some other way than a return value.
 */
using WingmanX.Models.CLink.Packets;
using WingmanX.Models.Transport;

namespace WingmanX.Models.CLink
{
    public interface ICLinkCommands
    {
        void GetDeviceInfo();
        void SetTransportState(TransportStatus status);
        void GetTransportStatus();
        void GetTimecode();
        void GetTakeListHandles(uint start, byte number);
        void GetTakeParameter(uint takeHandle, CLTakeParameter param1, byte param2 = 0);
        void SetTakeParameter(uint takeHandle, CLTakeParameter param, string paramString);
        void SetTakeParameter(uint takeHandle, CLTakeParameter param1, byte param2, string paramString);
        /// <summary>
        /// SetTakeParameter is overloaded by value type, so the C# type of the last argument
        /// (string, byte, ushort or uint) picks which overload runs.
        /// </summary>
        void SetTakeParameter(uint takeHandle, CLTakeParameter param, byte n8_param);
        void SetTakeParameter(uint takeHandle, CLTakeParameter param, ushort n16_param);
        void SetTakeParameter(uint takeHandle, CLTakeParameter param, uint n32_param);
        void FalseTake(uint takeHandle);
        void GetSetting(CLSetting setting);
        void SetSetting(CLSetting setting, ushort value);
        void GetChannelLinking();
        void Authenticate();
        void Authenticate(byte[] response);
        /// <summary>
        /// Optional trailing parameters default to 0, both here and in GetTakeParameter's param2.
        /// </summary>
        void GetDynSettingsList(CLSettingsListID listID, CLSettingsListGetAction action, byte itemIndex = 0);
        void SetDynSettingsList(CLSettingsListID listID, CLSettingsListSetAction action, string itemString, byte itemIndex = 0);
        void IdentifyDevice(string message);
    }
}
