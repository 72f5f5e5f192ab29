/*
 * Take parameter numbers stored in a byte, FileName 0 to TimecodeLength 9; the explicit 9 equals
 * its position.
 */
namespace WingmanX.Models.CLink.Packets
{
    public enum CLTakeParameter : byte
    {
        FileName,
        TakeNumber,
        SceneName,
        Notes,
        CircleTake,
        WildTake,
        TimecodeStart,
        TrackName,
        PlaybackTrackBitmap,
        TimecodeLength = 9,
    }
}
