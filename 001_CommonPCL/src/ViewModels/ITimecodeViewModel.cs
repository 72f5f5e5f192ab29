/*
 * Exposes three TimecodeInfo readers (generator, received and file time) plus one TimecodeChanged
 * event.
 */
using System;
using WingmanX.Models.Timecode;

namespace WingmanX.ViewModels
{
    public interface ITimecodeViewModel
    {
        event EventHandler TimecodeChanged;

        TimecodeInfo GeneratorTimecode {get; }
        TimecodeInfo RecievedTimecode { get; }
        TimecodeInfo FileTime { get; }

    }
}
