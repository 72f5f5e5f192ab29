/*
 * Identifies the settings lists: three record folder levels take 0 to 2, and the sound report
 * fields run from 10 to 32.
 */
namespace WingmanX.Models.CLink.Packets
{
    public enum CLSettingsListID
    {
        RecordFolderTopLevel,
        RecordFolderMidLevel,
        RecordFolderBottomLevel,
        /// <summary>
        /// The jump to 10 matches SoundReportFields.Project = 10, so from here on each entry has
        /// the same number as the SoundReportFields member in the same position, up to ToneLevel at
        /// 32.
        /// </summary>
        SoundReportInfoProject = 10,
        SoundReportInfoProducer,    // 11
        SoundReportInfoDirector,    // 12
        SoundReportInfoJob,         // 13
        SoundReportInfoDate,        // 14
        SoundReportInfoLocation,    // 15
        SoundReportInfoSoundMixer,  // 16
        SoundReportInfoPhone,       // 17
        SoundReportInfoEmail,       // 18
        SoundReportInfoClient,      // 19
        SoundReportInfoBoomOperator,   // 20
        SoundReportInfoProductionCompany,   // 21
        SoundReportInfoProductionCompanyTelephone,  // 22
        SoundReportInfoMicrophone,  // 23
        SoundReportInfoComment,     // 24
        SoundReportInfoRoll,        // 25
        SoundReportInfoMedia,       // 26
        SoundReportInfoFileTypeCF,  // 27
        SoundReportInfoFileTypeSD,  // 28
        SoundReportInfoSampleRate,  // 29
        SoundReportInfoFrameRate,   // 30
        SoundReportInfoBitDepth,    // 31
        SoundReportInfoToneLevel,   // 32
        /// <summary>
        /// This is 33, not the number of entries (26), because the values 3 to 9 are skipped.
        /// </summary>
        NumberSettingsListID
    }
}
