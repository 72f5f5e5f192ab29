/*
 * Parameter bits for the second flags byte, from InputRouting at 0x01 up to SoundReportInfo at
 * 0x80, filling all eight bits.
 */
using System;

namespace WingmanX.Models.DeviceParameters
{
    [Flags]
    public enum ParameterFlags2
    {
        InputRouting         = 0x01,
        InputPrePost         = 0x02,
        OutputRouting        = 0x04,
        ChannelLinking       = 0x08,
        SampleRate           = 0x10,
        BitDepth             = 0x20,
        InputEnable          = 0x40,
        SoundReportInfo      = 0x80
    }
}
