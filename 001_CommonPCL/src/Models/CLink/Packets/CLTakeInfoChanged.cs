/*
 * Numbers which take field changed; InfoUnknown is 0 and CircleTake is 5.
 */
namespace WingmanX.Models.CLink.Packets
{
    public enum CLTakeInfoChanged
    {
        InfoUnknown,
        FileName,
        SceneName,
        TrackName,
        Notes,
        CircleTake
    }
}
