using System;
using WingmanX.Models;
using WingmanX.Models.Meters;
using WingmanX.Models.Transport;
using WingmanX.Models.CLink.Packets;
using WingmanX.Models.CLink;

namespace WingmanX.ViewModels
{
	/// <summary>
	/// Builds every meter once, then fills the horizontal and vertical display arrays for the
	/// product, page, music mode and ambisonic mode. It also pushes track arms and the CL-12 meter
	/// group to the device.
	/// </summary>
	public class MeterViewModel : IMeterViewModel
	{
		private IMeterAggregate _meters;
		private IConnectionViewModel _connection;
		private ICLinkCommands _packetSender;
		private ITransportViewModel _transport;
		private IUserSettingsViewModel _settings;
		private ITakeListViewModel _takeList;
		private bool _inMusicMode;
		private ushort _ambisonicMode;
		private bool InAmbisonicMode => _ambisonicMode != 0;
		private bool ShowBinauralChannels { get; set; }

        public event EventHandler<EventArgs> MetersChanged;

		private MeterType _meterTypesInUse;
		public int MetersPageVisibleToUser { get; private set; }
		private bool _isMetersVisible;
		public bool isMetersVisible
		{
			get { return _isMetersVisible; }
			// Reassigning MeterTypesInUse re-pushes visibility to the aggregate. While hidden, the
			// aggregate gets NoMeters.
			set { _isMetersVisible = value; MeterTypesInUse = _meterTypesInUse; }
		}

		public MeterType MeterTypesInUse
		{ 
			get
			{
				if (!isMetersVisible)
					return MeterType.NoMeters;
				return _meterTypesInUse;
			}
			private set
			{ 
				_meterTypesInUse = value;
				if (isMetersVisible)
					_meters.metersVisibleToUser = _meterTypesInUse;
				else
					_meters.metersVisibleToUser = MeterType.NoMeters;
			} 
		}

		public Meter[] HorizontalMeters { get; set; } = new Meter[MeterConstants.MAX_NUM_METERS_DISPLAYED_HORIZ];
		public Meter[] VerticalMeters { get; set; } = new Meter[MeterConstants.MAX_NUM_METERS_DISPLAYED_VERT];

		public event EventHandler<MeterLayoutChangedEventArgs> MetersLayoutChanged = delegate { };

