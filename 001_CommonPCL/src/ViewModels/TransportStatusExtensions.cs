/*
 * Extension predicates that classify a TransportStatus; RecPlay counts as both recording and
 * playing, so IsRecording and IsPlaying can be true at the same time, while Pause and Stop each
 * match one value.
 */
using WingmanX.Models.Transport;

namespace WingmanX.ViewModels
{
    public static class TransportStatusExtensions
    {
        public static bool IsRecording(this TransportStatus status) => status == TransportStatus.Record || status == TransportStatus.RecPlay;

        public static bool IsPlaying(this TransportStatus status) => status == TransportStatus.Play || status == TransportStatus.RecPlay;

        public static bool IsPaused(this TransportStatus status) => status == TransportStatus.Pause;

        public static bool IsStopped(this TransportStatus status) => status == TransportStatus.Stop;
    }
}
