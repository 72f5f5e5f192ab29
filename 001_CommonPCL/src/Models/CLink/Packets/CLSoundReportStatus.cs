/*
 * Sound report states by position; Idle is 0 and the general Failed is 5.
 */
namespace WingmanX.Models.CLink.Packets
{
    public enum CLSoundReportStatus
    {

        Idle,
        InProgress,
        CreatedSuccessfully,
        FailedNoWavFiles,
        FailedInvalidFolder,
        Failed   
    }
}
