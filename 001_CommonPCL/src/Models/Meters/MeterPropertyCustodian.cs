/*
 * Keeps the display properties of the meter groups in step with the connected device, its
 * settings, channel linking and the next take's track names. The constructor subscribes every
 * handler, so all later work is event-driven. Most handlers read a bitfield from the settings view
 * model and set one property per meter, where bit i stands for meter i. On each connection, track
 * names, labels, display extras and arm/name permissions are reset, and TrackIndexToMeter is
 * rebuilt. Take-list track name changes are then routed through that map, so it must be built
 * before such changes can be applied.
 */
using System;
using System.Collections.Generic;
using WingmanX.Models.CLink;
using WingmanX.Models.CLink.Packets;
using WingmanX.Models.TakeList;
using WingmanX.ViewModels;

namespace WingmanX.Models.Meters
{
    public class MeterPropertyCustodian
    {
        IMeterAggregate _meters;
        IConnectionViewModel _connection;
        IUserSettingsViewModel _settings;
        ITakeListViewModel _takeList;
        /// <summary>
        /// Maps a take-list track index to the meter that shows its name. It is rebuilt on each
        /// connection and is left empty for products that are in neither the 6-series nor the
        /// MixPre family.
        /// </summary>
        Dictionary<int, Meter> TrackIndexToMeter = new Dictionary<int, Meter>();

        public MeterPropertyCustodian(IMeterAggregate meters, IConnectionViewModel connection, IUserSettingsViewModel settings,
            ITakeListViewModel takeList)
        {
            _meters = meters;
            _connection = connection;
            _settings = settings;
            _takeList = takeList;

            _connection.ConnectionStatusChanged +=
                ResetMeterParamOnConnection;
            _settings.TrackArmsChanged += OnTrackArmChange;
            _settings.InputEnablesChanged += OnInputEnablesChanged;
            _settings.OutputMeterEnabledChanged += OnOutputEnablesChanged;
            _settings.AutoMixerEnablesChanged += OnMixEnablesChanged;
            _settings.AutoMixerModeChanged += OnMixModeChanged;
            _settings.PlaybackEnablesChanged += OnPlaybackEnablesChange;
            _takeList.TakeParameterChanged +=
                OnTakeParameterChanged;
            CLinkPacket.ChannelLinkingChanged += OnChannelLinkingChanged;
        }

