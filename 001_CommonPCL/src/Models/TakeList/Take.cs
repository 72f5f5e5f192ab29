  /*
   * Holds one take's metadata and keeps it in step with the device over the CLink command
   * interface. There are two write paths. The SetXxxFromCLink methods, PlaybackTrackBitmap and
   * TimecodeStart only store values that came from the device. The Filename, Scene, Notes,
   * TakeNumber and Circled setters also send the new value back through packetSender, but only
   * when the take has a non-zero handle. Each stored field ORs a bit into UpdateFlags, so callers
   * can use HasUpdates and GetSingleUpdateFlag to see what has arrived and ask for what is still
   * missing; track names follow the same scheme through TrackNames, which shares this take's
   * handle.
   */
  using System;
  using System.IO;
  using WingmanX.Models.CLink;
  using WingmanX.Models.CLink.Commands.SetCommands;
  using WingmanX.Models.CLink.Packets;

  namespace WingmanX.Models.TakeList
  {
      public class Take : ICLinkAccessibleTake
      {
          public const int MaxTracks = 16;
          private const int MaxTrackIndex = MaxTracks - 1;
          /// <summary>
          /// May be null; every sending setter checks it before use, so a take without a sender
          /// still stores and flags values locally.
          /// </summary>
          private readonly ICLinkCommands packetSender;

          private string       _filename = string.Empty;
          private string       _scene = string.Empty;
          private string       _timecodeStart = string.Empty;
          private string       _notes = string.Empty;
          private string       _takeNumber = String.Empty;
          private int          _playbackTrackBitmap;
          private bool         _circled;
          /// <summary>
          /// Zero (UInt32.MinValue) means the take has no device handle; IsHandleValid, the sending
          /// setters and ClearAll all depend on that meaning.
          /// </summary>
          private uint         _takeHandle;
          /// <summary>
          /// Always sized to MaxTracks (16) slots, whatever the connected product supports.
          /// </summary>
          public Tracks        TrackNames;

          public Take(uint handle, ICLinkCommands packetSender)
          {
              // TrackNames must exist before TakeHandle is assigned, because the TakeHandle setter
              // writes through to TrackNames and would throw a NullReferenceException otherwise.
              TrackNames   = new Tracks(MaxTracks, packetSender);
              this.packetSender = packetSender;
              TakeHandle   = handle;
          }

          /// <summary>
          /// Music mode takes priority and gives 14. Otherwise the product ID picks the count
          /// directly, e.g. MixPre6 gives 8. A product not listed falls through to MaxTracks (16),
          /// as does any call made while AppState or its settings are still null.
          /// </summary>
          public int MaxNumberTracks()
          {
              int nTracks = MaxTracks;
              var appState = AppState.Instance;

              if (((appState != null) && (appState.UserSettingsViewModel != null)) && appState.UserSettingsViewModel.IsInMusicMode)
              {
                  // music mode has 14ch including the M SPLIT in the middle
                  nTracks = 14;
              }
              else
              {
                  switch (DeviceSpecs.GetProductID())
                  {
                      case ProductID.MIX633:
                          return 10;
                      case ProductID.MIX664:
                          return 16;
                      case ProductID.MIX688:
                          return 16;
                      case ProductID.MixPre3:
                          return 5;
                      case ProductID.MixPre6:
                          return 8;
                      case ProductID.MixPre10T:
                          return 12;
                      case ProductID.MixPre3M:
                          return 14;
                      case ProductID.MixPre6M:
                          return 14;
                      case ProductID.MixPre10M:
                          return 14;
                      case ProductID.MixPreII3:
                          return 5;
                      case ProductID.MixPreII6:
                          return 8;
                      case ProductID.MixPreII10:
                          return 12;
                  }
              }

              return nTracks;
          }

          public void SetFilenameFromCLink(string fn)
          {
              if (fn != null)
              {
                  _filename   =  fn;
                  UpdateFlags |= TakeUpdateFlags.Filename;
              }
          }

          public string Filename
          {
              get { return _filename; }
              set
              {
                  if (value != null)
                  {
                      _filename = value;
                      UpdateFlags |= TakeUpdateFlags.Filename;

                      // With a zero handle the value is stored and flagged locally but never sent;
                      // ClearAll relies on this to blank a take without sending empty fields to
                      // the device.
                      if (null != packetSender && IsHandleValid)
                      {   
                          packetSender.SetTakeParameter(TakeHandle, CLTakeParameter.FileName, _filename);
                      }
                  }
              }
          }

          public void SetSceneNameFromCLink(string sn)
          {
              if (sn != null)
              {
                  _scene = sn;
                  UpdateFlags |= TakeUpdateFlags.Scene;
              }
          }

          public string Scene
          {
              get { return _scene; }
              set
              {
                  if (value != null)
                  {
                      _scene = value;
                      UpdateFlags |= TakeUpdateFlags.Scene;

                      if (null != packetSender && IsHandleValid)
                      {
                          packetSender.SetTakeParameter(TakeHandle, CLTakeParameter.SceneName, _scene);
                      }
                  }
              }
          }

          public string TimecodeStart
          {
              get { return _timecodeStart; }
              set
              {
                  if(value != null)
                  {
                      // The all-255 timecode from the device is stored as the dashed placeholder
                      // instead; this setter never sends anything back.
                      if (value == "255:255:255:255")
                          value = "--:--:--:--";

                      _timecodeStart = value;
                      UpdateFlags |= TakeUpdateFlags.TimecodeStart;
                  }
              }
          }

          public void SetNotesFromCLink(string notes)
          {
              if (notes != null)
              {
                  _notes = notes;
                  UpdateFlags |= TakeUpdateFlags.Notes;
              }
          }

          public string Notes
          {
              get { return _notes; }
              set
              {
                  if (value != null)
                  {
                      _notes = value;
                      UpdateFlags |= TakeUpdateFlags.Notes;

                      if (null != packetSender && IsHandleValid)
                      {
                          packetSender.SetTakeParameter(TakeHandle, CLTakeParameter.Notes, _notes);
                      }
                  }
              }
          }

          public string TakeNumber
          {
              get { return _takeNumber; }
              set
              {
                  if (value != null)
                  {
                      _takeNumber = value;
                      UpdateFlags |= TakeUpdateFlags.TakeNumber;

                      if (null != packetSender && IsHandleValid)
                      {
                          packetSender.SetTakeParameter(TakeHandle, CLTakeParameter.TakeNumber, _takeNumber);
                      }
                  }
              }
          }

          // Callback for new device placket, do not send back...
          public int PlaybackTrackBitmap
          {
              get
              {
                  return _playbackTrackBitmap;
              }
              set
              {
                  // The CLink index mapping is rebuilt from the new bitmap using the current
                  // IsNextTake, so IsNextTake has to be set before this setter runs for the
                  // mapping to match.
                  _playbackTrackBitmap    = value;
                  TrackNames.Reset(0);
                  TrackNames.CreateTrackCLinkIndices(_playbackTrackBitmap, IsNextTake);
                  UpdateFlags |= TakeUpdateFlags.PlayTracks;
              }
          }


          // Callback for new device placket, do not send back...
          public void SetCircleTakeFromCLink(bool circled)
          {
              _circled = circled;
              UpdateFlags |= TakeUpdateFlags.Circled;
          }

          public bool Circled
          {
              get
              {
                  return _circled;
              }
              // If the value is unchanged or the handle is zero, the assignment is ignored
              // entirely, neither stored nor flagged, which is why ClearAll uses
              // SetCircleTakeFromCLink instead.
              set
              {
                  // Only send back if value has changed compared to current value.
                  if (_circled != value && IsHandleValid)
                  {
                      _circled    = value;
                      UpdateFlags |= TakeUpdateFlags.Circled;

                      if (null != packetSender && IsHandleValid)
                      {
                          packetSender.SetTakeParameter(TakeHandle, CLTakeParameter.CircleTake, (byte)(_circled ? 1 : 0));
                      }
                  }
              }
          }

          public bool IsMP3
          {
              // Filename is never null because every write path ignores null. For example,
              // "clip.MP3" gives ".mp3" and returns true, while a name without an extension gives
              // "" and returns false.
              get { return ".mp3" == Path.GetExtension(Filename).ToLowerInvariant(); }
          }

          public uint TakeHandle
          {
              get { return _takeHandle; }
              set
              {
                  // Keeps TrackNames on the same handle as its take.
                  _takeHandle = value;
                  // Inherit...
                  TrackNames.TakeHandle = value;
              }
          }

          public bool IsHandleValid
          {
              get { return TakeHandle != UInt32.MinValue; }
          }

          public bool IsHandle(uint handle)
          {
              return handle == TakeHandle;
          }

          // Special flag for "Record" take. It is both the "Next" Take and the current recording take.
          public bool IsNextTake { get; set; }

          /// <summary>
          /// Walks CLink indices from 0 in order, maps each to its track slot, and returns the
          /// first whose name has not been received. The next take checks the device maximum; other
          /// takes check only their playback tracks. With maxTrack 8 and indices 0–2 received, the
          /// result is 3; if all 8 are received the result is 8, which means nothing is left.
          /// </summary>
          public int  GetNextTrackNameUpdateIndex()
          {
              // Find or create next Track Name that is needed.
              int index = 0;


              // Skip any and all names already having been received for this Take...
              int maxTrack = IsNextTake ? MaxNumberTracks() : TrackNames.NumberPlaybackTracks;
              for (; index < maxTrack; ++index)
              {
                  int i = TrackNames.GetTrackIndexFromCLinkIndex(index);
                  if (!TrackNames.IsNameUpdated[i])
                      break;
              }

              return index;
          }

          public void SetTrackNameFromCLink(string name, int cLinkIndex)
          {
              TrackNames.SetTrackNameWithCLinkIndexWithoutPacketSend(name, cLinkIndex);
              // Each received name may complete the set, so completeness is rechecked after every
              // store.
              UpdateTrackNameUpdateFlag();
          }

          private void UpdateTrackNameUpdateFlag()
          {
              // Find or create next Track Name that is needed.
              int index = 0;

              // Skip any and all names already having been received for this Take...
              int maxTrack = IsNextTake ? MaxNumberTracks() : TrackNames.NumberPlaybackTracks;
              for (; index < maxTrack; ++index)
              {
                  int i = TrackNames.GetTrackIndexFromCLinkIndex(index);
                  if (!TrackNames.IsNameUpdated[i])
                      break;
              }

              // The TrackName flag is set only once the same scan as GetNextTrackNameUpdateIndex
              // runs off the end. If maxTrack is 0, the flag is set at once.
              if (index == maxTrack)
              {
                  UpdateFlags |= TakeUpdateFlags.TrackName;
              }
          }

          public TakeUpdateFlags UpdateFlags { get; set; }

          public bool HasUpdates(TakeUpdateFlags flags)
          {
              // Every requested bit must be set: asking for Filename|Scene when only Filename is
              // flagged returns false.
              return (flags & UpdateFlags) == flags;
          }

          /** Returns a single flag of the bitmask provided that still has not been updated or set in UpdateFlags. Returns 0 if none. **/
          public TakeUpdateFlags GetSingleUpdateFlag(TakeUpdateFlags flags)
          {
              if (flags == 0) return 0;
              // check walks bits from low to high, so the lowest missing bit wins. After 32 shifts
              // it overflows to 0 and ends the loop. Example: flags 0b0110 with UpdateFlags 0b0010
              // skips bit 1 and returns 0b0100.
              uint check = 1;
              while (check != 0)
              {
                  if (((uint)flags & ~(uint)UpdateFlags & check) != 0) return (TakeUpdateFlags)check;
                  check <<= 1;
              }
              return 0;
          }

          private string GetTrack(int trackIndex)
          {
              // Indices at or beyond MaxTracks return null instead of reaching the TrackNames
              // indexer.
              if (trackIndex >= MaxTracks) return null;
              return TrackNames[trackIndex];
          }

          public void ClearAll()
          {
              // The handle is cleared first so the setters below see IsHandleValid as false and
              // send nothing to the device.
              TakeHandle = UInt32.MinValue;
              IsNextTake = false;
              TrackNames.Reset(0);
              Filename              = string.Empty;
              TimecodeStart         = string.Empty;
              Scene                 = string.Empty;
              Notes                 = string.Empty;
              TakeNumber            = string.Empty;
              // Resets the track mapping again, now with IsNextTake already false.
              PlaybackTrackBitmap   = 0;
              // The Circled setter would ignore this assignment while the handle is zero.
              SetCircleTakeFromCLink(false);
              // Zeroed last because each setter above ORs in its own flag.
              UpdateFlags           = 0;
          }

          public void ClearUpdateFlags()
          {
              UpdateFlags = 0;
              TrackNames.ClearUpdateFlags();
          }
      }
  }
