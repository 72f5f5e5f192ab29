/*
 * Numbers sound report fields. Three settings take 0 to 2, then Project starts at 10, so every
 * later field matches the CLSettingsListID value in the same position, up to 32.
 */
namespace WingmanX.Models.SoundReports
{
    public enum SoundReportFields
    {
        TargetMedia,
        EmailEnable,
        EmailTarget,
        Project             = 10, // CLSettingsListID
        Producer,
        Director,
        Job,
        Date,
        Location,
        SoundMixer,
        Phone,
        Email,
        Client,
        BoomOp,
        ProdCo,
        ProdCoTel,
        Mics,
        Comments,
        Roll,
        Media,
        FileTypeCF,
        FileTypeSD,
        SampleRate,
        FrameRate,
        BitDepth,
        ToneLevel
    }
}
