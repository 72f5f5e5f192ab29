/*
 * Bit flags for feature groups. AllGroupsEnabled is 0xFFFF, sixteen bits, ten more than the six
 * named groups use.
 */
using System;

namespace WingmanX.Models.CLink
{
    [Flags]
    public enum ModeEnabledFeatureGroups
    {
        CustomRecord        = (1 << 0),   // 0x00000001
        CustomChannel       = (1 << 1),   // 0x00000002
        CustomHeadphone     = (1 << 2),   // 0x00000004
        CustomMetadata      = (1 << 3),   // 0x00000008
        CustomOutput        = (1 << 4),   // 0x00000010
        CustomGainControl   = (1 << 5),   // 0x00000020
        AllGroupsEnabled    = 0xFFFF
    }
}