        public void ResetMeterParamOnConnection(object sender, ConnectionStatusChangedEventArgs e)
        {
            if (e.ConnectionStatus == ConnectionStatus.Connected)
            {
                ResetTrackNamesToDefaults();
                for (int i = 0; i < MeterConstants.MAX_NUM_METERS_PER_GROUP; i++)
                {
                    // For ProductID.MIX688, DispExtras is set to BLUE_METER alone, replacing other
                    // bits. For other products, only the blue bit is cleared and the rest are
                    // kept.
                    if (_connection.DeviceInfo.ProductID == ProductID.MIX688)
                        _meters.OutputMeters[i].DispExtras = MeterSpecialDisplayInfo.BLUE_METER;
                    else
                        _meters.OutputMeters[i].DispExtras &= ~MeterSpecialDisplayInfo.BLUE_METER;
                    // Both properties get the same value, which is true only for output meters 0–3
                    // on products other than ProductID.MIX688.
                    _meters.OutputMeters[i].Armable =
                        _meters.OutputMeters[i].Nameable = _connection.DeviceInfo.ProductID != ProductID.MIX688 && i < 4;
                }
                // Return and aux labels depend on the product. The MixPre branch changes only the
                // aux meters, so its return meter names stay as they were.
                if (_connection.DeviceInfo.ProductID == ProductID.MIX633)
                {
                    _meters.ReturnMeters[0].TrackName = "RTN";
                    _meters.ReturnMeters[1].TrackName = "RTN";
                    _meters.ReturnMeters[0].ShortLabel = "RT";
                    _meters.ReturnMeters[1].ShortLabel = "RT";
                    _meters.AuxMeters[0].TrackName = MeterConstants.AUX_METER_DEFAULT_NAMES[0];
                    _meters.AuxMeters[1].TrackName = MeterConstants.AUX_METER_DEFAULT_NAMES[1];
                    _meters.AuxMeters[0].ShortLabel = MeterConstants.AUX_METER_SHORT_LABELS[0];
                    _meters.AuxMeters[1].ShortLabel = MeterConstants.AUX_METER_SHORT_LABELS[1];
                }
                else if (_connection.DeviceInfo.IsMixPre())
                {
                    _meters.AuxMeters[0].TrackName = "Camera 1";
                    _meters.AuxMeters[1].TrackName = "Camera 2";
                    _meters.AuxMeters[0].ShortLabel = "C1";
                    _meters.AuxMeters[1].ShortLabel = "C2";
                }
                else
                {
                    _meters.ReturnMeters[0].TrackName = MeterConstants.RETURN_METER_DEFAULT_NAMES[0];
                    _meters.ReturnMeters[1].TrackName = MeterConstants.RETURN_METER_DEFAULT_NAMES[1];
                    _meters.ReturnMeters[0].ShortLabel = MeterConstants.RETURN_METER_SHORT_LABELS[0];
                    _meters.ReturnMeters[1].ShortLabel = MeterConstants.RETURN_METER_SHORT_LABELS[1];
                    _meters.AuxMeters[0].TrackName = MeterConstants.AUX_METER_DEFAULT_NAMES[0];
                    _meters.AuxMeters[1].TrackName = MeterConstants.AUX_METER_DEFAULT_NAMES[1];
                    _meters.AuxMeters[0].ShortLabel = MeterConstants.AUX_METER_SHORT_LABELS[0];
                    _meters.AuxMeters[1].ShortLabel = MeterConstants.AUX_METER_SHORT_LABELS[1];
                }
                CreateTrackIndexToMeterDictionary(_connection.DeviceInfo.ProductID);
            }
        }

        /// <summary>
        /// In the 6-series layout, tracks 0, 1, 14 and 15 map to the four meters of the single
        /// output set, and tracks 2–13 map to InputMeters 0–11. For example, track 5 maps to
        /// InputMeters[3] and track 14 to the set's meter 2. MixPre has only tracks 0–13. Add
        /// throws on a duplicate key, so Clear must run first.
        /// </summary>
        public void CreateTrackIndexToMeterDictionary(ProductID id)
        {
            TrackIndexToMeter.Clear();
            if (DeviceInfo.Is6Series(id))
            {
                // The output set is the track meters for ProductID.MIX688 and the output meters
                // for ProductID.MIX633 and ProductID.MIX664.
                Meter[] single_output_set = null;
                if (id == ProductID.MIX633 || id == ProductID.MIX664)
                    single_output_set = _meters.OutputMeters;
                if (id == ProductID.MIX688)
                    single_output_set = _meters.TrackMeters;

                TrackIndexToMeter.Add(0, single_output_set[0]);
                TrackIndexToMeter.Add(1, single_output_set[1]);
                TrackIndexToMeter.Add(14, single_output_set[2]);
                TrackIndexToMeter.Add(15, single_output_set[3]);
                
                for (int i = 2; i < 14; i++)
                {
                    TrackIndexToMeter.Add(i, _meters.InputMeters[i-2]);
                }
            }
            else if(DeviceInfo.IsMixPre(id))
            {
                TrackIndexToMeter.Add(0, _meters.OutputMeters[0]);
                TrackIndexToMeter.Add(1, _meters.OutputMeters[1]);
                for (int i = 2; i < 14; i++)
                {
                    TrackIndexToMeter.Add(i, _meters.InputMeters[i - 2]);
                }
            }
        }

        public void OnTrackArmChange(object sender, EventArgs e)
        {
            SetTrackArms();
        }

