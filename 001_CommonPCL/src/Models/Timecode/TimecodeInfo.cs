/*
 * Keeps one timecode as four bytes (hours, minutes, seconds, frames) together with its mode, frame
 * rate and running status. SetTimecode takes either a packed int or four separate bytes, and
 * compares each new value with the previous one to switch Status between stopped and running.
 * IncrementTimecode moves a running value forward one frame at a time, with carries and a 24-hour
 * wrap. FrameRateDictionary gives the label, the frames per second and the drop-frame flag that
 * the string properties need.
 */
using System;
using WingmanX.Util;

namespace WingmanX.Models.Timecode
{
    public class TimecodeInfo
    {
        /// <summary>
        /// A zero fpsFileTime makes the file time and IncrementTimecode use FramesPerSecond
        /// instead; passing false for updateStatusOnValue stops SetTimecode from changing Status.
        /// </summary>
        public TimecodeInfo(int fpsFileTime, bool updateStatusOnValue)
        {
            FpsFileTime = fpsFileTime;
            UpdateStatusOnValue = updateStatusOnValue;
        }

        public TimecodeInfo() { }
        public TimecodeMode Mode { get; set; } = TimecodeMode.TCModeFreeRun;

        // a back reference to the device that holds this TimecodeInfo
        public DeviceInfo deviceInfo { get; set; }

        public Framerate FrameRate { get; private set; } = Framerate.FrameRate30;

        public TimecodeStatus Status { get; set; } = TimecodeStatus.TimecodeStopped;

        public int FpsFileTime { get; set; }

        public int FramesPerSecond
        {
            get => FrameRateDictionary.Get(FrameRate).FramesPerSecond;
        }

        public string FrameRateString
        {
            get
            {
                // Empty when there is no deviceInfo or when deviceInfo.IsMixPre() is true;
                // otherwise the dictionary label, such as 29.97 DF.
                if (deviceInfo == null || deviceInfo.IsMixPre()) return string.Empty;
                else return FrameRateDictionary.Get(FrameRate).ToString();
            }
        }

        public bool IsDropFrameRate { get => FrameRateDictionary.Get(FrameRate).IsDropFrameRate; }

        /// <summary>
        /// An invalid rate forces Status to stopped. A valid rate moves NoTimecode to stopped and
        /// leaves stopped or running as they are.
        /// </summary>
        public void SetFrameRate(Framerate frameRate)
        {
            this.FrameRate = frameRate;
            if (frameRate == Framerate.FrameRateInvalid)
            { Status = TimecodeStatus.TimecodeStopped; }
            else if (Status == TimecodeStatus.NoTimecode) { Status = TimecodeStatus.TimecodeStopped; }
        }

        /// <summary>
        /// The previous value given to either SetTimecode. It starts at 0, so a first nonzero value
        /// while stopped counts as movement.
        /// </summary>
        private int lastTimecodeValue = 0;

        private byte hours { get; set; } = 0x00;
        private byte minutes { get; set; } = 0x00;
        private byte seconds { get; set; } = 0x00;
        private byte frames { get; set; } = 0x00;

        private const string zeroTC = "00:00:00:0";
        private const string blankTC = "--:--:--:--";

        private readonly bool UpdateStatusOnValue = true;

        public string TimecodeString
        {
            get
            {
                // Off shows dashes. Otherwise each field has two digits, with a semicolon before
                // the frames on drop-frame rates, e.g. 01:02:03;04.
                if (Mode == TimecodeMode.TCModeOff) return blankTC;
                else return string.Format("{0:D2}:{1:D2}:{2:D2}{3}{4:D2}",
                    hours, minutes, seconds, this.IsDropFrameRate ? ";" : ":", frames);
            }
        }

        public string FileTimeString
        {
            get
            {
                // The frames become a single tenths digit: at 30 fps, frame 15 gives 15*10/30 = 5,
                // so 01:02:03:5. A nonzero FpsFileTime is used in place of the rate.
                if (Mode == TimecodeMode.TCModeOff) return zeroTC;
                else return string.Format("{0:D2}:{1:D2}:{2:D2}{3}{4:D1}",
                    hours, minutes, seconds, this.IsDropFrameRate ? ";" : ":",
                    ((frames * 10) / (FpsFileTime == 0 ? this.FramesPerSecond : FpsFileTime)) % 10);
            }
        }

        public int GetTimecode()
        {
            // Uses the same byte order that SetTimecode(int) unpacks, so a value set that way
            // comes back unchanged.
            var bytes = new byte[4] { frames, seconds, minutes, hours };
            return BitConverter.ToInt32(bytes, 0);
        }
        
        public void SetTimecode(int timecode)
        {
            // Status is judged on the packed value before the fields are overwritten.
            updateStatus(timecode);

            // BitConverter uses the machine byte order; on little-endian hardware 0x01020304 gives
            // hours 1, minutes 2, seconds 3 and frames 4.
            var b = BitConverter.GetBytes(timecode);
            this.hours = b[3];
            this.minutes = b[2];
            this.seconds = b[1];
            this.frames = b[0];
        }

