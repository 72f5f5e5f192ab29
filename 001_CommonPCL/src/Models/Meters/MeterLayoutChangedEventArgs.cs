/*
 * Wraps one flag, fixed at construction, telling receivers whether to clear peaks.
 */
namespace WingmanX.Models.Meters
{
    public class MeterLayoutChangedEventArgs
    {
        public readonly bool clearPeaks;
        public MeterLayoutChangedEventArgs(bool clearPeaks)
        {
            this.clearPeaks = clearPeaks;
        }
    }
}
