namespace WingmanX.Droid.TakeList
{
    public static class TakeListHelper
    {
        /// <summary>
        /// Longest scene name the take fields accept.
        /// </summary>
        public static int TakeSceneCharLimit = 20;

        /// <summary>
        /// Labels (and tags) of the track name rows, by track index: L, R, inputs 1..12, X1, X2 (Take.MaxTracks).
        /// </summary>
        public static readonly string[] TrackNames =
        {
            "L:", "R:", "1:", "2:", "3:", "4:", "5:", "6:", "7:", "8:", "9:", "10:", "11:", "12:", "X1:", "X2:"
        };
    }
}