        /* Ambisonic stuff:
         *   On ADirect in Horizontal, it shows 4 meters in the horizontal, and 12 in the vertical. 
         *   With AtoB, you only get 4 meters in the vertical layout 
         *   Ambisonic mode can also come with extra binaural meters on the same side as the input metering, so what you see is dependant on Mode being selected 
         *   ADirect mode can also be toggled to only have 4 meters in the horizontal mode. This will not impact any other layouts or ambisonic modes. 
         *   
         *   Thankfully, this only affects Input metering and not Track metering. 
         *   
         *   
         *   Additionally, a User can also change to display Aux instead of Input meters when in vertical. On MIX664 and MIX633 products, 
         *   the Aux meters do exist in vertical layout, but should not be shown in ambisonic mode
		 */
        public MeterViewModel(IMeterAggregate meters, IConnectionViewModel connection, ICLinkCommands packetSender, ITransportViewModel transport, IUserSettingsViewModel settings, ITakeListViewModel takeList)
		{
			_meters = meters;
			_connection = connection;
			_packetSender = packetSender;
			_transport = transport;
			_settings = settings;
			_takeList = takeList;
			_connection.ConnectionStatusChanged += ResetMeterDisplaysOnConnection;
			_connection.DeviceInfoChanged += ManageCL12Meters;
			_meters.MetersChanged += (sender, e) => TriggerMetersChangedEvent();           
			_meters.MetersLayoutChanged += (sender, e) => TriggerMeterViewModelLayoutChangedEvent(e.clearPeaks);
			_inMusicMode = _settings.IsInMusicMode;
			_settings.FeatureModeChanged += OnFeatureModeChanged;
			 
			// Every group gets MAX_NUM_METERS_PER_GROUP meters, so each label table needs at least
			// that many entries.
			for (var i = 0; i < MeterConstants.MAX_NUM_METERS_PER_GROUP; i++)
			{
				_meters.InputMeters[i] = new Meter()
				{                                  
					index = i,
					Type = MeterType.InputMeters,
					ShortLabel = MeterConstants.INPUT_METER_SHORT_LABELS[i],                         
					TrackName = MeterConstants.INPUT_METER_DEFAULT_NAMES[i],
					Armable = true,
					Nameable = true,
					trackIndex = i + 2,
				};
				_meters.OutputMeters[i] = new Meter()
				{
					index = i,
					Type = MeterType.OutputMeters,
					ShortLabel = MeterConstants.OUTPUT_METER_SHORT_LABELS[i],
					TrackName = MeterConstants.OUTPUT_METER_DEFAULT_NAMES[i],
					Enabled = true,
					Armable = i < 4,
					Nameable = i < 4,
					trackIndex = (i < 2) ? i : i + MeterConstants.MAX_NUM_METERS_PER_GROUP
				};
				if(!_meters.OutputMeters[i].Nameable)
				{
					_meters.OutputMeters[i].DispExtras |= MeterSpecialDisplayInfo.DARK_TRACK_NAME_TEXT;
				}
				// Return and aux meters get no trackIndex, so EditChannelStripName ignores them.
				_meters.ReturnMeters[i] = new Meter()
				{
					index = i,
					Type = MeterType.ReternMeters,
					ShortLabel = MeterConstants.RETURN_METER_SHORT_LABELS[i],
					TrackName = MeterConstants.RETURN_METER_DEFAULT_NAMES[i],
					DispExtras = MeterSpecialDisplayInfo.DARK_TRACK_NAME_TEXT,  //Cannot change the name of a Return Meter
					Enabled = true,
					Armable = false,
					LinkedLeft = (i & 1) != 0,
					LinkedRight = (i & 1) == 0
				};
				_meters.TrackMeters[i] = new Meter()
				{
					index = i,
					Type = MeterType.TrackMeters,
					ShortLabel = MeterConstants.TRACK_METER_SHORT_LABELS[i],
					TrackName = MeterConstants.TRACK_METER_DEFAULT_NAMES[i],
					Enabled = true,
					Armable = true,
					Nameable = true,
					trackIndex = (i < 2) ? i : i + MeterConstants.MAX_NUM_METERS_PER_GROUP
				};
				_meters.AuxMeters[i] = new Meter()
				{
					index = i,
					Type = MeterType.AuxMeters,
					ShortLabel = MeterConstants.AUX_METER_SHORT_LABELS[i],
					TrackName = MeterConstants.AUX_METER_DEFAULT_NAMES[i],
				};
			}
		}