        /// <summary>
        /// Needs no instance and always puts a colon before the frames, printing tc[3] as hours
        /// down to tc[0] as frames.
        /// </summary>
        public static string TimecodeToString(uint timecode)
        {
            var tc = ByteAccess.CLinkPack32(timecode);
            return string.Format("{0:d2}:{1:d2}:{2:d2}:{3:d2}", tc[3], tc[2], tc[1], tc[0]);
        }

        /// <summary>
        /// A change while stopped means running, and a repeat while running means stopped. This
        /// method never leaves NoTimecode, and it stores the last value even when tracking is off.
        /// </summary>
        private void updateStatus(int currentTimecode)
        {
            if (UpdateStatusOnValue)
            {
                switch (Status)
                {
                    case TimecodeStatus.TimecodeStopped:
                        if (this.lastTimecodeValue != currentTimecode)
                            { Status = TimecodeStatus.TimecodeRunning; }
                        break;
                    case TimecodeStatus.TimecodeRunning:
                        if (this.lastTimecodeValue == currentTimecode)
                            { Status = TimecodeStatus.TimecodeStopped; }
                        break;
                    case TimecodeStatus.NoTimecode:
                    default:
                        break;
                }
            }

            this.lastTimecodeValue = currentTimecode;
            
        }

        public void SetTimecode(byte hour, byte min, byte sec, byte frame)
        {
            // Packs the fields the way GetTimecode does, so the result can be compared with values
            // that came through SetTimecode(int).
            int currentTimecode = BitConverter.ToInt32(new byte[] { frame, sec, min, hour }, 0);

            updateStatus(currentTimecode);

            this.hours = hour;
            this.minutes = min;
            this.seconds = sec;
            this.frames = frame;
        }

        public void IncrementTimecode()
        {
            if (this.Status != TimecodeStatus.TimecodeRunning) return;

            this.frames += 1;
            // Rolls over at FpsFileTime when it is nonzero, otherwise at FramesPerSecond; at 25
            // fps, frame 24 plus one becomes frame 0 of the next second.
            if (this.frames >= (FpsFileTime == 0 ? this.FramesPerSecond : this.FpsFileTime))
            {
                this.frames = 0;
                this.seconds += 1;
                if (this.seconds >= 60)
                {
                    this.seconds = 0;
                    this.minutes += 1;
                    if (this.minutes >= 60)
                    {
                        this.minutes = 0;
                        this.hours += 1;
                        if (this.hours >= 24)
                        {
                            this.hours = 0;
                        }
                    }
                    // Drop-frame skip: when a new minute that is not a multiple of 10 begins, the
                    // frames restart at 2, so 00:00:59;29 steps to 00:01:00;02.
                    if (this.IsDropFrameRate && this.minutes % 10 != 0)
                    {
                        this.frames += 2;
                    }
                }
            }
        }
    }

    // Static support structs and arrays for a tedious conversion from Enumerated Framerate
    // to FPS and DF.

    public class FrameRateInfo
    {
        // minimalistic dicitonary to lookup Frame Rate Enum yieldeing DropFrame and
        // FramesPerSecond for that Framerate.
        private string name;

        /// <summary>
        /// name is what ToString returns, and fps is the whole frame count that rollover uses.
        /// </summary>
        public FrameRateInfo(string name, bool isDrop, short fps)
        {
            this.IsDropFrameRate = isDrop;
            this.FramesPerSecond = fps;
            this.name = name;
        }

        public bool IsDropFrameRate { get; }
        public short FramesPerSecond { get; }

        public override string ToString()
        {
            return name;
        }
    }

    static class FrameRateDictionary
    {
        // this is a static dictionary that should never change.
        // it answers the question: What does the enumerated value Framerate.FrameRate23976 mean?
        // and for that, we have the answer: dropFrame=false, FPS=24.
        //  and for Framerate.FrameRate2997Df, the answer is:dropFrame=true, FPS=30.
        private static readonly System.Collections.Generic.Dictionary<Framerate, FrameRateInfo> frDictionary =
            new System.Collections.Generic.Dictionary<Framerate, FrameRateInfo>
                {
                    { Framerate.FrameRate23976, new FrameRateInfo("23.98 ND", false, 24) },
                    { Framerate.FrameRate24, new FrameRateInfo("24 ND", false, 24) },
                    { Framerate.FrameRate25, new FrameRateInfo("25 ND", false, 25) },
                    { Framerate.FrameRate2997, new FrameRateInfo("29.97 ND", false, 30) },
                    { Framerate.FrameRate2997Df, new FrameRateInfo("29.97 DF", true, 30) },
                    { Framerate.FrameRate30, new FrameRateInfo("30 ND", false, 30) },
                    { Framerate.FrameRate30Df, new FrameRateInfo("30 DF", true, 30) },
                    { Framerate.FrameRateInvalid, new FrameRateInfo("No TC", false, 30) }
                };

        /// <summary>
        /// A Framerate that is not in the map, such as a cast from an unknown number, returns the
        /// No TC entry at 30 fps instead of throwing.
        /// </summary>
        internal static FrameRateInfo Get(Framerate fr)
        {
            try
            { return frDictionary[fr]; }
            catch (System.Collections.Generic.KeyNotFoundException)
            { return frDictionary[Framerate.FrameRateInvalid]; }
        }
    }
}
