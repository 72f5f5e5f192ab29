/*
 * Meter state for display, split into horizontal and vertical arrays and paged through with the
 * increment and decrement calls. The Trigger methods raise MetersChanged for new values and
 * MetersLayoutChanged for layout changes.
 */
using System;
using WingmanX.Models.Meters;

namespace WingmanX.ViewModels
{
    public interface IMeterViewModel
    {
        Meter[] HorizontalMeters { get; set; }
        Meter[] VerticalMeters { get; set; }

        void IncrementMeterPageInView();
        void DecrementMeterPageInView();
        bool isMetersVisible { get; set; }
        void ToggleTrackArm(MeterType type, int meterIndex, bool isLinked);
        void EditChannelStripName(IMeter meter, string name);

        void TriggerMetersChangedEvent();
        // If clearPeaks is true, all Meter Peak values will be zeroed before event firing.
		void TriggerMeterViewModelLayoutChangedEvent(bool clearPeaks);
		event EventHandler<EventArgs> MetersChanged;
		event EventHandler<MeterLayoutChangedEventArgs> MetersLayoutChanged;
    }
}
