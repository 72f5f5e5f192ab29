/*
 * Bundles take flags, a take handle, two take info bytes and the parameter flags.
 */
using WingmanX.Models.CLink.Packets;

namespace WingmanX.Models.DeviceParameters
{
    public struct ChangeStatusStruct
    {
        public byte takeFlags;
        public uint takeHandle;
        public byte takeInfo1, takeInfo2;
        public ParameterFlagsStruct pFlags;
    }
}
