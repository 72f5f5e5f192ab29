/*
 * Decides which device parameters must be fetched again and issues the fetch requests through the
 * CLinkDevice. Each parameter group is tracked as a bit in one of three flag bytes, and three
 * kinds of state are combined. Change bits come from ServiceParameterChanges, init bits are set to
 * all ones at each connection, and a per-product supported mask is chosen at connection. Bits
 * marked urgent are requested at once by ServiceUrgentFlags. The rest are requested one bit per
 * call to serviceUpdates. Each request clears its bits from both the change and init state.
 */
using System;
using System.Runtime.InteropServices;
using WingmanX.Models.CLink;
using WingmanX.Models.CLink.Packets;

namespace WingmanX.Models.DeviceParameters
{
    [StructLayout(LayoutKind.Sequential)]
    public struct UrgentFlagsStruct : IEquatable<UrgentFlagsStruct> {
        public ParameterFlagsStruct        pFlags;
        public UInt32                     nextTakeChanges;
        public UInt32                     currTakeChanges;
        public UInt32                     takeHandle;
        public UInt32                     takeUpdateMode;

        public bool Equals(UrgentFlagsStruct other)
        {
            if (other.pFlags.flags1 != pFlags.flags1) return false;
            if (other.pFlags.flags2 != pFlags.flags2) return false;
            if (other.pFlags.flags3 != pFlags.flags3) return false;
            if (other.nextTakeChanges != nextTakeChanges) return false;
            if (other.currTakeChanges != currTakeChanges) return false;
            if (other.takeHandle != takeHandle) return false;
            if (other.takeUpdateMode != takeUpdateMode) return false;
            return true;
        }

        public override bool Equals(object obj) {
            if (obj == null) return false;
            return Equals((UrgentFlagsStruct)obj);
        }

        public static bool operator ==(UrgentFlagsStruct lhs, UrgentFlagsStruct rhs) {
            return lhs.Equals(rhs);
        }
        public static bool operator !=(UrgentFlagsStruct lhs, UrgentFlagsStruct rhs) {
            return !lhs.Equals(rhs);
        }
    }

    public class DeviceParameterInfo
    {
        /// <summary>
        /// Holds the pending change bits gathered from device reports. The Flags1/2/3 update
        /// methods clear a bit once its request is sent.
        /// </summary>
        ChangeStatusStruct changes;
        UrgentFlagsStruct urgentFlags;
        /// <summary>
        /// Set to all ones at construction and at each connection, so every supported parameter is
        /// fetched once. Because it is always ANDed with productSupportedFlags, unsupported bits
        /// here have no effect.
        /// </summary>
        private ParameterFlagsStruct initFlags;
        /// <summary>
        /// Stays zero until a connection picks a mask. Until then, init bits and incoming changes
        /// produce no requests.
        /// </summary>
        ParameterFlagsStruct productSupportedFlags;
        CLinkDevice device;

        /// <summary>
        /// Reset leaves urgentFlags untouched, so the constructor clears the urgent bits itself.
        /// The device is stored last, which works only because Reset and SetInitFlags make no
        /// device calls.
        /// </summary>
        public DeviceParameterInfo(CLinkDevice device) {
            Reset();
            urgentFlags.pFlags.flags1 = 0;
            urgentFlags.pFlags.flags2 = 0;
            urgentFlags.pFlags.flags3 = 0;
            this.device = device;
        }

        /// <summary>
        /// Clears pending changes and the supported mask, then re-arms the init bits. With the mask
        /// at zero, nothing is requested until OnConnectionStatusChanged sets it again.
        /// </summary>
        public void Reset() {
            changes.takeFlags = 0;
            changes.takeHandle = 0;
            changes.takeInfo1 = 0;
            changes.takeInfo2 = 0;
            changes.pFlags.flags1 = 0;
            changes.pFlags.flags2 = 0;
            changes.pFlags.flags3 = 0;
            productSupportedFlags.flags1 = 0;
            productSupportedFlags.flags2 = 0;
            productSupportedFlags.flags3 = 0;
            SetInitFlags();
        }

        public void SetInitFlags() {
            initFlags.flags1 = 255;
            initFlags.flags2 = 255;
            initFlags.flags3 = 255;
        }

        /// <summary>
        /// Replaces the whole urgent set and immediately requests any bit that is now urgent and
        /// already pending.
        /// </summary>
        public void SetUrgentFlags(UrgentFlagsStruct flags) {
            urgentFlags = flags;
            ServiceUrgentFlags();
        }

