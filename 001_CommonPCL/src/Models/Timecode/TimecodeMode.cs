/*
 * Timecode modes by position, from TCModeOff at 0 to TCModeExtAutoRecCont at 10; TimecodeInfo
 * treats only TCModeOff specially, by replacing its strings.
 */
namespace WingmanX.Models.Timecode
{
    public enum TimecodeMode
    {
        TCModeOff = 0,
        TCModeRecRun,
        TCModeFreeRun,
        TCModeFreeRunAutoMute,
        TCModeFreeRunJamOnce,
        TCMode24Hour,	// TCModeFreeRun24Hour
        TCMode24HourAutoMute, // TCModeFreeRun24HourAutoMute
        TCModeExt,
        TCModeExtAutoRec,
        TCModeExtCont,	// ETCModeExtContinuous
        TCModeExtAutoRecCont,	// TCModeExtAutoRecContinuous
    }
}
