/*
 * Extra display bits for a meter; NONE is 0, and the two bits may be combined.
 */
using System;
namespace WingmanX.Models.Meters
{
    [Flags]
    public enum MeterSpecialDisplayInfo : byte
    {
        NONE = 0,
        BLUE_METER = 1,
        DARK_TRACK_NAME_TEXT = 1 << 1
    }
}
