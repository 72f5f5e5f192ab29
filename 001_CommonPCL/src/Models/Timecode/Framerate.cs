/*
 * Frame rate codes 0 to 6 in the order listed, with 255 marking an invalid rate.
 */
namespace WingmanX.Models.Timecode
{
    public enum Framerate
    {
        FrameRate23976 = 0,
        FrameRate24,
        FrameRate25,
        FrameRate2997,
        FrameRate2997Df,
        FrameRate30,
        FrameRate30Df,
        FrameRateInvalid = 255
    }
}
