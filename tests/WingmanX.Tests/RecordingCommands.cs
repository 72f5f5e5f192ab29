/*
 * Stands in for the command sender of a Take. Each take parameter write is stored as one line of
 * text in Sent, so a test can compare the whole list of what was sent. Every other command does
 * nothing.
 */
using System.Collections.Generic;
using WingmanX.Models.CLink;
using WingmanX.Models.CLink.Packets;
using WingmanX.Models.Transport;

namespace WingmanX.Tests
{
    // ICLinkCommands that writes down the take parameters it is asked to set
    class RecordingCommands : ICLinkCommands
    {
        /// <summary>
        /// each entry is the take handle, the parameter name, any index byte, then the value,
        /// separated by spaces
        /// </summary>
        public readonly List<string> Sent = new List<string>();

        public void SetTakeParameter(uint takeHandle, CLTakeParameter param, string paramString) => Sent.Add($"{takeHandle} {param} {paramString}");
        /// <summary>
        /// this overload carries the index byte between parameter and value, as in "7 TrackName 1
        /// Lav"
        /// </summary>
        public void SetTakeParameter(uint takeHandle, CLTakeParameter param1, byte param2, string paramString) => Sent.Add($"{takeHandle} {param1} {param2} {paramString}");
        /// <summary>
        /// a bool parameter such as CircleTake shows here as its byte, for example "7 CircleTake 1"
        /// </summary>
        public void SetTakeParameter(uint takeHandle, CLTakeParameter param, byte n8_param) => Sent.Add($"{takeHandle} {param} {n8_param}");
        public void SetTakeParameter(uint takeHandle, CLTakeParameter param, ushort n16_param) => Sent.Add($"{takeHandle} {param} {n16_param}");
        public void SetTakeParameter(uint takeHandle, CLTakeParameter param, uint n32_param) => Sent.Add($"{takeHandle} {param} {n32_param}");
        /// <summary>
        /// the commands below write nothing, so Sent holds take parameter writes only
        /// </summary>
        public void GetDeviceInfo() { }
        public void SetTransportState(TransportStatus status) { }
        public void GetTransportStatus() { }
        public void GetTimecode() { }
        public void GetTakeListHandles(uint start, byte number) { }
        public void GetTakeParameter(uint takeHandle, CLTakeParameter param1, byte param2 = 0) { }
        public void FalseTake(uint takeHandle) { }
        public void GetSetting(CLSetting setting) { }
        public void SetSetting(CLSetting setting, ushort value) { }
        public void GetChannelLinking() { }
        public void Authenticate() { }
        public void Authenticate(byte[] response) { }
        public void GetDynSettingsList(CLSettingsListID listID, CLSettingsListGetAction action, byte itemIndex = 0) { }
        public void SetDynSettingsList(CLSettingsListID listID, CLSettingsListSetAction action, string itemString, byte itemIndex = 0) { }
        public void IdentifyDevice(string message) { }
    }
}
