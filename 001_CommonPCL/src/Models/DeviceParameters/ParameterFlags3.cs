/*
 * Parameter bits for the third flags byte; the bits 0x08, 0x10, 0x20 and 0x80 have no name.
 */
using System;

namespace WingmanX.Models.DeviceParameters
{
    [Flags]
    public enum ParameterFlags3
    {
        TimecodeFrameRate    = 0x01,
        TimecodeMode         = 0x02,
        AutoMix              = 0x04,
        FeatureEnableMode    = 0x40
    }
}