        /// <summary>
        /// To arm a track/input if it or the next is not already armed, else to disarm both.
        /// This is mainly designed for the use with stereo tracks that produce only one meter, however will use
        /// the isLinked parameter to determine actual arms.  Regardless of selecting the odd or even
        /// meter, both the even and odd of the corrisponding linked track are armed. Think only TRS and stereo tracks here.
        /// </summary>
        /// <param name="type">Type.</param>
        /// <param name="meterIndex">Meter index. Both inputs and outputs can only be armed between index 0 and 3</param>
        /// <param name="isLinked">If set to <c>true</c> is linked.</param>
        public void ToggleTrackArm(MeterType type, int meterIndex, bool isLinked)
        {
			// Arm bit mapping: output or track meters 0 to 3 use bits 0 to 3, and input meter n
			// uses bit n + 4 (input 1 uses bit 5). Output or track meters from index 4 on throw.
			var trackIndex = 0;
			if ((type == MeterType.OutputMeters ||
				type == MeterType.TrackMeters) && meterIndex < 4)
				trackIndex = meterIndex; //main track 1 and 2
			else if (type == MeterType.InputMeters)
				trackIndex = meterIndex + 4;  //inputs 1 and 2
			else
				throw new ArgumentOutOfRangeException("Meter type '" + type + "' at index '" + meterIndex + "' is not armable.");

			bool isMix10 = false;
			if(_connection.DeviceInfo != null)
				isMix10 = _connection.DeviceInfo.IsMultiChannelLinkingSupported && type == MeterType.InputMeters;
			
			if(InAmbisonicMode)
			{
				if(!CanArmBinauralAndLeftRight)
					return;  //this mode blocks the creation of these tracks so player cannot modify button state

				// In ambisonic mode only the two inputs right after the ambisonic inputs can
				// toggle. With 4 ambisonic inputs that is meters 4 and 5; all others return
				// silently.
				if(MeterType.InputMeters == type)
				{
					var ftatInputTracksCount = GetAmbisonicInputCount(false);

					if(meterIndex != ftatInputTracksCount && meterIndex != ftatInputTracksCount + 1)
						return;
				}
			}

			var newTracks = _settings.trackArms;

            if (isMix10)
            {
                var trackLinked = _meters.GetLinkedInputArms(meterIndex);

                trackLinked <<= 4;  //0000 11 00 to 1100 1100.
                newTracks ^= trackLinked;
            }
            else /* XOR second bit appropriately */
            {
				newTracks = (ushort)(newTracks ^ (1 << trackIndex));
                if (isLinked)
                    newTracks ^= (ushort)(1 << (trackIndex + ((meterIndex % 2 == 0) ? 1 : -1))); // 0000 0010, xor with 0000 0010 = remove
            }

            // Local settings and listeners are updated before the device receives the new arm
            // mask.
            _settings.trackArms = newTracks;
            _settings.TriggerTrackArmsChangedEvent();
            _packetSender.SetSetting(CLSetting.RecordTrackArms, newTracks);
        }//<* ToggleTrackArm */

		/// <summary>
		/// Silently ignored when disconnected, when the next take has handle 0, or when the meter
		/// has no track index. The current take is renamed too only while recording an armed meter.
		/// </summary>
		public void EditChannelStripName(IMeter meter, string name)
		{
			if (_connection.ConnectionStatus != ConnectionStatus.Connected)
				return;

			if (!_takeList.TakeList.NextTake().IsHandleValid) 
     			return;

			if (meter.trackIndex.HasValue == false) return; //We don't always know our track indexes

            
            if (_transport.TransportStatus.IsRecording() && meter.Armed)
            {
                _takeList.TakeList.CurrentTake().TrackNames[meter.trackIndex.Value] = name;
            }
			_takeList.TakeList.NextTake().TrackNames[meter.trackIndex.Value] = name;   
		}//EditChannelStripName

		public void TriggerMeterViewModelLayoutChangedEvent(bool clearPeaks)
		{
			// MetersLayoutChanged starts with an empty delegate so it is never null. MetersChanged
			// has no such default, hence the null check below.
			MetersLayoutChanged(this, new MeterLayoutChangedEventArgs(clearPeaks));
		}

		public void TriggerMetersChangedEvent()
		{
			if (MetersChanged != null)
				MetersChanged(this, new EventArgs());
		}

		public void UpdateMeterTypesInUse()
		{
			MeterType types = MeterType.NoMeters;
			foreach(Meter m in HorizontalMeters)
			{
				if(m != null)
					types |= m.Type;
			}
			foreach(Meter m in VerticalMeters)
			{
				if(m != null)
					types |= m.Type;
			}
			MeterTypesInUse = types;
			ManageCL12Meters(this, new DeviceInfoChangedEventArgs(_connection.DeviceInfo));
		}

