using System;
using System.Linq;
using WingmanX.Models.CLink;
using WingmanX.Models.DeviceParameters;
using WingmanX.Models.Meters;
using WingmanX.Models.Timecode;

namespace WingmanX.ViewModels
{
    /// <summary>
    /// Interface for the UserSettings viewmodel
    /// </summary>
    public interface IUserSettingsViewModel
    {
        /// <summary>
        /// Event that triggers when the Urgent flags are changed, useful to trigger an overall menu update by dependants
        /// </summary>
        void OnUpdateUrgentFlags(object sender, UrgentFlagsStruct flags);

        //Properties of UserSettings view model, these numbers are all integers related to their enums so values taken from associated data source can be
        //used to set up UI components without losing any data

        /// <summary>
        /// The control link sample rate enum of either 44.1 kHz or 48 kHz
        /// </summary>
        CLSampleRate sampleRate { get; }

        /// <summary>
        ///The device control link bit depth value in bits, whether 24 or 32-bit is enabled
        /// </summary>
        ushort bitDepth { get; }

        /// <summary>
        /// The device control link value for which recorders are in record-arm state, each channel has 16 bits with a 0 representing Record Armed and a 1 representing Record Disarm
        /// CH12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1
        /// </summary>
        ushort trackArms { get; set; }

        /// <summary>
        /// The device control link value for which inputs are enabled / disabled for recording and metering, each channel has 16 bits with a 0 representing Disabled and a 1 representing Enabled
        /// CH12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1
        /// </summary>
        ushort inputEnables { get; }

        /// <summary>
        /// The MixPre's current timecode Frame-Rate
        /// </summary>
        Framerate timecodeFrameRate { get; }

        /// <summary>
        /// The MixPre's current Meter Ballistics setting, different between Peak, RMS, and LUFS
        /// </summary>
        MeterBallistics meterBallistics { get; }

        /// <summary>
        /// The peak hold time value
        /// </summary>
        ushort meterPeakHoldTime { get; }

        /// <summary>
        /// The device control link value for which channes the output meter is enabled for. Each channel has a 16 bit space with a 0 representing disabled and 1 representing enabled
        /// CH12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1
        /// </summary>
        ushort outputMeterEnabled { get; }

        /// <summary>
        /// The timecode mode for the MixPre, consists of OFF, Record Run, Free Run, Time Of Day and External
        /// </summary>
        TimecodeMode timecodeMode { get; }

        /// <summary>
        /// Setting for the AutoMixer to adjust the attenuation of all audio channels at once, OFF, To Mix, and To Mono
        /// </summary>
        AutoMixerMode autoMixerMode { get; }

        /// <summary>
        /// The device control link value for which channels have automixer enabled. Each channel has a 16 bit space with a 0 repesenting Disabled and a 1 representing Enabled
        /// CH12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1
        /// </summary>
        ushort autoMixerEnables { get; }

        /// <summary>
        /// The amount of attenuation for all channels with the AutoMixer enabled, between -18 dB and 0 dB
        /// </summary>
        ushort autoMixerAtten { get; }

        /// <summary>
        /// The device control link value for which channels are associated with the main meter, each of the 8 main channels has a meter group with
        /// 2 bits each where 00 represents both L & R channels monitored by the meter, 01 represents only the L channel, 10 represents only the R channel, and 11 represents off
        /// CH8, 7, 6, 5, 4, 3, 2, 1
        /// </summary>
        ushort meterGroup { get; }

        /// <summary>
        /// The device control link value for which playback input is enabeld, each channel has 16 bits with a 0 representing Disabled and a 1 representing enabled
        /// CH12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1
        /// </summary>
        ushort playbackEnables { get; }

        /// <summary>
        /// The PreRecord's current mode, which is either Standard, Music or Ambisonic
        /// </summary>
        DeviceMode DeviceMode { get; }

        /// <summary>
        /// The PreRecord's enabled feature groups for the current operating mode.
        /// There is an enum class of the feature set per operating mode, to read or write the mode you will reference the offsets, bit width, and multiplier for the current operating mode.
        /// </summary>
        ModeEnabledFeatureGroups EnabledFeatureGroups { get; }

        /// <summary>
        /// The PreRecord's enabled record options for the current operating mode, in a 128bit array each bit represents an individual enabled/disabled state for a record setting
        /// in the record setup view. Each row in that view is a separate bit which might have additional sub-bits depending on the option.
        /// </summary>
        ModeEnabledRecordOptions RecordFeaturesEnabled { get; }

        /// <summary>
        /// The PreRecord's enabled channel options for the current operating mode.
        /// </summary>
        ModeEnabledChannelOptions ChannelFeaturesEnabled { get; }

        /// <summary>
        /// The PreRecord's enabled metadata options for the current operating mode.
        /// </summary>
        ModeEnabledMetadataOptions MetadataFeaturesEnabled { get; }

        /// <summary>
        /// Checks if the current mode is set to music mode (true) or not (false)
        /// </summary>
        bool IsInMusicMode { get; }

        /// <summary>
        /// Checks if the current mode is set to ambissonic mode (true) or not (false)
        /// </summary>
        bool IsInAmbisonicMode { get; }


        //Events related to property values being changed

        /// <summary>
        /// Triggers when the SampleRate changes
        /// </summary>
        event EventHandler SampleRateChanged;

        /// <summary>
        /// Triggers when the BitDepth changes
        /// </summary>
        event EventHandler BitDepthChanged;

        /// <summary>
        /// Triggers when the TrackArms value changes
        /// </summary>
        event EventHandler TrackArmsChanged;

        /// <summary>
        /// Triggers when the InputEnables value changes
        /// </summary>
        event EventHandler InputEnablesChanged;

        /// <summary>
        /// Triggers when the Frame-Rate changes
        /// </summary>
        event EventHandler TimecodeFrameRateChanged;

        /// <summary>
        /// Triggers when the Meter Ballistics change
        /// </summary>
        event EventHandler MeterBallisticsChanged;

        /// <summary>
        /// Triggers when the Meter Peak Hold Time changes
        /// </summary>
        event EventHandler MeterPeakHoldTimeChanged;

        /// <summary>
        /// Triggers when the OutputMeterEnabled value changes
        /// </summary>
        event EventHandler OutputMeterEnabledChanged;

        /// <summary>
        /// Triggers when the Timecode Mode changes
        /// </summary>
        event EventHandler TimecodeModeChanged;

        /// <summary>
        /// Triggers when the AutoMixer Mode changes
        /// </summary>
        event EventHandler AutoMixerModeChanged;

        /// <summary>
        /// Triggers when the AutoMixerEnables value changes
        /// </summary>
        event EventHandler AutoMixerEnablesChanged;

        /// <summary>
        /// Triggers when the AutoMixerAtten value changes
        /// </summary>
        event EventHandler AutoMixerAttenChanged;

        /// <summary>
        /// Triggers when the MeterGroup value changes
        /// </summary>
        event EventHandler MeterGroupChanged;

        /// <summary>
        /// Triggers when the PlaybackEnables value changes
        /// </summary>
        event EventHandler PlaybackEnablesChanged;

        /// <summary>
        /// Triggers when the MixPre's Mode value changes, useful for other components to update their valid inputs and values
        /// </summary>
        event EventHandler FeatureModeChanged;

        //below are helper functions to trigger events when needed for different viewmodels
        /// <summary>
        /// Triggers the TrackArms event when needed to allow updates between VMs
        /// </summary>
        void TriggerTrackArmsChangedEvent();
    }
}
