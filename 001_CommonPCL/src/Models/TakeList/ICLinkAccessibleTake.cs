/*
 * Write side of a take for CLink data. TakeHandle can be read and set, TimecodeStart, TakeNumber
 * and PlaybackTrackBitmap can only be set, and the other fields go through the FromCLink setters,
 * with track names keyed by track index.
 */
namespace WingmanX.Models.TakeList
{
    public interface ICLinkAccessibleTake
    {
        uint   TakeHandle           { get; set; }
        string TimecodeStart        { set; }
        string TakeNumber           { set; }
        int    PlaybackTrackBitmap  { set; } // called int in cpp
        void SetFilenameFromCLink(string fn);
        void SetSceneNameFromCLink(string sn);
        void SetNotesFromCLink(string notes);
        void SetCircleTakeFromCLink(bool circled);
        void SetTrackNameFromCLink(string name, int cLinkIndex);  // cLink index is the track index
    }
}
