/*
 * Groups the meters into one array per kind, keeps the user's MeterType filter, and declares
 * events for value changes and layout changes; the two Trigger methods let callers raise those
 * events.
 */
using System;

namespace WingmanX.Models.Meters
{
    public interface IMeterAggregate
    {
        Meter[] InputMeters { get; set; }
        Meter[] OutputMeters { get; set; }
        Meter[] ReturnMeters { get; set; }
        Meter[] TrackMeters { get; set; }
        Meter[] AuxMeters { get; set; }

        // user selected filter
        MeterType metersVisibleToUser { get; set; }

        ushort GetLinkedInputArms(int index);

        void TriggerMetersLayoutChangedEvent(bool clearPeaks);
        void TriggerMetersChangedEvent();
        event EventHandler<EventArgs> MetersChanged;
		event EventHandler<MeterLayoutChangedEventArgs> MetersLayoutChanged;
    }
}
