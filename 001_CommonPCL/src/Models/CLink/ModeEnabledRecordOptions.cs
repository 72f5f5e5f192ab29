using System;

namespace WingmanX.Models.CLink
{
    [Flags]
    public enum ModeEnabledRecordOptions
    {
        ISOsArmable                         = (1 << 0),     // 0x00000001
        UnrestrictedTimecodeMode            = (1 << 1),   // 0x00000002
        UnrestrictedSampleRate              = (1 << 2),   // 0x00000004
        UnrestrictedBitDepth                = (1 << 3),   // 0x00000008
        LRDisarmableUnlinkable              = (1 << 4),   // 0x00000010 L/R Inputs can have their arm state set independently from one another (if they are both armable and un-linked)
        AmbisonicsMode_AtoB_AmbiX           = (1 << 5),   // 0x00000020
        AmbisonicsMode_AtoB_FuMa            = (1 << 6),   // 0x00000040
        AmbisonicsMode_AtoB_AmbiX_FuMa      = (1 << 7),   // 0x00000080
        AmbisonicsMode_ADirect              = (1 << 8),   // 0x00000100
        AmbisonicsMode_ADirect_AmbiX        = (1 << 9),   // 0x00000200
        AmbisonicsMode_ADirect_FuMa         = (1 << 10),     // 0x00000400
        AmbisonicsMode_B_AmbiX              = (1 << 11),     // 0x00000800
        AmbisonicsMode_B_FuMa               = (1 << 12),     // 0x00001000
        AmbisonicMode_BinauralSupported     = (1 << 13),    // 0x00002000
        /// <summary>
        /// This groups bits 5 to 12 (0x1FE0), and BinauralSupported at bit 13 is outside it.
        /// </summary>
        AmbisonicModes                      = (AmbisonicsMode_AtoB_AmbiX        | AmbisonicsMode_AtoB_FuMa
                                                | AmbisonicsMode_AtoB_AmbiX_FuMa | AmbisonicsMode_ADirect
                                                | AmbisonicsMode_ADirect_AmbiX   | AmbisonicsMode_ADirect_FuMa
                                                | AmbisonicsMode_B_AmbiX         | AmbisonicsMode_B_FuMa),       // 0x00001FE0
        /// <summary>
        /// 0x1F is bits 0 to 4 only, so it includes no ambisonics mode and no binaural bit.
        /// </summary>
        AllOptionsEnabled                   = 0x1F
    }
}