        /// <summary>
        /// Bits 0–3 of trackArms go to the first four track meters (ProductID.MIX688) or output
        /// meters, and bits 4–15 go to InputMeters 0–11. For example, 0x0011 arms meter 0 of the
        /// output set and InputMeters[0]. Each of the 16 meters is also marked armable.
        /// </summary>
        public void SetTrackArms()
        {
            for (int i = 0; i < 16; i++)
            {
                Boolean armed = (_settings.trackArms & (1 << i)) != 0;
                Meter meter;
                if (i < 4)
                    meter = _connection.DeviceInfo.ProductID == ProductID.MIX688 ? _meters.TrackMeters[i] : _meters.OutputMeters[i];
                else
                    meter = _meters.InputMeters[i - 4];
                meter.Armed = armed;
                meter.Armable = true;
            }
        }

        public void OnPlaybackEnablesChange(object sender, EventArgs e)
        {
            SetPlaybackEnables();
        }

        /// <summary>
        /// Uses the same 16-bit layout as SetTrackArms. Outside music mode, no Playback property is
        /// changed, so earlier values remain.
        /// </summary>
        public void SetPlaybackEnables()
        {
            if (_settings.IsInMusicMode)
            {
                for (int i = 0; i < 16; i++)
                {
                    Boolean pb = (_settings.playbackEnables & (1 << i)) != 0;
                    Meter meter;
                    if (i < 4)
                        meter = _connection.DeviceInfo.ProductID == ProductID.MIX688 ? _meters.TrackMeters[i] : _meters.OutputMeters[i];
                    else
                        meter = _meters.InputMeters[i - 4];
                    meter.Playback = pb;
                }
            }
        }

        public void OnInputEnablesChanged(object sender, EventArgs e)
        {
            SetEnables(_meters.InputMeters, _settings.inputEnables);
        }

        public void OnOutputEnablesChanged(object sender, EventArgs e)
        {
            if (_connection.DeviceInfo.ProductID == ProductID.MIX688)
                SetEnables(_meters.TrackMeters, _settings.outputMeterEnabled);
            else
                SetEnables(_meters.OutputMeters, _settings.outputMeterEnabled);
        }

        /// <summary>
        /// Bit i sets meters[i].Enabled, for i from 0 up to MAX_NUM_METERS_PER_GROUP. The array
        /// must hold at least that many meters.
        /// </summary>
        public void SetEnables(Meter[] meters, UInt16 bitfield)
        {
            for (int i = 0; i < MeterConstants.MAX_NUM_METERS_PER_GROUP; i++)
            {
                meters[i].Enabled = (bitfield & (1 << i)) != 0;
            }
        }


        /// <summary>
        /// A mode change alters no meter property. It only asks the aggregate to raise its
        /// layout-changed event, with false.
        /// </summary>
        private void OnMixModeChanged(object sender, EventArgs e)
        {
            _meters.TriggerMetersLayoutChangedEvent(false);
        }

        private void OnMixEnablesChanged(object sender, EventArgs e)
        {
            SetMixEnablesForInputChannels(_settings.autoMixerEnables);
        }

        /// <summary>
        /// Bit i of the auto-mixer enables sets MixModeEnabled on input meter i.
        /// </summary>
        private void SetMixEnablesForInputChannels(UInt16 bitfield)
        {
            for (int i = 0; i < MeterConstants.MAX_NUM_METERS_PER_GROUP; i++)
            {
                _meters.InputMeters[i].MixModeEnabled = (bitfield & (1 << i)) != 0;
            }
        }

        void OnChannelLinkingChanged(object sender, CLinkGetChannelLinkingArgs e)
        {
            SetChannelLinking(e.linking);
        }

