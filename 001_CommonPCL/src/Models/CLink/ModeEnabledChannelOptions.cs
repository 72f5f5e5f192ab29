/*
 * Bit flags for channel options. AllOptionsEnabled is 0xFF, which sets all eight low bits,
 * including both Reserved bits and the unnamed bits 6 and 7.
 */
using System;

namespace WingmanX.Models.CLink
{
    [Flags]
    public enum ModeEnabledChannelOptions
    {
        ChannelSoloEnabled  = (1 << 0),    //           0x00000001  
        Reserved2           = (1 << 1),    //           0x00000002 
        TrackNamesEditable  = (1 << 2),    //           0x00000004
        Reserved8           = (1 << 3),    //           0x00000008
        SimpleGain          = (1 << 4),    //           0x00000010
        InputLinkable       = (1 << 5),    //           0x00000020
        AllOptionsEnabled   = 0xFF
    }
}
