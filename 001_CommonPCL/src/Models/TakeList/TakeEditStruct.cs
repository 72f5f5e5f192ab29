using WingmanX.Models.CLink.Packets;

namespace WingmanX.Models.TakeList
{
    public struct TakeEditStruct
    {
        public uint takeHandle;
        public byte takeInfo1, takeInfo2; // needed to set filename, Notes, Scene, trackname
    }
}