        /// <summary>
        /// Services a single parameter needing an update
        /// </summary>
        /// <returns>returns true if there are requests pending</returns>
        public bool serviceUpdates() {
            // The pending bits are the change bits plus the still-unfetched supported init bits,
            // and only the lowest of these is serviced. For example, a flags2 mask of 0x48 right
            // after connection gives 0x08 on this call and 0x40 on the next, because each update
            // clears its bit. Flags1 is always drained before flags2, and flags2 before flags3.
            byte mask = GetSingleUpdateMask((byte)(changes.pFlags.flags1 | (initFlags.flags1 & productSupportedFlags.flags1)));
            if (mask != 0) {
                ParameterFlags1Update(mask);
                return true;
            }
            mask = GetSingleUpdateMask((byte)(changes.pFlags.flags2 | (initFlags.flags2 & productSupportedFlags.flags2)));
            if (mask != 0) {
                ParameterFlags2Update(mask);
                return true;
            }
            mask = GetSingleUpdateMask((byte)(changes.pFlags.flags3 | (initFlags.flags3 & productSupportedFlags.flags3)));
            if (mask != 0) {
                ParameterFlags3Update(mask);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works on a copy of the reported changes. It drops unsupported bits and ORs the rest into
        /// the pending set, so repeated reports accumulate until serviced. Urgent bits are then
        /// requested right away, and the others wait for serviceUpdates.
        /// </summary>
        public void ServiceParameterChanges(object sender, ParameterChangedArgs paramChanges) {
            ChangeStatusStruct msg = paramChanges.parameterChanges;
            msg.pFlags.flags1 &= productSupportedFlags.flags1;
            msg.pFlags.flags2 &= productSupportedFlags.flags2;
            msg.pFlags.flags3 &= productSupportedFlags.flags3;
            changes.pFlags.flags1 |= msg.pFlags.flags1;
            changes.pFlags.flags2 |= msg.pFlags.flags2;
            changes.pFlags.flags3 |= msg.pFlags.flags3;
            ServiceUrgentFlags();
        }

        public void OnDisplayInfoChanged(object sender, DeviceInfoChangedEventArgs e) {
        }

        /// <summary>
        /// Acts only on a Connected status with known device info. Any other status, or missing
        /// info, leaves all state as it was.
        /// </summary>
        public void OnConnectionStatusChanged(object sender, ConnectionStatusChangedEventArgs e) {
            DeviceInfo di = device.DeviceInfo;
            if (e.ConnectionStatus == ConnectionStatus.Connected && di != null) {
                if (di.Is6Series()) {
                    if (di.ProductID == ProductID.MIX688 || di.ProductID == ProductID.MIX633) {
                        productSupportedFlags.flags1 = 0xC3;
                        productSupportedFlags.flags2 = 0xC8;
                        productSupportedFlags.flags3 = 0x47;
                    } else {
                        productSupportedFlags.flags1 = 0xC3;
                        productSupportedFlags.flags2 = 0xC8;
                        productSupportedFlags.flags3 = 0x43;
                    }
                } else if (di.IsMixPre()) {
                    productSupportedFlags.flags1 = 0xC3;
                    productSupportedFlags.flags2 = 0x48;
                    productSupportedFlags.flags3 = 0x43;
                } else {
                    // Products outside both families support nothing, so none of their init bits
                    // or reported changes will lead to a request.
                    productSupportedFlags.flags1 = 0;
                    productSupportedFlags.flags2 = 0;
                    productSupportedFlags.flags3 = 0;
                }

                // Added after the family mask is chosen, so it also applies to products whose mask
                // is otherwise zero.
                if (di.IsSoundReportSupported()) {
                    productSupportedFlags.flags2 |= (byte)ParameterFlags2.SoundReportInfo;
                }
                // The init bits must be re-armed after the mask is set, so the urgent pass below
                // sees every supported parameter as unfetched.
                SetInitFlags();
                ServiceUrgentFlags();
            }
        }

        /// <summary>
        /// Unlike serviceUpdates, this requests every qualifying bit of a byte in one call. A bit
        /// qualifies when it is urgent, supported, and either changed or still unfetched since
        /// connection.
        /// </summary>
        void ServiceUrgentFlags() {
            byte pFlagsChanged;
            UrgentFlagsStruct filteredUrgentFlags = urgentFlags;
            filteredUrgentFlags.pFlags.flags1 &= productSupportedFlags.flags1;
            filteredUrgentFlags.pFlags.flags2 &= productSupportedFlags.flags2;
            filteredUrgentFlags.pFlags.flags3 &= productSupportedFlags.flags3;

            pFlagsChanged = (byte)(changes.pFlags.flags1 & filteredUrgentFlags.pFlags.flags1);
            pFlagsChanged |= (byte)(initFlags.flags1 & filteredUrgentFlags.pFlags.flags1);
            if (pFlagsChanged != 0) {
                ParameterFlags1Update(pFlagsChanged);
            }
            pFlagsChanged = (byte)(changes.pFlags.flags2 & filteredUrgentFlags.pFlags.flags2);
            pFlagsChanged |= (byte)(initFlags.flags2 & filteredUrgentFlags.pFlags.flags2);
            if (pFlagsChanged != 0) {
                ParameterFlags2Update(pFlagsChanged);
            }
            pFlagsChanged = (byte)(changes.pFlags.flags3 & filteredUrgentFlags.pFlags.flags3);
            pFlagsChanged |= (byte)(initFlags.flags3 & filteredUrgentFlags.pFlags.flags3);
            if (pFlagsChanged != 0) {
                ParameterFlags3Update(pFlagsChanged);
            }
        }

        /// <summary>
        /// Scans from bit 0 upward and returns the lowest set bit. For example, 0x48 gives 0x08.
        /// The loop ends when the shift overflows the byte to 0, and 0 is also returned for empty
        /// input.
        /// </summary>
        private byte GetSingleUpdateMask(byte updates) {
            if (updates == 0)
                return 0;
            byte mask = 1;
            while (mask != 0) {
                if ((updates & mask) != 0) {
                    return mask;
                }
                mask = (byte)(mask << 1);
            }
            return 0;
        }

        private void ParameterFlags1Update(byte flags) {
            if ((flags & (int)ParameterFlags1.TransportMode) != 0) {
                device.GetTransportStatus();
            }
            // One bit can trigger several requests. The playback enable bitmap is fetched along
            // with track arms only when the device reports music mode.
            if ((flags & (int)ParameterFlags1.ArmTracks) != 0) {
                device.GetSetting(CLSetting.RecordTrackArms);
                if (device.IsInMusicMode) {
                    device.GetSetting(CLSetting.PlaybackEnableBitmap);
                }
            }
            if ((flags & (int)ParameterFlags1.MeterBallistics) != 0) {
                device.GetSetting(CLSetting.MeterBallistics);
            }
            if ((flags & (int)ParameterFlags1.MeterPeakHold) != 0) {
                device.GetSetting(CLSetting.PeakHold);
            }
            // Every bit passed in is cleared from both the pending and init state, including bits
            // that have no request in this method. This clearing is what lets serviceUpdates move
            // on to the next bit.
            changes.pFlags.flags1 &= (byte)~flags;
            initFlags.flags1 &= (byte)~flags;
        }
        private void ParameterFlags2Update(byte flags) {
            if ((flags & (int)ParameterFlags2.ChannelLinking) != 0) {
                device.GetChannelLinking();
            }
            if ((flags & (int)ParameterFlags2.SampleRate) != 0) {
                device.GetSetting(CLSetting.SampleRate);
            }
            if ((flags & (int)ParameterFlags2.BitDepth) != 0) {
                device.GetSetting(CLSetting.BitDepth);
            }
            if ((flags & (int)ParameterFlags2.InputEnable) != 0) {
                device.GetSetting(CLSetting.InputEnableBitmap);
            }
            // Sound report info is refreshed by rebuilding the device's dynamic settings list
            // rather than by a single GetSetting call.
            if ((flags & (int)ParameterFlags2.SoundReportInfo) != 0) {
                device.dynSettingsList.UpdateList();
            }
            changes.pFlags.flags2 &= (byte)~flags;
            initFlags.flags2 &= (byte)~flags;
        }
        private void ParameterFlags3Update(byte flags) {
            if ((flags & (int)ParameterFlags3.TimecodeMode) != 0) {
                device.GetSetting(CLSetting.TimecodeMode);
            }
            if ((flags & (int)ParameterFlags3.TimecodeFrameRate) != 0) {
                device.GetSetting(CLSetting.TimecodeFrameRate);
            }
            // One AutoMix bit fetches three separate settings: mode, enables and attenuation.
            if ((flags & (int)ParameterFlags3.AutoMix) != 0) {
                device.GetSetting(CLSetting.AutoMixerMode);
                device.GetSetting(CLSetting.AutoMixerEnables);
                device.GetSetting(CLSetting.AutoMixerAttenuation);
            }
            if ((flags & (int)ParameterFlags3.FeatureEnableMode) != 0) {
                device.GetUnitMode();
            }
            changes.pFlags.flags3 &= (byte)~flags;
            initFlags.flags3 &= (byte)~flags;
        }
    }

    /// <summary>
    /// Carries one reported ChangeStatusStruct to ServiceParameterChanges.
    /// </summary>
    public class ParameterChangedArgs : EventArgs {
        public ChangeStatusStruct parameterChanges { get; set; }
        public ParameterChangedArgs(ChangeStatusStruct changes) {
            parameterChanges = changes;
        }
    }

}
