/*
 * Packs message options into one byte: bits 0 and 1 pick an icon and bits 2 to 4 pick a duration,
 * so an icon and a duration are combined with OR, e.g. IconWarning | DurationThreeSeconds gives
 * 0x0E.
 */
namespace WingmanX.Models.CLink
{
    using System;

    [Flags]
    public enum CLShowMessageOptions : byte
    {
        IconNone                = 0,    //       0x00
        IconQuestionMark        = 0x01,
        IconWarning             = 0x02,
        IconInfo                = IconQuestionMark | IconWarning,
        DurationOneSecond       = 0x04,     //  0000 100
        DurationTwoSeconds      = 0x08,     //  0001 000
        DurationThreeSeconds    = 0x0C,     //  0001 100
        /// <summary>
        /// Duration field value 4 means five seconds, and there is no four-second step, so field
        /// values 4 to 7 give 5 to 8 seconds.
        /// </summary>
        DurationFiveSeconds     = 0x10,     //  0010 000
        DurationSixSeconds      = 0x14,     //  0010 100
        DurationSevenSeconds    = 0x18,     //  0011 000
        DurationEightSeconds    = 0x1C,     //  0011 100
    }
}