		public void IncrementMeterPageInView()
		{
			if (_connection.ConnectionStatus != ConnectionStatus.Connected)
				return;
			// Wraps around. Example: with 3 pages, page 2 goes to 0. HowManyMeterPagesGiven throws
			// for an unrecognised product.
			MetersPageVisibleToUser++;
			MetersPageVisibleToUser %= HowManyMeterPagesGiven(_connection.DeviceInfo.ProductID);
			UpdateWhichMetersToDisplay();
		}

		public void DecrementMeterPageInView()
		{
			if (_connection.ConnectionStatus != ConnectionStatus.Connected)
				return;
			MetersPageVisibleToUser--;
			// Stepping back from page 0 wraps to the last page.
			if (MetersPageVisibleToUser < 0)
				MetersPageVisibleToUser = HowManyMeterPagesGiven(_connection.DeviceInfo.ProductID) - 1;
            UpdateWhichMetersToDisplay();
		}

		//A user may have changed the meters in view, make sure they get to see them upon reconnecting to the MIX 
		public void ResetMeterDisplaysOnConnection(object sender, ConnectionStatusChangedEventArgs e)
		{
			// NoDevice also resets the display, which leaves it empty because
			// UpdateWhichMetersToDisplay clears the arrays when not connected.
			if (e.ConnectionStatus == ConnectionStatus.Connected ||
				e.ConnectionStatus == ConnectionStatus.NoDevice )
			{
				ResetDisplaidMeters();
			}
		}

		private void OnFeatureModeChanged(object sender, EventArgs e)
		{
			bool changed = false;
			// A music mode change zeroes the ambisonic and binaural state. In that same event the
			// record feature bits are not read.
			if(_settings.IsInMusicMode != _inMusicMode)
			{
				_inMusicMode = _settings.IsInMusicMode;
				changed = true;

				//If we are entering or leaving music mode, make sure we update display
				_ambisonicMode = 0;
                ShowBinauralChannels = false;
			}
			else
			{
                //We should actually be tracking all productIDS here, but Ambisonics to CL-12 are limited to the NM products.
                ushort ambisonicMask = (ushort)((int)ModeEnabledRecordOptions.AmbisonicModes & (int)_settings.RecordFeaturesEnabled);
				if(_ambisonicMode != ambisonicMask)
				{
					_ambisonicMode = ambisonicMask;
					changed = true;
				}

                var showBinaural = ((int)ModeEnabledRecordOptions.AmbisonicMode_BinauralSupported & (int)_settings.RecordFeaturesEnabled) != 0;
                if(showBinaural != this.ShowBinauralChannels)
                {
                    ShowBinauralChannels = showBinaural;
                    changed = true;
                }
			}

			if(changed)
			{
				ResetDisplaidMeters();
			}
		}

		public void ResetDisplaidMeters()
		{
			MetersPageVisibleToUser = 0;
			UpdateWhichMetersToDisplay ();
		}

		public void ManageCL12Meters(object sender, DeviceInfoChangedEventArgs e)
		{
			if (_connection == null || _packetSender == null || _connection.DeviceInfo == null)
				return;
			if (_connection.ConnectionStatus == ConnectionStatus.Connected && _connection.DeviceInfo.IsCL12Connected())
			{
				// Sent only while a CL-12 is attached, as a single byte.
				_packetSender.SetSetting(CLSetting.MeterGroup, (byte)MeterTypesInUse);
			}
		}

		public void ManageOutputMeters()
		{
			if (_connection.ConnectionStatus != ConnectionStatus.Connected)
				return;
			if (_connection.DeviceInfo.ProductID != ProductID.MIX688)
				return;

			// On the MIX688, page 2 is the output meter page, so VU collection runs only while
			// that page is shown.
			_packetSender.SetSetting(CLSetting.OutputMetersVUCollectionEnable, (ushort)((MetersPageVisibleToUser == 2) ? 1 : 0));
		}

