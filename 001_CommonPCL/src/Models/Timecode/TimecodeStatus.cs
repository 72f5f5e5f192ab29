/*
 * Three timecode states; TimecodeInfo's value comparison only switches between stopped and
 * running.
 */
namespace WingmanX.Models.Timecode
{
    public enum TimecodeStatus
    {
        NoTimecode,
        TimecodeStopped,
        TimecodeRunning
    }
}
