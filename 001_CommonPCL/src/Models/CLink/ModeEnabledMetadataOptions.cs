using System;

namespace WingmanX.Models.CLink
{
    [Flags]
    public enum ModeEnabledMetadataOptions
    {
        SceneTakeLabels     = (1 << 0),     // 0x00000001
        NotesVisible        = (1 << 1),   // 0x00000002
        FalseTakeEnabled    = (1 << 2),   // 0x00000004
        FilenameEditable    = (1 << 3),   // 0x00000008 enforce character set limitations (A-Z,0-9, _)
        /// <summary>
        /// 0xFF covers bits 0 to 7, which is more than the four named options.
        /// </summary>
        AllOptionsEnabled   = 0xFF
    }
}
