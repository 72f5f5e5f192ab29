using System;

namespace WingmanX.Models.CLink.Packets
{
    /// <summary>
    /// HasFlag(NoChange) is always true, so compare with zero instead.
    /// </summary>
    [Flags]
    public enum CLTakeFlags
    {
        NoChange            = 0,
        TakeEdited          = (1 << 0), // Either false take, gain or solo
        TakeListChanged     = (1 << 1)
    }
}
