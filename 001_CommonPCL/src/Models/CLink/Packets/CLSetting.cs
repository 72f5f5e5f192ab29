/*
 * Numbers device settings by position, SampleRate as 0 to Channel11Linking as 19. The linking
 * entries use odd channel numbers only.
 */
namespace WingmanX.Models.CLink.Packets
{
    public enum CLSetting
    {
        SampleRate,
        BitDepth,
        RecordTrackArms,            // bitmap
        InputEnableBitmap,          // bitmap
        TimecodeFrameRate,
        MeterBallistics,
        PeakHold,
        OutputMetersVUCollectionEnable,
        TimecodeMode,
        AutoMixerMode,
        AutoMixerEnables,           // Not valid for MixPre
        AutoMixerAttenuation,       // Not valid for MixPre
        MeterGroup,
        PlaybackEnableBitmap,       // playback track bitmap
        Channel1Linking,
        Channel3Linking,
        Channel5Linking,
        Channel7Linking,
        Channel9Linking,
        Channel11Linking,

        /// <summary>
        /// NumberSettings is 20, the count of the entries above it, so it has to stay last when
        /// settings are added.
        /// </summary>
        NumberSettings

    }
}
