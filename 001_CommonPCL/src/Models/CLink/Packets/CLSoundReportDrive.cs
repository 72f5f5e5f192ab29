/*
 * Picks the sound report drive: CF is 0 and SD is 1.
 */
namespace WingmanX.Models.CLink.Packets
{
    public enum CLSoundReportDrive
    {
        CF,
        SD
    }
}
