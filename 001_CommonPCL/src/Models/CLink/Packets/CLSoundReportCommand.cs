/*
 * Numbers sound report steps by position, StartCreation as 0 to CloseReport as 4.
 */
namespace WingmanX.Models.CLink.Packets
{
    public enum CLSoundReportCommand
    {
        StartCreation,
        GetStatus,
        OpenReport,
        ReadData,
        CloseReport
    }
}
