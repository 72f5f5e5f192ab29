/*
 * Numbers sample rates by position, from 44100 as 0 to 192000 as 8.
 */
namespace WingmanX.Models.CLink
{
    public enum CLSampleRate
    {
        SampleRate44100,
        SampleRate47952,
        SampleRate47952_F,
        SampleRate48000,
        SampleRate48048,
        SampleRate48048_F,
        SampleRate88200,
        SampleRate96000,
        SampleRate192000
    }
}
