/*
 * Meter kind bits run from 0x01 to 0x10; AllMeters is 0xFF, which also sets three unnamed high
 * bits.
 */
using System;

namespace WingmanX.Models.Meters
{
    [Flags]
    public enum MeterType : byte
    {
        AllMeters    = 0xff,
        NoMeters     = 0x00,
        InputMeters  = 0x01,
        OutputMeters = 0x02,
        ReternMeters = 0x04,
        TrackMeters  = 0x08,
        AuxMeters    = 0x10
    }
}