		private void SetInputMetersDefaultLabels()
		{
			if (_meters != null && _meters.InputMeters != null)
			{
				// Display arrays hold the same Meter objects as InputMeters, so ambisonic
				// relabelling changes the source meters. This restores the defaults before each
				// layout.
				var N = _meters.InputMeters.Length;
				for (var i = 0; i < N; i++)
				{
					_meters.InputMeters[i].ShortLabel = MeterConstants.INPUT_METER_SHORT_LABELS[i];
				}
			}
		}

		private void ClearVerticalMeterNames(int start)
		{
			// Acts only on the six-channel models; a negative start is ignored.
			if( _connection.DeviceInfo.ProductID != ProductID.MixPre6 &&
				_connection.DeviceInfo.ProductID != ProductID.MixPreII6)
				return;

			if(start < 0)
				return;

			for(;start < VerticalMeters.Length; start++)
			{
				if(VerticalMeters[start] != null)
				    VerticalMeters[start].ShortLabel = string.Empty;
			}
		}

		/// <summary>
		/// AmbiX order is W, Y, Z, X and FuMa order is W, X, Y, Z. Every written slot must already
		/// be filled by CopyMeters, or this throws NullReferenceException. Example: ADirect_AmbiX
		/// writes slots 4 to 7, so at least 8 meters must be copied.
		/// </summary>
		private void SetupAmbisonicChannels()
		{
			if(!InAmbisonicMode)
			    return;
			
			var inputMode = (ModeEnabledRecordOptions)_ambisonicMode;

			//In some ambisonic mode, we should clear out the FTAT tracks
			int i=0;		    
			switch(inputMode)
			{
				case ModeEnabledRecordOptions.AmbisonicsMode_AtoB_AmbiX:
				{   
					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_W_NAME;
					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_Y_NAME;
					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_Z_NAME;
					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_X_NAME;
					ClearVerticalMeterNames(i); //If the CL-12 is connected
				}
				break;
				case ModeEnabledRecordOptions.AmbisonicsMode_AtoB_FuMa:
				{   
					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_W_NAME;
					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_X_NAME;
					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_Y_NAME;
					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_Z_NAME;
					ClearVerticalMeterNames(i); //If the CL-12 is connected
				}
				break;
				case ModeEnabledRecordOptions.AmbisonicsMode_AtoB_AmbiX_FuMa:
				{   
					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_W_NAME;
					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_Y_NAME;
					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_Z_NAME;
					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_X_NAME;

					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_W_NAME;
					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_X_NAME;
					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_Y_NAME;
					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_Z_NAME;
					ClearVerticalMeterNames(i); //If the CL-12 is connected
				}
				break;
				case ModeEnabledRecordOptions.AmbisonicsMode_ADirect:
				{   
		    		//leave all names blank. (might not bet true for CL-12)
					ClearVerticalMeterNames(4);
				}
				break;
				case ModeEnabledRecordOptions.AmbisonicsMode_ADirect_AmbiX:
				{   
					i += 4; //Skip first 4 meter which are linear mics.

					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_W_NAME;
					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_Y_NAME;
					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_Z_NAME;
					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_X_NAME;
				}
				break;
				case ModeEnabledRecordOptions.AmbisonicsMode_ADirect_FuMa:
				{   
					i += 4; //Skip first 4 meter which are linear mics.

					    VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_W_NAME;
						VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_X_NAME;
						VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_Y_NAME;
						VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_Z_NAME;
				}
				break;
				case ModeEnabledRecordOptions.AmbisonicsMode_B_AmbiX:
				{
					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_W_NAME;
					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_Y_NAME;
					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_Z_NAME;
					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_X_NAME;
					ClearVerticalMeterNames(i);
				}
				break;
				case ModeEnabledRecordOptions.AmbisonicsMode_B_FuMa:
				{
					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_W_NAME;
					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_X_NAME;
					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_Y_NAME;
					VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_Z_NAME;
					ClearVerticalMeterNames(i);
				}
				break;

			}//switch

			// Binaural labels sit right after the ambisonic inputs (slots 4 and 5 with 4 inputs),
			// the same meters ToggleTrackArm allows.
			if(ShowBinauralChannels)
			{
				//Note, vertical meters are taken from here, and put into horiz meters.
			    i = GetAmbisonicInputCount(false); 
			    VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_BINAURAL_LEFT_NAME;
			    VerticalMeters[i++].ShortLabel = MeterConstants.AMBISONIC_BINAURAL_RIGHT_NAME;
			}
		}
		
