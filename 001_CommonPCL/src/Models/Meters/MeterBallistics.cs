/*
 * Ballistics bits: VU is 1 and peak is 2, and PeakVU is 3, which sets both.
 */
using System;
using WingmanX.Util;

namespace WingmanX.Models.Meters
{
    [Flags]
    public enum MeterBallistics : byte
    {
        VUOnly   = 1,
        PeakOnly = 1 << 1,
        PeakVU   = VUOnly | PeakOnly
    }
}
