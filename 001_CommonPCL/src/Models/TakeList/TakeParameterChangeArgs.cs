/*
 * Event arguments for a changed take parameter: a take handle, the parameter and a track-name
 * index that defaults to 0, all set once in the constructor and read-only.
 */
using System;
using WingmanX.Models.CLink.Packets;

namespace WingmanX.Models.TakeList
{
    public class TakeParameterChangeArgs : EventArgs
    {
        public TakeParameterChangeArgs(uint takeHandle, CLTakeParameter takeParameter, byte trackNameCLinkIndex = 0)
        {
            this.takeHandle = takeHandle;
            this.takeParameter = takeParameter;
            this.trackNameCLinkIndex = trackNameCLinkIndex;
        }

        public uint takeHandle { get; }
        public CLTakeParameter takeParameter { get; }
        public byte trackNameCLinkIndex { get; }
    }
}
