/*
 * Picks CF (0) or SD (1) media, with the same numbers as CLSoundReportDrive.
 */
namespace WingmanX.Models.SoundReports
{
    public enum SelectedMedia
    {
        CF,
        SD
    }
}
