/*
 * Transport states by position, Stop as 0 through Error as 6.
 */
namespace WingmanX.Models.Transport
{
    public enum TransportStatus
    {
        Stop,
        Play,
        Record,
        Pause,
        RecPlay,
        RecPending,
        Error,
    }
}
