/*
 * Holds three raw parameter flag bytes as plain bytes rather than as the flag enums.
 */
using WingmanX.Models.CLink.Packets;

namespace WingmanX.Models.DeviceParameters
{
    public struct ParameterFlagsStruct
    {
        public byte flags1;
        public byte flags2;
        public byte flags3;
    }
}