	    /// <summary>
	    /// False only on six-channel models in the 8-channel ambisonic modes.
	    /// </summary>
	    private bool CanArmBinauralAndLeftRight
	    {
			get
			{
			    //This breaks NM codec further, but will AB-side of tracks would be overwritten. There is no path to go in limbo state
				var can = true;
				if(_connection.DeviceInfo.ProductID == ProductID.MixPre6 ||
				   _connection.DeviceInfo.ProductID == ProductID.MixPreII6)
			    {
					if(InAmbisonicMode)
					{
						var modeMask = (ModeEnabledRecordOptions)_ambisonicMode;
						switch(modeMask)
						{
							case ModeEnabledRecordOptions.AmbisonicsMode_AtoB_AmbiX_FuMa:
							case ModeEnabledRecordOptions.AmbisonicsMode_ADirect_AmbiX:
							case ModeEnabledRecordOptions.AmbisonicsMode_ADirect_FuMa:
							    can = false;
							break;
						}
					}
			    }
			    return can;
			}		   
		}
		
		/// <summary>
		/// Ten-channel models always count 8, whatever the mode. Other models count 4 or 8 by mode,
		/// and 0 for an unmatched mask. Example: a six-channel model in ADirect with binaural shown
		/// gives 4 + 2 = 6.
		/// </summary>
		private int GetAmbisonicInputCount(bool includeBinaural)
		{
			int extraTracks = 0;
			if(_connection.DeviceInfo.ProductID == ProductID.MixPre10T ||
			   _connection.DeviceInfo.ProductID == ProductID.MixPreII10)
			{
			    extraTracks = 8;
			}
			else
			{
				var modeMask = (ModeEnabledRecordOptions)_ambisonicMode;
				switch(modeMask)
				{
				case ModeEnabledRecordOptions.AmbisonicsMode_AtoB_AmbiX:
				case ModeEnabledRecordOptions.AmbisonicsMode_AtoB_FuMa:
				case ModeEnabledRecordOptions.AmbisonicsMode_ADirect:
				case ModeEnabledRecordOptions.AmbisonicsMode_B_FuMa:
				case ModeEnabledRecordOptions.AmbisonicsMode_B_AmbiX:
					extraTracks = 4;
				break;

				case ModeEnabledRecordOptions.AmbisonicsMode_AtoB_AmbiX_FuMa:
				case ModeEnabledRecordOptions.AmbisonicsMode_ADirect_AmbiX:
				case ModeEnabledRecordOptions.AmbisonicsMode_ADirect_FuMa:
                    extraTracks = 8;
				break;
				}
			}
			if(includeBinaural && ShowBinauralChannels)
				extraTracks += 2;
			
			return extraTracks;
		}


