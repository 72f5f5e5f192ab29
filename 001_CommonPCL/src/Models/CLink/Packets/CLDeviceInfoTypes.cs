/*
 * Defines the event arguments that carry one device-info parameter, and the encoding of a
 * multi-channel link value. A link value is a channel-count code, possibly combined with the
 * 0x8000 FadersOnlyMode flag. ChannelsInGroup turns such a value into a plain channel count.
 */
using System;

namespace WingmanX.Models.CLink.Packets
{
    public class CLDeviceInfoParameterArgs : EventArgs {
        public CLDeviceInfoParameter param { get; set; }
        public CLDeviceInfoParameterArgs(CLDeviceInfoParameter param) {
            this.param = param;
        }
    }
    public static class MultiChannelLink {
        public const UInt16 LinkOff = 0;
        public const UInt16 LinkStereo = 1;
        public const UInt16 LinkStereoMS = 2;
        public const UInt16 Link3Channels = 3;
        public const UInt16 Link4Channels = 4;
        public const UInt16 Link5Channels = 5;
        public const UInt16 Link6Channels = 6;
        public const UInt16 Link7Channels = 7;
        public const UInt16 Link8Channels = 8;
        /// <summary>
        /// This high bit can be set on top of any link code, so it must be masked off before the
        /// code is compared.
        /// </summary>
        public const UInt16 FadersOnlyMode = 0x8000;
        /// <summary>
        /// Clears FadersOnlyMode, then maps the code to a count. For example, 0x8003 becomes 3,
        /// giving 3 channels. Both stereo codes give 2, and LinkOff or any code above 8 gives 0.
        /// </summary>
        public static int ChannelsInGroup(UInt16 value) {
            int numChannels = 0;
            value = (UInt16)(value & (~FadersOnlyMode));
            switch (value) {
                case LinkOff:
                    numChannels = 0;
                    break;
                case LinkStereo:
                case LinkStereoMS:
                    numChannels = 2;
                    break;
                case Link3Channels:
                    numChannels = 3;
                    break;
                case Link4Channels:
                    numChannels = 4;
                    break;
                case Link5Channels:
                    numChannels = 5;
                    break;
                case Link6Channels:
                    numChannels = 6;
                    break;
                case Link7Channels:
                    numChannels = 7;
                    break;
                case Link8Channels:
                    numChannels = 8;
                    break;
            }
            return numChannels;
        }
    }
}
