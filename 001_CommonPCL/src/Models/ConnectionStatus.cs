/*
 * Lists the connection stages in order from NoDevice to Connected, and the product identifiers,
 * where UNDEFINED is -1 and the known models use 5 and 10 to 21.
 */
namespace WingmanX.Models
{
    public enum ConnectionStatus
    {
        NoDevice,
        Scanning,
        IdentifyingDevice,
        Connecting,
        Authenticating,
        Connected
    }

    public enum ProductID : int
    {
        UNDEFINED = -1,
        T788 = 5,

        MIX664 = 10,
        MIX633 = 11,
        MIX688 = 12,

        MixPre3 = 13,
        MixPre6 = 14,
        MixPre10T = 15,
        MixPre10M = 16,

        MixPre3M = 17,
        MixPre6M = 18,
        MixPreII3 = 19,
        MixPreII6 = 20,
        MixPreII10 = 21

    }
}