		public void UpdateWhichMetersToDisplay()
		{
			// Must clear first, because CopyMeters appends after the first null slot. When
			// disconnected the layout is left empty and peaks are cleared.
			ClearDisplayArrays();
			if (_connection.ConnectionStatus != ConnectionStatus.Connected)
			{
				TriggerMeterViewModelLayoutChangedEvent(true);
				return;
			}
			SetInputMetersDefaultLabels();
			if(_inMusicMode)
			{
				// Music mode uses this single layout for every product.
				CopyMeters(2,0,_meters.OutputMeters,HorizontalMeters);
				CopyMeters(12,0,_meters.InputMeters,VerticalMeters);
			}
			else if(InAmbisonicMode)
			{
				//The user can alter the first maybe 8 meter page by using physical buttons or CL-Commands
				if(MetersPageVisibleToUser == 0)
				{
				    //Input layout with output metering
				    var extraTracks = GetAmbisonicInputCount(true);
	    
					CopyMeters(2, 0, _meters.OutputMeters, HorizontalMeters);
					CopyMeters(extraTracks, 0, _meters.InputMeters, VerticalMeters);
					SetupAmbisonicChannels();
				}
				else if(MetersPageVisibleToUser == 1)
				{
					//Paging in on vertical display, no ambisonics allowed to page of many AUX
					if(ProductID.MixPre6 == _connection.DeviceInfo.ProductID ||
					   ProductID.MixPreII6 == _connection.DeviceInfo.ProductID)
					{
					    // CopyMeters appends, so outputs come first and aux meters follow.
					    CopyMeters(2,0,_meters.OutputMeters, VerticalMeters);
						CopyMeters(4, 0, _meters.AuxMeters, VerticalMeters);
					}
			        else if (ProductID.MixPre10T == _connection.DeviceInfo.ProductID||
			                 ProductID.MixPreII10 == _connection.DeviceInfo.ProductID)
			        {
						CopyMeters(2,0,_meters.OutputMeters, VerticalMeters);
						CopyMeters(6, 0, _meters.AuxMeters, VerticalMeters);
			        }
				}
				//Would support a page 3 if didnt hard code buttons to select A/X output
			}
			else
			{
				// Products without a case, such as the M models outside music mode, get an empty
				// layout.
				switch(_connection.DeviceInfo.ProductID)
				{
					case ProductID.MIX633:
						if (MetersPageVisibleToUser == 0)
						{
							CopyMeters(4, 0, _meters.OutputMeters, VerticalMeters);
							CopyMeters(6, 0, _meters.InputMeters, VerticalMeters);
						}
						else if (MetersPageVisibleToUser == 1)
						{
							CopyMeters(2, 0, _meters.OutputMeters, VerticalMeters);
							CopyMeters(6, 0, _meters.InputMeters, VerticalMeters);
						}
						else if (MetersPageVisibleToUser == 2)
						{
							CopyMeters(6, 0, _meters.OutputMeters, VerticalMeters);
							CopyMeters(2, 0, _meters.ReturnMeters, VerticalMeters);
						}
						break;
					case ProductID.MIX664:
						if (MetersPageVisibleToUser == 0)
						{
							CopyMeters(2, 0, _meters.OutputMeters, HorizontalMeters);
							CopyMeters(12, 0, _meters.InputMeters, VerticalMeters);
						}
						else if (MetersPageVisibleToUser == 1)
						{
							CopyMeters(4, 0, _meters.OutputMeters, VerticalMeters);
							CopyMeters(6, 0, _meters.InputMeters, VerticalMeters);
						}
						else if (MetersPageVisibleToUser == 2)
						{
							CopyMeters(4, 0, _meters.OutputMeters, VerticalMeters);
							CopyMeters(6, 0, _meters.ReturnMeters, VerticalMeters);
						}
						break;
					case ProductID.MIX688:
						if (MetersPageVisibleToUser == 0)
						{
							CopyMeters(2, 0, _meters.TrackMeters, HorizontalMeters);
							CopyMeters(12, 0, _meters.InputMeters, VerticalMeters);
						}
						else if (MetersPageVisibleToUser == 1)
						{
							CopyMeters(4, 0, _meters.TrackMeters, VerticalMeters);
							CopyMeters(6, 0, _meters.ReturnMeters, VerticalMeters);
						}
						else if (MetersPageVisibleToUser == 2)
						{
							CopyMeters(8, 0, _meters.OutputMeters, VerticalMeters);
						}
						break;
					case ProductID.MixPre3:
					case ProductID.MixPreII3:
						if (MetersPageVisibleToUser == 0)
						{
							CopyMeters(2, 0, _meters.OutputMeters, VerticalMeters);
							CopyMeters(3, 0, _meters.InputMeters, VerticalMeters);
						}
						else if (MetersPageVisibleToUser == 1)
						{
							CopyMeters(2, 0, _meters.OutputMeters, VerticalMeters);
							CopyMeters(4, 0, _meters.AuxMeters, VerticalMeters);
						}
						break;
					case ProductID.MixPre6:
					case ProductID.MixPreII6:
						if (MetersPageVisibleToUser == 0)
						{
							CopyMeters(2, 0, _meters.OutputMeters, VerticalMeters);
							CopyMeters(6, 0, _meters.InputMeters, VerticalMeters);
						}
						else if (MetersPageVisibleToUser == 1)
						{
							CopyMeters(2, 0, _meters.OutputMeters, VerticalMeters);
							CopyMeters(4, 0, _meters.AuxMeters, VerticalMeters);
						}
						break;
					case ProductID.MixPre10T:
					case ProductID.MixPreII10:
						if (MetersPageVisibleToUser == 0)
						{
							CopyMeters(2, 0, _meters.OutputMeters, VerticalMeters);
							CopyMeters(10, 0, _meters.InputMeters, VerticalMeters);
						}
						else if (MetersPageVisibleToUser == 1)
						{
							CopyMeters(2, 0, _meters.OutputMeters, VerticalMeters);
							CopyMeters(6, 0, _meters.AuxMeters, VerticalMeters);
						}
						break;
				}
			}
			//Get enabled meter page visibility set in CL-12
			UpdateMeterTypesInUse();
			ManageOutputMeters();

			TriggerMeterViewModelLayoutChangedEvent(true);
		}

