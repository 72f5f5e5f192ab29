/*
 * Carries a ChannelLinkingStruct to handlers of CLinkPacket.ChannelLinkingChanged, raised by
 * TriggerChannelLinkingChanged.
 */
using System;
using WingmanX.Models.Meters;

namespace WingmanX.Models.CLink.Packets
{
    public class CLinkGetChannelLinkingArgs : EventArgs
    {
        public CLinkGetChannelLinkingArgs(ChannelLinkingStruct linking)
        {
            this.linking = linking;
        }

        public ChannelLinkingStruct linking { get; }
    }
}
