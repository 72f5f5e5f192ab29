/*
 * Unit tests of TakeListInfo and Take with no recorder or screen. They check how a list of handles
 * fills and trims the take list, how update flags are handed out while take data arrives, how the
 * playback bitmap maps recorder track indexes to track rows, and which app-side changes are sent
 * through RecordingCommands.
 */
using WingmanX.Models.CLink.Commands.SetCommands;
using WingmanX.Models.CLink.Packets;
using WingmanX.Models.TakeList;
using Xunit;

namespace WingmanX.Tests
{
    public class TakeListTests
    {
        [Fact]
        public void AddTakeListFillsTakesAfterNextAndCurrentAndDropsTheRest()
        {
            var list = new TakeListInfo(null);
            // a list of five handles gives five takes in the order given, handle 7 at index 2 and
            // handle 5 at index 4
            list.AddTakeList(new uint[] { 9, 8, 7, 6, 5 });
            Assert.Equal(5, list.Count);
            Assert.Equal(7u, list.GetTakeByIndex(2).TakeHandle);
            Assert.Equal(4, list.GetIndex(5));

            // a shorter list drops the takes past its end, and a handle not in the list gives -1
            list.AddTakeList(new uint[] { 9, 8, 7 });
            Assert.Equal(3, list.Count);
            Assert.Null(list.GetTakeByIndex(3));
            Assert.Equal(-1, list.GetIndex(0));
        }

        [Fact]
        public void UpdateFlagsAreHandedOutOneAtATimeUntilAllArrived()
        {
            var take = new Take(3, null);
            var wanted = (TakeUpdateFlags)TakeUpdateFlagGroups.UpdateListOnly;
            // with nothing arrived, the first wanted flag handed out is Filename
            Assert.Equal(TakeUpdateFlags.Filename, take.GetSingleUpdateFlag(wanted));

            take.SetFilenameFromCLink("S01T1.WAV");
            take.SetNotesFromCLink("good");
            // filename and notes have arrived, so the next one still wanted is Circled
            Assert.Equal(TakeUpdateFlags.Circled, take.GetSingleUpdateFlag(wanted));

            take.SetCircleTakeFromCLink(true);
            take.TimecodeStart = "255:255:255:255";
            // the all-255 timecode is shown as dashes
            Assert.Equal("--:--:--:--", take.TimecodeStart);
            Assert.True(take.HasUpdates(wanted));
            // once every wanted field has arrived, no flag is left to hand out
            Assert.Equal((TakeUpdateFlags)0, take.GetSingleUpdateFlag(wanted));

            take.ClearUpdateFlags();
            Assert.False(take.HasUpdates(TakeUpdateFlags.Filename));
        }

        [Fact]
        public void TrackNamesOfARecordedTakeFollowItsPlaybackBitmap()
        {
            var take = new Take(3, null);
            take.PlaybackTrackBitmap = 0b1100_0000_0000_0101; // L, input 1, X1, X2
            Assert.Equal(4, take.TrackNames.NumberPlaybackTracks);
            // recorder index 1 is the second set bit, input 1 at row 2; index 3 is the fourth, X2
            // at row 15
            Assert.Equal(2, take.TrackNames.GetTrackIndexFromCLinkIndex(1));
            Assert.Equal(15, take.TrackNames.GetTrackIndexFromCLinkIndex(3));

            take.SetTrackNameFromCLink("Boom", 1);
            Assert.Equal("Boom", take.TrackNames[2]);
            // the next name still wanted is index 0, and the TrackName flag is set only once all
            // four names have come in
            Assert.Equal(0, take.GetNextTrackNameUpdateIndex());
            Assert.False(take.HasUpdates(TakeUpdateFlags.TrackName));
            take.SetTrackNameFromCLink("L", 0);
            take.SetTrackNameFromCLink("X1", 2);
            take.SetTrackNameFromCLink("X2", 3);
            Assert.True(take.HasUpdates(TakeUpdateFlags.TrackName));
        }

        [Fact]
        public void ChangesMadeInTheAppAreSentWithTheTakeHandle()
        {
            var sender = new RecordingCommands();
            var take = new Take(7, sender);
            take.Scene = "S2";
            take.Circled = true;
            take.Circled = true;                                  // unchanged: not sent again
            // setting the bitmap sends nothing; it only decides which rows exist
            take.PlaybackTrackBitmap = 0b101;
            // row 2 is the second set bit of 0b101, so it is sent as recorder index 1
            take.TrackNames[2] = "Lav";

            Assert.Equal(new[] { "7 SceneName S2", "7 CircleTake 1", "7 TrackName 1 Lav" }, sender.Sent.ToArray());
            // a take with handle 0 changes locally but sends nothing
            new Take(0, sender).Notes = "no handle, not sent";
            Assert.Equal(3, sender.Sent.Count);
        }
    }
}
