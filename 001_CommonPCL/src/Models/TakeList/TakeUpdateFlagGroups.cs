/*
 * Combines TakeUpdateFlags bits into preset masks. The presets nest inside each other, and
 * UpdateListOnly combined with UpdateNonListOnlyNoTracks equals UpdateAllUsedNoTracks (0x59 |
 * 0x106 = 0x15F).
 */
using System;

namespace WingmanX.Models.TakeList
{
    [Flags]
    public enum TakeUpdateFlagGroups
    {
        /// <summary>
        /// Every TakeUpdateFlags bit, 0x3FF.
        /// </summary>
        UpdateAll = TakeUpdateFlags.Filename | TakeUpdateFlags.TakeNumber |
                        TakeUpdateFlags.Scene | TakeUpdateFlags.Notes |
                        TakeUpdateFlags.Circled | TakeUpdateFlags.WildTake |
                        TakeUpdateFlags.TimecodeStart | TakeUpdateFlags.TrackName |
                        TakeUpdateFlags.PlayTracks | TakeUpdateFlags.TimecodeLength,
        /// <summary>
        /// Leaves out TrackName (0x80) only, giving 0x37F; PlayTracks stays in.
        /// </summary>
        UpdateAllNoTracks = TakeUpdateFlags.Filename | TakeUpdateFlags.TakeNumber |
                            TakeUpdateFlags.Scene | TakeUpdateFlags.Notes |
                            TakeUpdateFlags.Circled | TakeUpdateFlags.WildTake |
                            TakeUpdateFlags.TimecodeStart | TakeUpdateFlags.PlayTracks |
                            TakeUpdateFlags.TimecodeLength,
        /// <summary>
        /// Also leaves out WildTake and TimecodeLength, giving 0x15F.
        /// </summary>
        UpdateAllUsedNoTracks = TakeUpdateFlags.Filename | TakeUpdateFlags.TakeNumber |
                                TakeUpdateFlags.Scene | TakeUpdateFlags.Notes |
                                TakeUpdateFlags.Circled | TakeUpdateFlags.TimecodeStart |
                                TakeUpdateFlags.PlayTracks,
        /// <summary>
        /// Filename, notes, circle and start timecode: 0x59.
        /// </summary>
        UpdateListOnly = TakeUpdateFlags.Filename | TakeUpdateFlags.Notes |
                            TakeUpdateFlags.Circled | TakeUpdateFlags.TimecodeStart,
        /// <summary>
        /// The remaining used fields, not in UpdateListOnly: 0x106.
        /// </summary>
        UpdateNonListOnlyNoTracks = TakeUpdateFlags.TakeNumber | TakeUpdateFlags.Scene |
                                        TakeUpdateFlags.PlayTracks,
        /// <summary>
        /// UpdateAllUsedNoTracks plus TrackName, giving 0x1DF.
        /// </summary>
        UpdateEditInfo = TakeUpdateFlags.Filename | TakeUpdateFlags.TakeNumber |
                            TakeUpdateFlags.Scene | TakeUpdateFlags.Notes |
                            TakeUpdateFlags.Circled | TakeUpdateFlags.TimecodeStart |
                            TakeUpdateFlags.TrackName | TakeUpdateFlags.PlayTracks,
    }
}
