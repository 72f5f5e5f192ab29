using WingmanX.Models.Meters;

namespace WingmanX.ViewModels
{
    public interface IMeter
    {
        /// <summary>
        /// VU, Peak and Extra are single bytes, limited to 0 to 255.
        /// </summary>
        byte VU { get; set; }
        byte Peak { get; set; }
        byte Extra { get; set; }
        bool Armed { get; set; }
        bool Playback { get; }
        bool Armable { get; set; }
        bool Nameable { get; set; }
        bool Linked { get; } // either left or right linked
        bool LinkedLeft { get; }
        bool LinkedRight { get; }
        bool Enabled { get; set; }
        bool MixModeEnabled { get; set; }
        string TrackName { get; set; }
        string ShortLabel { get; set; }
        MeterSpecialDisplayInfo DispExtras { get; set; }
        MeterType Type { get; set; }
        int index { get; set; } // abstract method index (i.e. index in meter graphic horizontal of vertical meter list)
        /// <summary>
        /// trackIndex is nullable, so a meter may have no absolute index.
        /// </summary>
        int? trackIndex { get; set; } // absolute index (i.e. index in input/output/returns/tracks/... meter list)
    }
}
