// Stand-in for a take in the recorder's firmware, simulated: the metadata of a recorded file (or of the next take).
using System;

namespace BluetoothLE.Simulation
{
    public class SimulatedTake
    {
        public const int TrackCount = 16;

        public uint Handle;
        public string FileName = string.Empty;      // the next take: empty = made from scene and take at record time
        public string Scene = "S01";
        public string TakeNumber = "1";
        public string Notes = string.Empty;
        public bool Circled;
        public bool WildTake;
        public string TimecodeStart = "00:00:00:00";
        public uint PlaybackTracks;                 // track bits: 0,1 = L/R, 2..13 = inputs 1..12, 14,15 = X1,X2
        public string[] TrackNames = new string[TrackCount];
        public uint TimecodeLength;                 // frames

        public SimulatedTake()
        {
            for (var i = 0; i < TrackCount; i++) TrackNames[i] = string.Empty;
        }

        public SimulatedTake Clone()
        {
            var copy = (SimulatedTake)MemberwiseClone();
            copy.TrackNames = (string[])TrackNames.Clone();
            return copy;
        }

        /// <summary>The track index (bit of PlaybackTracks) of the k-th set bit, or -1.</summary>
        public int TrackOfCLinkIndex(int k)
        {
            for (var bit = 0; bit < TrackCount; bit++)
                if ((PlaybackTracks & (1u << bit)) != 0 && k-- == 0) return bit;
            return -1;
        }

        public override string ToString() => $"#{Handle} {FileName} {Scene}/{TakeNumber}{(Circled ? " (circled)" : "")}";
    }
}