		private void ClearDisplayArrays()
		{
			for (var i = 0; i < MeterConstants.MAX_NUM_METERS_DISPLAYED_HORIZ; i++)
			{
				HorizontalMeters[i] = null;
			}
			for (var i = 0; i < MeterConstants.MAX_NUM_METERS_DISPLAYED_VERT; i++)
			{
				VerticalMeters[i] = null;
			}
		}

		/// <summary>
		/// These counts must match the page branches in UpdateWhichMetersToDisplay.
		/// </summary>
		private int HowManyMeterPagesGiven(ProductID id)
		{
			if(_settings.IsInMusicMode)
				return 1;

			switch (id)
			{
				case ProductID.MIX664:
				case ProductID.MIX633:
				case ProductID.MIX688:
				    return 3;
				case ProductID.MixPre3:
				case ProductID.MixPre6:
				case ProductID.MixPre10T:
				case ProductID.MixPreII3:
				case ProductID.MixPreII6:
				case ProductID.MixPreII10:
				     return 2;
				case ProductID.MixPre10M:
				case ProductID.MixPre3M:
				case ProductID.MixPre6M:
					return 1;
				default:
					throw new ArgumentException("Product ID not recognized....");
			}
		}

		/// <summary>
		/// Appends thisMany meters, starting at startIndex, after the first null slot in the
		/// destination. Throws ArgumentException if startIndex is past the source or the copy would
		/// overrun the destination. Example: with 2 slots filled, copying 6 writes slots 2 to 7.
		/// </summary>
		private void CopyMeters(int thisMany, int startIndex, Meter[] from, Meter[] to)
		{
			if (startIndex > from.Length - 1)
				throw new ArgumentException("Tried to copy meters that dont exist");
			var toStartIndex = 0;
			int i;
			for (i = 0; i < to.Length; i++)
			{
				if (to[i] == null)
				{
					toStartIndex = i;
					break;
				}
			}
			if (toStartIndex + thisMany > to.Length)
				throw new ArgumentException("Tried to add more meters than room");

			for (int j = startIndex, k = toStartIndex; j < thisMany + startIndex; j++, k++)
			{
				to[k] = from[j];
			}
		}
	}
}
