/*
 * Holds the mutable state of one meter: its level bytes, labels, flags, type, display extras and
 * positions. VU and Peak start at 0xff rather than zero until set.
 */
using System;
using WingmanX.Models.TakeList;
using WingmanX.ViewModels;

namespace WingmanX.Models.Meters
{
    public class Meter : IMeter
    {
        public byte VU { get; set; } = 0xff;
        public byte Peak { get; set; } = 0xff;
        public string TrackName { get; set; } = "";
        public string ShortLabel { get; set; } = "";
        public Meter() { }
        public byte Extra { get; set; }
        public Boolean Armed { get; set; }
        public Boolean Playback { get; set; }
        public Boolean Armable { get; set; }
        public Boolean Nameable { get; set; }
        public Boolean Enabled { get; set; }
        public Boolean MixModeEnabled { get; set; }
        public Boolean LinkedLeft { get; set; }
        public Boolean LinkedRight { get; set; }
        /// <summary>
        /// Computed on each read, so it follows both setters; true when either side is linked.
        /// </summary>
        public Boolean Linked { get { return LinkedLeft || LinkedRight; } }
        public MeterSpecialDisplayInfo DispExtras { get; set; }
        public MeterType Type { get; set; }
        public int index { get; set; }
        /// <summary>
        /// Nullable, so null means no track index was set.
        /// </summary>
        public int? trackIndex { get; set; }
    }
}
