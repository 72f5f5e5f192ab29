/*
 * Parameter bits for the first flags byte, from TransportMode at 0x01 up to MeterPeakHold at 0x80,
 * filling all eight bits.
 */
using System;

namespace WingmanX.Models.DeviceParameters
{
    [Flags]
    public enum ParameterFlags1
    {
        TransportMode        = 0x01,
        ArmTracks            = 0x02,
        TopRecordFolder      = 0x04,
        MidRecordFolder      = 0x08,
        BottomRecordFolder   = 0x10,
        RecordTakeSplit      = 0x20,
        MeterBallistics      = 0x40,
        MeterPeakHold        = 0x80
    }
}
