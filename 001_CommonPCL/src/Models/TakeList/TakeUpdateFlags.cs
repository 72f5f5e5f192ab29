/*
 * Ten take field bits from 0x01 to 0x200, one per field, which TakeUpdateFlagGroups combines into
 * presets.
 */
using System;

namespace WingmanX.Models.TakeList
{
    [Flags]
    public enum TakeUpdateFlags
    {
        Filename = 0x01,
        TakeNumber = 0x02,
        Scene = 0x04,
        Notes = 0x08,
        Circled = 0x10,
        WildTake = 0x20,
        TimecodeStart = 0x40, // ttc
        TrackName = 0x80,
        PlayTracks = 0x100, // track playback bitmap
        TimecodeLength = 0x200,
    }
}
