/*
 * Tests TimecodeInfo on its own: how the timecode and frame rate strings depend on mode, rate and
 * device, and how IncrementTimecode runs, stops and skips drop frames.
 */
using WingmanX.Models;
using WingmanX.Models.Timecode;
using Xunit;

namespace WingmanX.Tests
{
    public class TimecodeInfoTests
    {
        [Fact]
        public void StringsFollowModeFrameRateAndDevice()
        {
            var tc = new TimecodeInfo();
            tc.SetFrameRate(Framerate.FrameRate2997Df);
            tc.SetTimecode(1, 2, 3, 4);
            // drop-frame rates put a semicolon before the frames
            Assert.Equal("01:02:03;04", tc.TimecodeString);
            // with no device info the frame rate string is empty
            Assert.Equal(string.Empty, tc.FrameRateString);

            tc.deviceInfo = new DeviceInfo(System.Guid.NewGuid(), "688") { ProductID = ProductID.MIX688 };
            Assert.Equal("29.97 DF", tc.FrameRateString);
            tc.deviceInfo.ProductID = ProductID.MixPre6;
            // a MixPre shows no frame rate string, where the 688 does
            Assert.Equal(string.Empty, tc.FrameRateString);

            tc.Mode = TimecodeMode.TCModeOff;
            Assert.Equal("--:--:--:--", tc.TimecodeString);
            // the packed value holds hours, minutes, seconds and frames one byte each: 0x0C, 0x22,
            // 0x38 and 0x07 give 12:34:56:07
            Assert.Equal("12:34:56:07", TimecodeInfo.TimecodeToString(0x0C223807));
        }

        [Fact]
        public void IncrementSkipsDropFramesOnlyOffTenthMinutes()
        {
            var tc = new TimecodeInfo();
            tc.SetFrameRate(Framerate.FrameRate2997Df);
            tc.SetTimecode(0, 0, 59, 29);
            // the same value arriving twice marks the timecode as stopped
            tc.SetTimecode(0, 0, 59, 29);
            Assert.Equal(TimecodeStatus.TimecodeStopped, tc.Status);
            tc.IncrementTimecode();
            Assert.Equal("00:00:59;29", tc.TimecodeString);   // stopped: no increment

            tc.SetTimecode(0, 0, 59, 28);                      // a new value: running
            Assert.Equal(TimecodeStatus.TimecodeRunning, tc.Status);
            tc.IncrementTimecode();
            tc.IncrementTimecode();
            // 59;28 steps to 59;29, then to 01:00;02, skipping frames 00 and 01 at the new minute
            Assert.Equal("00:01:00;02", tc.TimecodeString);

            tc.SetTimecode(0, 9, 59, 29);
            tc.IncrementTimecode();
            // every tenth minute keeps frames 00 and 01, so 09:59;29 steps to 10:00;00
            Assert.Equal("00:10:00;00", tc.TimecodeString);
        }
    }
}
