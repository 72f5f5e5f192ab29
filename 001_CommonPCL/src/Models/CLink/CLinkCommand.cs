namespace WingmanX.Models.CLink
{
    /// <summary>
    /// Each member has an explicit number with its hex beside it, so editing a value changes the
    /// command number.
    /// </summary>
    public enum CLinkCommand
    {
        InvalidCommand          = 0,     // 0x0; // unused

        GetVersion              = 1,     //  0x01
        SetTimeDate             = 12,    // 0x0C
        GetTimeDate             = 14,    // 0x0E
        TransportControl        = 17,    // 0x11
        TransportStatus         = 18,    // 0x12
        GetTimecode             = 19,    // 0x13
        GetTakeList             = 56,    // 0x38
        GetTakeParameter        = 57,    // 0x39
        SetTakeParameter        = 58,    // 0x3A
        FalseTake               = 59,    // 0x3B
        GetSetting              = 60,    // 0x3C
        SetSetting              = 61,    // 0x3D
        GetMeters               = 62,    // 0x3E
        GetDeviceInfo           = 65,    // 0x41
        GetTakeListChangeStatus = 78,    // 0x4E
        SetInputRouting         = 81,    // 0x51
        GetInputRouting         = 82,    // 0x52
        GetParameterChangeStatus = 85,   // 0x55
        GetDriveStatus          = 88,    // 0x58
        GetPowerVoltage         = 89,    // 0x59
        /// <summary>
        /// GetPowerStatus shares 89 with GetPowerVoltage, so a switch cannot list both, and
        /// ToString may return either name.
        /// </summary>
        GetPowerStatus          = 89,    // 0x59
        SetTimecodeGenerator    = 90,    // 0x5A

        SetBaudRate = 91,                // 0x5B //  valid only for USB connections. read-only.
        GetRecordFolder         = 92,    // 0x5C
        SetRecordFolder         = 93,    // 0x5D
        GetChannelLinking       = 94,    // 0x5E
        SetChannelLinking       = 95,    // 0x5F
        Authenticate            = 96,    // 0x60
        GetExtendedParameterChangeStatus = 97,  // 0x61
        GetDynSettingsList      = 98,    // 0x62
        SetDynSettingsList      = 99,    // 0x63
        SoundReport             = 100,   // 0x64
        MediaList               = 101,   // 0x65
        ShowMessage             = 102,   // 0x66
        ValidatePassword        = 103,   // 0x67
        GetUnitMode             = 104    // 0x68
    }

    public static class CLinkConstants
    {
        /// <summary>
        /// The packet layout is header at 0, unit ID at 1, length at 2, command at 3 and data from
        /// 4.
        /// </summary>
        public const byte  PacketHeader = 0xA5;
        /// <summary>
        /// These are the three bytes before the command byte.
        /// </summary>
        public const byte  PacketPreambleLength = 0x3;
        public const byte  PacketHeaderIndex = 0x0;
        public const byte  PacketUnitIDIndex = 0x1;
        public const byte  PacketLengthIndex = 0x2;
        public const byte  PacketCommandIndex = 0x3;

        public const byte  PacketDataStartIndex = 0x4;

        // For AcknowledgeHandler derived packets, i.e. AckTransportControl,AckSetIntputRouting, etc,
        // this is the absolute index of where to start packing data.

        // ACK_HEADER, DEV_ID, LEN, CMD
        public const byte AcknowledgeCommandSpecificDataIndex = 0x05;
        /// <summary>
        /// This is index 3, the same position as PacketCommandIndex.
        /// </summary>
        public const byte PacketDataStartLegacyIndex = 0x3;  // used by Api
        public const int CheckSumBytes = 2; 

        // relevant device_id's
        public const byte DeviceID_BroadcastAll = 0xFE;

        // relevant response id's
        public const byte AcknowlegeID = 0xF0;
        public const byte DataResponseID = 0xF1;
        /// <summary>
        /// An acknowledge status of 0 means success.
        /// </summary>
        public const byte AcknowlegeSuccess = 0x0;

    }
}