        /// <summary>
        /// Meters are handled in pairs that share bit i/2. For example, meters 4 and 5 both read
        /// bit 2. The even meter of a pair gets LinkedRight, the odd meter gets LinkedLeft, and the
        /// opposite side is always cleared. Input meters count as linked if the bit is set in
        /// either inputs or inputsMS.
        /// </summary>
        private void SetChannelLinking(ChannelLinkingStruct linking)
        {
            for (int i = 0; i < MeterConstants.MAX_NUM_METERS_PER_GROUP; i++)
            {
                Boolean msLinkIsSupported = true;
                // Input meter link flags are written only when device info is missing or
                // IsMultiChannelLinkingSupported is false. Otherwise they keep their current
                // values, while output and track meters are always updated from outputs.
                if (_connection.DeviceInfo != null)
                    msLinkIsSupported = !_connection.DeviceInfo.IsMultiChannelLinkingSupported;
                if ((i & 1) == 0)       //left
                {
                    if (msLinkIsSupported)
                    {
                        _meters.InputMeters[i].LinkedRight = ((linking.inputs & (1 << (i / 2))) != 0) || ((linking.inputsMS & (1 << (i / 2))) != 0);
                        _meters.InputMeters[i].LinkedLeft = false;
                    }
                    _meters.OutputMeters[i].LinkedRight = (linking.outputs & (1 << (i / 2))) != 0;
                    _meters.TrackMeters[i].LinkedRight = (linking.outputs & (1 << (i / 2))) != 0;
                    _meters.OutputMeters[i].LinkedLeft = false;
                    _meters.TrackMeters[i].LinkedLeft = false;
                }
                else                    //right
                {
                    if (msLinkIsSupported)
                    {
                        _meters.InputMeters[i].LinkedLeft = ((linking.inputs & (1 << (i / 2))) != 0) || ((linking.inputsMS & (1 << (i / 2))) != 0);
                        _meters.InputMeters[i].LinkedRight = false;
                    }
                    _meters.OutputMeters[i].LinkedLeft = (linking.outputs & (1 << (i / 2))) != 0;
                    _meters.TrackMeters[i].LinkedLeft = (linking.outputs & (1 << (i / 2))) != 0;
                    _meters.OutputMeters[i].LinkedRight = false;
                    _meters.TrackMeters[i].LinkedRight = false;
                }
            }
        }

        /// <summary>
        /// Only track-name changes to the next take are applied. Changes to any other take or
        /// parameter are ignored.
        /// </summary>
        void OnTakeParameterChanged(object sender, TakeParameterChangeArgs e)
        {
            if ((e.takeHandle == _takeList.TakeList.NextTake().TakeHandle)
                &&  (e.takeParameter == CLTakeParameter.TrackName))
            {
                SetTrackNameFromTakeList(e.trackNameCLinkIndex);
            }
        }
        /// <summary>
        /// Converts the CLink index to a track index, then looks up the meter in TrackIndexToMeter.
        /// The dictionary indexer throws KeyNotFoundException if that index was not mapped at the
        /// last connection.
        /// </summary>
        private void SetTrackNameFromTakeList(byte cLinkIndex)
        {
            int index =
                _takeList.TakeList.NextTake().TrackNames.GetTrackIndexFromCLinkIndex(cLinkIndex);
            TrackIndexToMeter[index].TrackName = _takeList.TakeList.NextTake().TrackNames[index];
        }
        private void ResetTrackNamesToDefaults()
        {
            for (int i = 0; i < MeterConstants.MAX_NUM_METERS_PER_GROUP; i++)
            {
                _meters.InputMeters[i].TrackName = MeterConstants.INPUT_METER_DEFAULT_NAMES[i];
                _meters.OutputMeters[i].TrackName = MeterConstants.OUTPUT_METER_DEFAULT_NAMES[i];
            }
        }

        private void ResetTrackNamesToTakeList()
        {
            // Walks CLink indices 0–13, applying each name from the next take.
            for (byte i = 0; i < 14; i++)
            {
                SetTrackNameFromTakeList(i);
            }
        }
    }
}
