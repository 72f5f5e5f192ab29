/*
 * Maps a take's track names between track indices and CL-link indices, and sends name edits to the
 * recorder. CreateTrackCLinkIndices builds the lookup table from a playback bitmap, or from every
 * track for the next take, and the two index lookups translate through that table. Names that
 * arrive from the recorder are stored through the CLinkIndex setter and flagged in IsNameUpdated
 * until ClearUpdateFlags. Names set through the indexer are sent with SetTakeParameter.
 */
using WingmanX.Models.CLink.Packets;

namespace WingmanX.Models.CLink.Commands.SetCommands
{
    /// <summary>
    /// The track names of a take, by track index (0 L, 1 R, 2..13 inputs 1..12, 14 X1, 15 X2).
    /// The recorder numbers the tracks of a recorded take by their order in its playback bitmap (the CL-link index);
    /// the next take has every track, its CL-link index being the track index.
    /// </summary>
    public class Tracks
    {
        private readonly ICLinkCommands packetSender;
        private readonly string[] names;
        /// <summary>
        /// Only the first NumberPlaybackTracks entries are valid; entry i holds the track index of
        /// CL-link index i.
        /// </summary>
        private readonly int[] trackIndexOfCLinkIndex;

        public Tracks(int count, ICLinkCommands commands)
        {
            packetSender = commands;
            names = new string[count];
            IsNameUpdated = new bool[count];
            trackIndexOfCLinkIndex = new int[count];
            Reset(0);
            // Starts as the next take, so every track maps to itself.
            CreateTrackCLinkIndices(0, true);
        }

        public uint TakeHandle { get; set; }

        public bool[] IsNameUpdated { get; }

        public int NumberPlaybackTracks { get; private set; }

        /// <summary>
        /// Clears names and update flags from start to the end; a start of 0 clears all of them.
        /// </summary>
        public void Reset(int start)
        {
            for (var i = start; i < names.Length; i++)
            {
                names[i] = string.Empty;
                IsNameUpdated[i] = false;
            }
        }

        /// <summary>
        /// For example, bitmap 0b1010 gives CL-link 0 = track 1 and CL-link 1 = track 3, with
        /// NumberPlaybackTracks = 2. Entries past the count keep their old values.
        /// </summary>
        public void CreateTrackCLinkIndices(int bitmap, bool isNextTake)
        {
            NumberPlaybackTracks = 0;
            for (var track = 0; track < names.Length; track++)
            {
                if (isNextTake || (bitmap & (1 << track)) != 0)
                    trackIndexOfCLinkIndex[NumberPlaybackTracks++] = track;
            }
        }

        public int GetTrackIndexFromCLinkIndex(int cLinkIndex)
        {
            if (cLinkIndex >= 0 && cLinkIndex < NumberPlaybackTracks) return trackIndexOfCLinkIndex[cLinkIndex];
            // An index outside the table but below the track count is used as the track index
            // itself; anything else falls back to track 0.
            return cLinkIndex >= 0 && cLinkIndex < names.Length ? cLinkIndex : 0;
        }

        private int GetCLinkIndexFromTrackIndex(int trackIndex)
        {
            for (var i = 0; i < NumberPlaybackTracks; i++)
                if (trackIndexOfCLinkIndex[i] == trackIndex) return i;
            // -1 means the track does not play back, so the indexer does not send its name.
            return -1;
        }

        public void SetTrackNameWithCLinkIndexWithoutPacketSend(string name, int cLinkIndex)
        {
            var track = GetTrackIndexFromCLinkIndex(cLinkIndex);
            names[track] = name ?? string.Empty;
            IsNameUpdated[track] = true;
        }

        public void ClearUpdateFlags()
        {
            for (var i = 0; i < IsNameUpdated.Length; i++) IsNameUpdated[i] = false;
        }

        public string this[int trackIndex]
        {
            get { return names[trackIndex]; }
            set
            {
                names[trackIndex] = value ?? string.Empty;
                var cLinkIndex = GetCLinkIndexFromTrackIndex(trackIndex);
                // The name is always stored locally, but it is sent only when there is a sender, a
                // nonzero take handle and a CL-link index.
                if (packetSender != null && TakeHandle != 0 && cLinkIndex >= 0)
                    packetSender.SetTakeParameter(TakeHandle, CLTakeParameter.TrackName, (byte)cLinkIndex, names[trackIndex]);
            }
        }
    }
}
