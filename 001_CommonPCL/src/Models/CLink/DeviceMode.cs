/*
 * Numbers device modes by position, Basic as 0 to Music as 4.
 */
namespace WingmanX.Models.CLink
{
    public enum DeviceMode
    {
            Basic,
            Advanced,
            Custom,
            FileTransfer,
            Music
    }
}
