namespace WingmanX.Models.Meters
{
    public struct ChannelLinkingStruct
    {
        public ushort outputs;
        public ushort inputs;        // returned as two separate bytes
        public ushort inputsMS;
    }
}
