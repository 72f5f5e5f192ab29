namespace WingmanX.Util
{
    public static class ByteAccess
    {
        // the four bytes of a CL-link 32 bit value, least significant first
        public static byte[] CLinkPack32(uint value)
        {
            return new[] { (byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24) };
        }
    }
}
