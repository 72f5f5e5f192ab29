// Stand-in for the recorder's firmware (a MixPre / 6-series recorder with its Bluetooth dongle),
// simulated: it frames and parses CL-link with its own code (the wire format at the top of the app's CLinkPacket.cs)
// and answers every command from its own live state. The public members are the recorder's front panel for tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace BluetoothLE.Simulation
{
    /// <summary>One connection to the recorder: the bytes not yet framed, the login, the change flags not yet reported.</summary>
    internal sealed class RecorderLink
    {
        internal readonly List<byte> Buffer = new List<byte>();
        internal bool Authenticated;
        internal byte TakeFlags, TakeInfo1, TakeInfo2, Flags1, Flags2, Flags3;
        internal uint TakeHandle;
    }

    public class SimulatedRecorder
    {
        // TransportStatus
        public const int TransportStop = 0, TransportPlay = 1, TransportRecord = 2, TransportPause = 3, TransportRecPlay = 4, TransportRecPending = 5;
        // DeviceMode
        public const int ModeBasic = 0, ModeAdvanced = 1, ModeCustom = 2, ModeFileTransfer = 3, ModeMusic = 4;
        // drives (CLSoundReportDrive) and their media state (GetDriveStatus)
        public const int DriveCF = 0, DriveSD = 1;
        public const int MediaNone = 0, MediaReady = 1, MediaFull = 2;
        // MixPreTransportErrorCodes
        public const int ErrorNone = 0, ErrorMediaNotFinalized = 1, ErrorMediaFull = 2, ErrorNoTracksArmed = 3, ErrorNotAllowed = 4;
        // CLSetting
        public const int SettingSampleRate = 0, SettingBitDepth = 1, SettingRecordTrackArms = 2, SettingInputEnableBitmap = 3,
            SettingTimecodeFrameRate = 4, SettingMeterBallistics = 5, SettingPeakHold = 6, SettingOutputMetersVUCollectionEnable = 7,
            SettingTimecodeMode = 8, SettingAutoMixerMode = 9, SettingAutoMixerEnables = 10, SettingAutoMixerAttenuation = 11,
            SettingMeterGroup = 12, SettingPlaybackEnableBitmap = 13, SettingChannel1Linking = 14, SettingCount = 20;
        // CLTakeParameter
        public const int TakeFileName = 0, TakeTakeNumber = 1, TakeSceneName = 2, TakeNotes = 3, TakeCircle = 4, TakeWild = 5,
            TakeTimecodeStart = 6, TakeTrackName = 7, TakePlaybackTrackBitmap = 8, TakeTimecodeLength = 9;
        // CLSoundReportStatus
        public const int ReportIdle = 0, ReportInProgress = 1, ReportCreatedSuccessfully = 2, ReportFailedNoWavFiles = 3,
            ReportFailedInvalidFolder = 4, ReportFailed = 5;

        // CL-link framing (CLinkConstants)
        private const byte CommandHeader = 0xA5, AckHeader = 0xF0, DataHeader = 0xF1, BroadcastId = 0xFE, UnitId = 1;
        // CLinkCommand
        private const byte CmdTransportControl = 17, CmdTransportStatus = 18, CmdGetTimecode = 19, CmdGetTakeList = 56,
            CmdGetTakeParameter = 57, CmdSetTakeParameter = 58, CmdFalseTake = 59, CmdGetSetting = 60, CmdSetSetting = 61,
            CmdGetMeters = 62, CmdGetDeviceInfo = 65, CmdGetParameterChangeStatus = 85, CmdGetDriveStatus = 88,
            CmdGetChannelLinking = 94, CmdAuthenticate = 96, CmdGetDynSettingsList = 98, CmdSetDynSettingsList = 99,
            CmdSoundReport = 100, CmdShowMessage = 102, CmdGetUnitMode = 104;
        // CLinkResponseCode
        private const byte Success = 0, CommandNotSupported = 1, InvalidParameters = 2, ParameterOutOfRange = 4,
            CommandSpecific = 6, OperationFailure = 7;
        // CLTakeInfoChanged
        private const byte InfoUnknown = 0, InfoFileName = 1, InfoSceneName = 2, InfoTrackName = 3, InfoNotes = 4, InfoCircleTake = 5;
        private const int MeterCount = 12, MeterOff = 51;
        private static readonly TimeSpan PeakWindow = TimeSpan.FromSeconds(2);
        private static readonly TimeSpan ReportCreationTime = TimeSpan.FromMilliseconds(300);
        // the change flag (group 1..3, bit) of each CLSetting; group 0 = none
        private static readonly int[,] SettingFlags = { { 2, 0x10 }, { 2, 0x20 }, { 1, 0x02 }, { 2, 0x40 }, { 3, 0x01 }, { 1, 0x40 },
            { 1, 0x80 }, { 0, 0 }, { 3, 0x02 }, { 3, 0x04 }, { 3, 0x04 }, { 3, 0x04 }, { 0, 0 }, { 1, 0x02 },
            { 2, 0x08 }, { 2, 0x08 }, { 2, 0x08 }, { 2, 0x08 }, { 2, 0x08 }, { 2, 0x08 } };
        // ProductID: name, id, display name, inputs
        private static readonly (string Name, int Id, string Display, int Inputs)[] Models =
        {
            ("T788", 5, "788T", 8), ("MIX664", 10, "664", 10), ("MIX633", 11, "633", 6), ("MIX688", 12, "688", 12),
            ("MixPre3", 13, "MixPre-3", 3), ("MixPre6", 14, "MixPre-6", 6), ("MixPre10T", 15, "MixPre-10T", 10),
            ("MixPre10M", 16, "MixPre-10M", 10), ("MixPre3M", 17, "MixPre-3M", 3), ("MixPre6M", 18, "MixPre-6M", 6),
            ("MixPreII3", 19, "MixPre-3 II", 3), ("MixPreII6", 20, "MixPre-6 II", 6), ("MixPreII10", 21, "MixPre-10 II", 10)
        };
        // sound report info lists (CLSettingsListID 10..32): the field names in the CSV
        private static readonly string[] ReportFieldNames = { "Project", "Producer", "Director", "Job", "Date", "Location",
            "Sound Mixer", "Phone", "Email", "Client", "Boom Operator", "Production Company", "Production Company Telephone",
            "Microphone", "Comment", "Roll", "Media", "File Type CF", "File Type SD", "Sample Rate", "Frame Rate", "Bit Depth", "Tone Level" };
        private const int FirstReportList = 10, LastReportList = 32;
        private static int serialCounter;

        private readonly object sync = new object();
        private readonly ushort[] settings = new ushort[SettingCount];
        private readonly int[] media = { MediaReady, MediaReady };
        private readonly double[] levels = new double[MeterCount];
        private readonly int[] peakVu = new int[MeterCount];
        private readonly DateTime[] peakAt = new DateTime[MeterCount];
        private readonly List<SimulatedTake> takes = new List<SimulatedTake>();   // oldest first
        private readonly SimulatedTake next = new SimulatedTake { Handle = 1 };
        private readonly Dictionary<int, List<string>> lists = new Dictionary<int, List<string>>();
        private readonly Dictionary<int, int> selected = new Dictionary<int, int>();
        private readonly List<string> messages = new List<string>();
        private readonly List<RecorderLink> links = new List<RecorderLink>();
        private string bluetoothName, dongleFirmware = "1.0.00", password;
        private int firmwareMajor = 5, firmwareMinor = 0, mode = ModeAdvanced, transport = TransportStop, identifyCount;
        private ushort featureGroups = 0xFFFF, channelOptions = 0xFF, metadataOptions = 0xFF;
        private uint recordOptions = 0x1F;
        private ushort linkOutputs, linkInputs, linkInputsMS;
        private bool waitForTrigger;
        private SimulatedTake recordingTake;
        private double tcSeconds, fileSeconds;          // generator and file time, in seconds, as of tcSince/fileSince
        private DateTime tcSince, fileSince;
        private bool tcRunning, fileRunning;
        private int reportStatus = ReportIdle, reportFinalStatus = ReportIdle;
        private DateTime reportReadyAt;
        private byte[] report;

        public SimulatedRecorder(int productId, string serial = null)
        {
            ProductId = productId;
            Serial = serial ?? "SN" + (1000 + Interlocked.Increment(ref serialCounter));
            var model = Models.FirstOrDefault(m => m.Id == productId);
            ProductName = model.Display ?? "Recorder " + productId;
            InputCount = model.Inputs == 0 ? 2 : model.Inputs;
            RecordDrive = productId >= 13 && productId <= 21 ? DriveSD : DriveCF;
            bluetoothName = ProductName + " " + Serial;
            using (var md5 = MD5.Create())
                BluetoothId = new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes("simulated recorder " + productId + " " + Serial)));
            settings[SettingSampleRate] = 3;
            settings[SettingBitDepth] = 24;
            settings[SettingRecordTrackArms] = 0x0033;
            settings[SettingInputEnableBitmap] = (ushort)((1 << InputCount) - 1);
            settings[SettingTimecodeFrameRate] = 5;
            settings[SettingMeterBallistics] = 3;
            settings[SettingPeakHold] = 1;
            settings[SettingTimecodeMode] = 2;
            settings[SettingPlaybackEnableBitmap] = 0x0003;
            for (var i = 0; i < MeterCount; i++) { levels[i] = -60; peakVu[i] = MeterOff; }
            // item 0 of a sound report list is "none"; the date list also has "System Date"; the selector lists hold the choices the app shows
            foreach (var id in new[] { 0, 1, 2 }.Concat(Enumerable.Range(FirstReportList, LastReportList - FirstReportList + 1)))
            {
                lists[id] = new List<string> { string.Empty };
                selected[id] = 0;
            }
            lists[14].Add("System Date");
            lists[25].AddRange(new[] { "Folder Name", "Date" });
            lists[27].AddRange(new[] { "WAV Poly", "WAV Mono", "MP3" });
            lists[28].AddRange(new[] { "WAV Poly", "WAV Mono", "MP3" });
            lists[29].AddRange(new[] { "44.1 kHz", "48 kHz", "48.048 kHz", "96 kHz", "192 kHz" }); selected[29] = 2;
            lists[30].AddRange(new[] { "23.976", "24", "25", "29.97 ND", "29.97 DF", "30 ND", "30 DF" }); selected[30] = 6;
            lists[31].AddRange(new[] { "16 bit", "24 bit", "32 bit" }); selected[31] = 2;
            lists[32].AddRange(new[] { "-12 dBFS", "-18 dBFS", "-20 dBFS" }); selected[32] = 3;
            // a MixPre has no project, date, microphones, roll, media, file type, rate, depth or tone lists
            if (RecordDrive == DriveSD)
                foreach (var id in new[] { 10, 14, 23 }.Concat(Enumerable.Range(25, 8))) lists.Remove(id);
            tcSeconds = DateTime.Now.TimeOfDay.TotalSeconds;   // free run: time of day
            tcSince = fileSince = DateTime.UtcNow;
            tcRunning = true;
        }

        /// <summary>MODEL[,serial=S][,password=P][,mode=music|filetransfer|basic|advanced|custom][,media=ready|none|full]
        /// [,levels=-12:-20:...][,name=N][,firmware=MAJOR.MINOR][,trigger]; MODEL is a ProductID name or number.</summary>
        public static SimulatedRecorder Parse(string spec)
        {
            if (string.IsNullOrWhiteSpace(spec)) throw new ArgumentException("empty recorder spec");
            var parts = spec.Split(',').Select(p => p.Trim()).ToArray();
            var model = Models.FirstOrDefault(m => string.Equals(m.Name, parts[0], StringComparison.OrdinalIgnoreCase));
            int productId;
            if (model.Name != null) productId = model.Id;
            else if (!int.TryParse(parts[0], out productId)) throw new ArgumentException("unknown recorder model: " + parts[0]);
            var options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var part in parts.Skip(1))
            {
                var eq = part.IndexOf('=');
                options[eq < 0 ? part : part.Substring(0, eq).Trim()] = eq < 0 ? string.Empty : part.Substring(eq + 1).Trim();
            }
            var recorder = new SimulatedRecorder(productId, options.TryGetValue("serial", out var serial) ? serial : null);
            foreach (var option in options)
            {
                var value = option.Value;
                switch (option.Key.ToLowerInvariant())
                {
                    case "serial": break;
                    case "password": recorder.Password = value; break;
                    case "name": recorder.BluetoothName = value; break;
                    case "trigger": recorder.WaitForTrigger = true; break;
                    case "mode":
                        var modes = new[] { "basic", "advanced", "custom", "filetransfer", "music" };
                        var index = Array.IndexOf(modes, value.ToLowerInvariant().Replace("-", "").Replace(" ", ""));
                        if (index < 0) throw new ArgumentException("unknown mode: " + value);
                        recorder.SetMode(index);
                        break;
                    case "media":
                        var state = Array.IndexOf(new[] { "none", "ready", "full" }, value.ToLowerInvariant());
                        if (state < 0) throw new ArgumentException("unknown media state: " + value);
                        recorder.SetMedia(DriveCF, state);
                        recorder.SetMedia(DriveSD, state);
                        break;
                    case "levels":
                        var levelTexts = value.Split(':');
                        for (var i = 0; i < levelTexts.Length && i < MeterCount; i++)
                            recorder.SetInputLevel(i + 1, double.Parse(levelTexts[i], CultureInfo.InvariantCulture));
                        break;
                    case "firmware":
                        var version = value.Split('.');
                        recorder.FirmwareMajor = int.Parse(version[0], CultureInfo.InvariantCulture);
                        recorder.FirmwareMinor = version.Length > 1 ? int.Parse(version[1], CultureInfo.InvariantCulture) : 0;
                        break;
                    default: throw new ArgumentException("unknown recorder option: " + option.Key);
                }
            }
            return recorder;
        }

        // ---- identity ----

        public int ProductId { get; }
        public string ProductName { get; }
        public string Serial { get; }
        public int InputCount { get; }
        /// <summary>The drive it records to: SD for the MixPre models (13..21), else CF.</summary>
        public int RecordDrive { get; }
        /// <summary>The Bluetooth device id, stable per recorder (made from product id and serial).</summary>
        public Guid BluetoothId { get; }
        public string BluetoothName { get { lock (sync) return bluetoothName; } set { lock (sync) bluetoothName = value; } }
        public string DongleFirmware { get { lock (sync) return dongleFirmware; } set { lock (sync) dongleFirmware = value; } }
        public int FirmwareMajor { get { lock (sync) return firmwareMajor; } set { lock (sync) firmwareMajor = value; } }
        public int FirmwareMinor { get { lock (sync) return firmwareMinor; } set { lock (sync) firmwareMinor = value; } }
        /// <summary>Null or empty: no password.</summary>
        public string Password { get { lock (sync) return password; } set { lock (sync) password = value; } }
        /// <summary>Record waits in RecPending until Trigger().</summary>
        public bool WaitForTrigger { get { lock (sync) return waitForTrigger; } set { lock (sync) waitForTrigger = value; } }
        public bool IsConnected { get { lock (sync) return links.Count > 0; } }

        public override string ToString() => BluetoothName;

        // ---- front panel ----

        public int Mode { get { lock (sync) return mode; } }
        public ushort FeatureGroups { get { lock (sync) return featureGroups; } }
        public uint RecordOptions { get { lock (sync) return recordOptions; } }
        public ushort ChannelOptions { get { lock (sync) return channelOptions; } }
        public ushort MetadataOptions { get { lock (sync) return metadataOptions; } }

        public void SetMode(int mode, ushort featureGroups = 0xFFFF, uint recordOptions = 0x1F, ushort channelOptions = 0xFF, ushort metadataOptions = 0xFF)
        {
            lock (sync)
            {
                if (this.mode == mode && this.featureGroups == featureGroups && this.recordOptions == recordOptions
                    && this.channelOptions == channelOptions && this.metadataOptions == metadataOptions) return;
                this.mode = mode;
                this.featureGroups = featureGroups;
                this.recordOptions = recordOptions;
                this.channelOptions = channelOptions;
                this.metadataOptions = metadataOptions;
                Flag(3, 0x40);
            }
        }

        public int TransportStatus { get { lock (sync) return transport; } }

        /// <summary>Record (as the app's TransportControl Record); returns a MixPreTransportErrorCodes value, 0 = started.</summary>
        public int Record() { lock (sync) return SetTransportLocked(TransportRecord); }
        public int Stop() { lock (sync) return SetTransportLocked(TransportStop); }
        public int Play() { lock (sync) return SetTransportLocked(TransportPlay); }
        public int Pause() { lock (sync) return SetTransportLocked(TransportPause); }

        /// <summary>Starts the recording that waits in RecPending.</summary>
        public void Trigger() { lock (sync) if (transport == TransportRecPending) StartRecording(); }

        public ushort GetSetting(int setting) { lock (sync) return settings[setting]; }
        public void SetSetting(int setting, ushort value) { lock (sync) SetSettingLocked(setting, value); }

        public ushort LinkedOutputs { get { lock (sync) return linkOutputs; } }
        public ushort LinkedInputs { get { lock (sync) return linkInputs; } }
        public ushort LinkedInputsMS { get { lock (sync) return linkInputsMS; } }

        /// <summary>Channel linking bitmaps, one bit per channel pair.</summary>
        public void SetChannelLinking(ushort outputs, ushort inputs, ushort inputsMS)
        {
            lock (sync)
            {
                if (linkOutputs == outputs && linkInputs == inputs && linkInputsMS == inputsMS) return;
                linkOutputs = outputs;
                linkInputs = inputs;
                linkInputsMS = inputsMS;
                for (var pair = 0; pair < 6; pair++)
                    settings[SettingChannel1Linking + pair] = (ushort)((inputs >> pair & 1) != 0 ? 1 : (inputsMS >> pair & 1) != 0 ? 2 : 0);
                Flag(2, 0x08);
            }
        }

        public int GetMedia(int drive) { lock (sync) return media[drive]; }
        public void SetMedia(int drive, int state) { lock (sync) media[drive] = state; }

        /// <summary>Input 1..12, in dB (0 dB and above lights the limiter).</summary>
        public double GetInputLevel(int input) { lock (sync) return levels[input - 1]; }
        public void SetInputLevel(int input, double dB) { lock (sync) levels[input - 1] = dB; }

        /// <summary>The recorded takes, oldest first (copies).</summary>
        public IList<SimulatedTake> Takes { get { lock (sync) return takes.Select(t => t.Clone()).ToList(); } }

        /// <summary>The next take (a copy; its PlaybackTracks follow the track arms).</summary>
        public SimulatedTake NextTake
        {
            get { lock (sync) { var copy = next.Clone(); copy.PlaybackTracks = TracksFromArms(settings[SettingRecordTrackArms]); return copy; } }
        }

        /// <summary>Adds a recorded take at once (as Record then Stop would); scene and take default to the next take's,
        /// and then the next take number goes up. Returns its handle.</summary>
        public uint AddTake(string scene = null, string takeNumber = null, string notes = null, bool circled = false)
        {
            lock (sync)
            {
                var take = NewTakeFromNext(takeNumber == null);
                if (scene != null) take.Scene = scene;
                if (takeNumber != null) take.TakeNumber = takeNumber;
                take.FileName = AutoFileName(take);
                take.Notes = notes ?? string.Empty;
                take.Circled = circled;
                return take.Handle;
            }
        }

        /// <summary>Edits a take (or the next take) from the front panel: the parameter's value as the app would set it
        /// (strings; "1"/"0" for circle and wild take; a number for the bitmap and the timecode length).</summary>
        public bool SetTakeParameter(uint handle, int parameter, string value, int trackIndex = 0)
        {
            lock (sync)
            {
                var take = FindTake(handle);
                if (take == null) return false;
                var number = parameter == TakePlaybackTrackBitmap || parameter == TakeTimecodeLength || parameter == TakeCircle || parameter == TakeWild
                    ? uint.Parse(value, CultureInfo.InvariantCulture) : 0;
                return ApplyTakeParameter(take, parameter, trackIndex, value, number);
            }
        }

        /// <summary>Removes a take (0 = the newest), as the app's FalseTake; false when refused.</summary>
        public bool FalseTake(uint handle) { lock (sync) return FalseTakeLocked(handle) == Success; }

        public string[] GetList(int listId) { lock (sync) return lists[listId].ToArray(); }
        public int GetListSelection(int listId) { lock (sync) return selected[listId]; }

        public void SetList(int listId, IEnumerable<string> items, int selectedIndex)
        {
            lock (sync)
            {
                lists[listId] = new List<string>(items);
                selected[listId] = selectedIndex;
                FlagList(listId);
            }
        }

        public int SoundReportStatus { get { lock (sync) return CurrentReportStatus(); } }
        public string SoundReportCsv { get { lock (sync) return report == null ? null : Encoding.UTF8.GetString(report); } }

        /// <summary>The messages shown by ShowMessage (identify), newest last.</summary>
        public IList<string> Messages { get { lock (sync) return messages.ToArray(); } }
        public int IdentifyCount { get { lock (sync) return identifyCount; } }

        /// <summary>The timecode generator, "HH:MM:SS:FF".</summary>
        public string Timecode { get { lock (sync) { var b = TimecodeBytes(TcNow()); return $"{b[3]:D2}:{b[2]:D2}:{b[1]:D2}:{b[0]:D2}"; } } }
        public double FileTimeSeconds { get { lock (sync) return FileNow(); } }

        // ---- the link (used by the adapter) ----

        internal byte[] AdvertisementData()
        {
            var data = new List<byte> { (byte)ProductId, (byte)FirmwareMajor, (byte)FirmwareMinor };
            data.AddRange(Encoding.ASCII.GetBytes(Serial.Length > 12 ? Serial.Substring(0, 12) : Serial));
            data.Add(0);
            return data.ToArray();
        }

        internal RecorderLink OpenLink()
        {
            var link = new RecorderLink();
            lock (sync) links.Add(link);
            return link;
        }

        internal void CloseLink(RecorderLink link) { lock (sync) links.Remove(link); }

        /// <summary>Bytes written to CLink In: buffered; each whole packet gets one answer packet.</summary>
        internal List<byte[]> Receive(RecorderLink link, byte[] bytes)
        {
            var answers = new List<byte[]>();
            lock (sync)
            {
                var buffer = link.Buffer;
                buffer.AddRange(bytes);
                while (true)
                {
                    while (buffer.Count > 0 && buffer[0] != CommandHeader) buffer.RemoveAt(0);
                    if (buffer.Count < 4) break;
                    int length = buffer[2];
                    if (length == 0) { buffer.RemoveAt(0); continue; }
                    var total = 3 + length + 2;
                    if (buffer.Count < total) break;
                    var packet = buffer.GetRange(0, total).ToArray();
                    var sum = 0;
                    for (var i = 0; i < total - 2; i++) sum += packet[i];
                    if (packet[total - 2] != (byte)sum || packet[total - 1] != (byte)(sum >> 8)) { buffer.RemoveAt(0); continue; }
                    buffer.RemoveRange(0, total);
                    if (packet[1] != BroadcastId && packet[1] != UnitId) continue;
                    var data = new byte[length - 1];
                    Array.Copy(packet, 4, data, 0, data.Length);
                    answers.Add(Execute(link, packet[3], data));
                }
            }
            return answers;
        }

        // ---- commands ----

        private byte[] Execute(RecorderLink link, byte command, byte[] d)
        {
            try
            {
                if (!string.IsNullOrEmpty(password) && !link.Authenticated && command != CmdGetDeviceInfo && command != CmdAuthenticate && command != CmdShowMessage)
                    return Ack(command, OperationFailure);
                switch (command)
                {
                    case CmdGetDeviceInfo:
                        switch (d[0])
                        {
                            case 0: return Answer(command, d[0], (byte)firmwareMajor, (byte)firmwareMinor);
                            case 1: return Answer(command, d[0], 0);
                            case 2: return Answer(command, d[0], (byte)ProductId);
                            case 3: return Answer(command, new[] { d[0] }, Str(ProductName));
                            case 6: case 7: return Answer(command, d[0], 1, 0);
                            case 8: return Answer(command, new[] { d[0] }, Str(Serial));
                            case 9: return Answer(command, d[0], 0, 0);
                            default: return Ack(command, InvalidParameters);
                        }
                    case CmdAuthenticate:
                        var required = !string.IsNullOrEmpty(password);
                        if (d.Length == 0) return Answer(command, (byte)(required ? 1 : 0));
                        if (d.Length != 20) return Ack(command, InvalidParameters);
                        using (var sha = SHA1.Create())
                            if (required && !sha.ComputeHash(Encoding.UTF8.GetBytes(password)).SequenceEqual(d)) return Ack(command, CommandSpecific);
                        link.Authenticated = true;
                        return Ack(command, Success);
                    case CmdGetParameterChangeStatus:
                        var status = Answer(command, new[] { link.TakeFlags }, U32(link.TakeHandle),
                            new[] { link.TakeInfo1, link.TakeInfo2, link.Flags1, link.Flags2, link.Flags3 });
                        link.TakeFlags = link.TakeInfo1 = link.TakeInfo2 = link.Flags1 = link.Flags2 = link.Flags3 = 0;
                        link.TakeHandle = 0;
                        return status;
                    case CmdTransportControl:
                        var error = SetTransportLocked(d[0]);
                        return error == ErrorNone ? Ack(command, Success) : error < 0 ? Ack(command, InvalidParameters) : Ack(command, CommandSpecific, (byte)error);
                    case CmdTransportStatus:
                        return Answer(command, (byte)transport);
                    case CmdGetTimecode:
                        return Answer(command, TimecodeBytes(TcNow()), new byte[4], TimecodeBytes(FileNow()));
                    case CmdGetTakeList:
                        var order = new List<uint> { next.Handle };
                        for (var i = takes.Count - 1; i >= 0; i--) order.Add(takes[i].Handle);
                        var start = (int)Math.Min(GetU32(d, 0), int.MaxValue);
                        var handles = order.Skip(start).Take(Math.Min((int)d[4], 63)).ToList();
                        return Answer(command, new[] { (byte)handles.Count }, handles.SelectMany(h => U32(h)).ToArray());
                    case CmdGetTakeParameter:
                        return GetTakeParameter(command, d);
                    case CmdSetTakeParameter:
                        var take = FindTake(GetU32(d, 0));
                        if (take == null) return Ack(command, InvalidParameters);
                        var parameter = d[4];
                        var track = parameter != TakeTrackName ? 0 : take == next ? d[5] : take.TrackOfCLinkIndex(d[5]);
                        if (track < 0 || track >= SimulatedTake.TrackCount) return Ack(command, ParameterOutOfRange);
                        var number = parameter == TakeCircle || parameter == TakeWild ? d[6]
                            : parameter == TakePlaybackTrackBitmap || parameter == TakeTimecodeLength ? GetU32(d, 6) : 0;
                        if (parameter > TakeTimecodeLength) return Ack(command, InvalidParameters);
                        ApplyTakeParameter(take, parameter, track, GetStr(d, 6), number);
                        return Ack(command, Success);
                    case CmdFalseTake:
                        var result = FalseTakeLocked(GetU32(d, 0));
                        return Ack(command, result);
                    case CmdGetSetting:
                        if (d[0] >= SettingCount) return Ack(command, InvalidParameters);
                        return Answer(command, new[] { d[0] }, U16(settings[d[0]]));
                    case CmdSetSetting:
                        if (d[0] >= SettingCount) return Ack(command, InvalidParameters);
                        SetSettingLocked(d[0], (ushort)(d[1] | d[2] << 8));
                        return Ack(command, Success);
                    case CmdGetChannelLinking:
                        return Answer(command, U16(linkOutputs), U16(linkInputs), U16(linkInputsMS));
                    case CmdGetUnitMode:
                        return Answer(command, new[] { (byte)mode }, U16(featureGroups), U32(recordOptions), U16(channelOptions), U16(metadataOptions));
                    case CmdGetDynSettingsList:
                        return GetDynSettingsList(command, d);
                    case CmdSetDynSettingsList:
                        return SetDynSettingsList(command, d);
                    case CmdShowMessage:
                        messages.Add(GetStr(d, 1));
                        identifyCount++;
                        return Ack(command, Success);
                    case CmdGetDriveStatus:
                        return Answer(command, (byte)media[DriveCF], (byte)media[DriveSD]);
                    case CmdSoundReport:
                        return SoundReport(command, d);
                    case CmdGetMeters:
                        return Answer(command, Meters(d[0]));
                    default:
                        return Ack(command, CommandNotSupported);
                }
            }
            catch (IndexOutOfRangeException)
            {
                return Ack(command, InvalidParameters);   // data too short
            }
        }

        private byte[] GetTakeParameter(byte command, byte[] d)
        {
            var handle = GetU32(d, 0);
            var take = FindTake(handle);
            var parameter = d[4];
            var param2 = d.Length > 5 ? d[5] : (byte)0;
            if (take == null) return Ack(command, InvalidParameters);
            byte[] value;
            switch (parameter)
            {
                case TakeFileName: value = Str(take == next && take.FileName.Length == 0 ? AutoFileName(take) : take.FileName); break;
                case TakeTakeNumber: value = Str(take.TakeNumber); break;
                case TakeSceneName: value = Str(take.Scene); break;
                case TakeNotes: value = Str(take.Notes); break;
                case TakeCircle: value = new[] { (byte)(take.Circled ? 1 : 0) }; break;
                case TakeWild: value = new[] { (byte)(take.WildTake ? 1 : 0) }; break;
                case TakeTimecodeStart: value = Str(take.TimecodeStart); break;
                case TakeTrackName:
                    var track = take == next ? param2 : take.TrackOfCLinkIndex(param2);
                    if (track < 0 || track >= SimulatedTake.TrackCount) return Ack(command, ParameterOutOfRange);
                    value = Str(take.TrackNames[track]);
                    break;
                case TakePlaybackTrackBitmap: value = U32(take == next ? TracksFromArms(settings[SettingRecordTrackArms]) : take.PlaybackTracks); break;
                case TakeTimecodeLength: value = U32(take.TimecodeLength); break;
                default: return Ack(command, InvalidParameters);
            }
            return Answer(command, U32(handle), new[] { parameter, param2 }, value);
        }

        private byte[] GetDynSettingsList(byte command, byte[] d)
        {
            if (!lists.TryGetValue(d[0], out var list)) return Ack(command, InvalidParameters);
            int index = d[1] == 0 ? selected[d[0]] : d[2];
            if (d[1] > 1) return Ack(command, InvalidParameters);
            if (d[1] == 1 && index >= list.Count) return Ack(command, ParameterOutOfRange);
            return Answer(command, new[] { d[0], (byte)index }, Str(index < list.Count ? list[index] : string.Empty));
        }

        private byte[] SetDynSettingsList(byte command, byte[] d)
        {
            int id = d[0], index = d[2];
            if (!lists.TryGetValue(id, out var list)) return Ack(command, InvalidParameters);
            var text = GetStr(d, 3);
            bool changed;
            switch (d[1])
            {
                case 0:   // SelectAddItem
                    var found = list.IndexOf(text);
                    changed = found < 0 || selected[id] != found;
                    if (found < 0) { list.Add(text); found = list.Count - 1; }
                    selected[id] = found;
                    break;
                case 1:   // EditAddItem: edits the item at index; on "none" (index 0) adds the text and selects it
                    changed = index == 0 || index >= list.Count || list[index] != text;
                    if (index > 0 && index < list.Count) list[index] = text;
                    else if (text.Length > 0) { list.Add(text); selected[id] = list.Count - 1; }
                    else changed = false;
                    break;
                case 2:   // SelectItemAtIndex
                    if (index >= list.Count) return Ack(command, ParameterOutOfRange);
                    changed = selected[id] != index;
                    selected[id] = index;
                    break;
                case 3:   // DeleteItemAtIndex
                    if (index >= list.Count) return Ack(command, ParameterOutOfRange);
                    list.RemoveAt(index);
                    if (selected[id] > index || selected[id] >= list.Count) selected[id] = Math.Max(0, selected[id] - 1);
                    changed = true;
                    break;
                default: return Ack(command, InvalidParameters);
            }
            if (changed) FlagList(id);
            return Ack(command, Success);
        }

        private byte[] SoundReport(byte command, byte[] d)
        {
            switch (d[0])
            {
                case 0:   // StartCreation [drive]
                    if (d[1] > DriveSD) return Ack(command, InvalidParameters);
                    report = null;
                    if (media[d[1]] != MediaReady) reportFinalStatus = ReportFailed;
                    else if (takes.Count == 0) reportFinalStatus = ReportFailedNoWavFiles;
                    else
                    {
                        report = Encoding.UTF8.GetBytes(ReportCsv());
                        reportFinalStatus = ReportCreatedSuccessfully;
                    }
                    reportStatus = ReportInProgress;
                    reportReadyAt = DateTime.UtcNow + ReportCreationTime;
                    return Ack(command, Success);
                case 1:   // GetStatus
                    return Answer(command, 1, (byte)CurrentReportStatus());
                case 2:   // OpenReport
                    if (report == null || CurrentReportStatus() != ReportCreatedSuccessfully) return Ack(command, OperationFailure);
                    return Answer(command, new byte[] { 2 }, U32((uint)report.Length));
                case 3:   // ReadData [offset, count]
                    if (report == null) return Ack(command, OperationFailure);
                    var offset = (int)Math.Min(GetU32(d, 1), (uint)report.Length);
                    var count = Math.Min(Math.Min((int)d[5], 253), report.Length - offset);
                    return Answer(command, new byte[] { 3 }, report.Skip(offset).Take(count).ToArray());
                case 4:   // CloseReport
                    return Ack(command, Success);
                default:
                    return Ack(command, InvalidParameters);
            }
        }

        private int CurrentReportStatus()
        {
            if (reportStatus == ReportInProgress && DateTime.UtcNow >= reportReadyAt) reportStatus = reportFinalStatus;
            return reportStatus;
        }

        private string ReportCsv()
        {
            var csv = new StringBuilder();
            for (var id = FirstReportList; id <= LastReportList; id++)
            {
                if (!lists.TryGetValue(id, out var list)) continue;
                var value = selected[id] < list.Count ? list[selected[id]] : string.Empty;
                csv.Append(Csv(ReportFieldNames[id - FirstReportList])).Append(',').Append(Csv(value)).Append("\r\n");
            }
            csv.Append("File Name,Scene,Take,Notes,Circled\r\n");
            foreach (var take in takes)
                csv.Append(string.Join(",", Csv(take.FileName), Csv(take.Scene), Csv(take.TakeNumber), Csv(take.Notes), take.Circled ? "Y" : "N")).Append("\r\n");
            return csv.ToString();
        }

        private static string Csv(string value)
        {
            value = value ?? string.Empty;
            return value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        private byte[] Meters(byte mask)
        {
            var now = DateTime.UtcNow;
            var inputs = new byte[MeterCount * 3];
            int loudVu = MeterOff, loudPeak = MeterOff, loudExtra = 0;
            for (var i = 0; i < MeterCount; i++)
            {
                var enabled = i < InputCount && (settings[SettingInputEnableBitmap] & (1 << i)) != 0;
                int vu = MeterOff, peak = MeterOff, extra = 0;
                if (enabled)
                {
                    // ticks down from the model's top: 0 dBFS on a MixPre, +20 dB on the 6-series
                    vu = (int)Math.Max(0, Math.Min(MeterOff, Math.Round((RecordDrive == DriveSD ? 0 : 20) - levels[i])));
                    if (vu <= peakVu[i] || now - peakAt[i] > PeakWindow) { peakVu[i] = vu; peakAt[i] = now; }
                    peak = peakVu[i];
                    extra = levels[i] >= 0 ? 0x80 : 0;
                    if (vu < loudVu) { loudVu = vu; loudExtra = extra; }
                    loudPeak = Math.Min(loudPeak, peak);
                }
                inputs[i * 3] = (byte)vu;
                inputs[i * 3 + 1] = (byte)peak;
                inputs[i * 3 + 2] = (byte)extra;
            }
            var mix = new byte[MeterCount * 3];
            for (var i = 0; i < MeterCount; i++) { mix[i * 3] = mix[i * 3 + 1] = MeterOff; }
            for (var i = 0; i < 2; i++) { mix[i * 3] = (byte)loudVu; mix[i * 3 + 1] = (byte)loudPeak; mix[i * 3 + 2] = (byte)loudExtra; }
            var aux = new byte[MeterCount * 3];
            for (var i = 0; i < MeterCount; i++) { aux[i * 3] = aux[i * 3 + 1] = MeterOff; }
            var data = new List<byte> { mask };
            if ((mask & 0x01) != 0) data.AddRange(inputs);
            if ((mask & 0x02) != 0) data.AddRange(mix);    // outputs
            if ((mask & 0x04) != 0) data.AddRange(mix);    // returns = outputs
            if ((mask & 0x08) != 0) data.AddRange(mix);    // tracks
            if ((mask & 0x10) != 0) data.AddRange(aux);
            return data.ToArray();
        }

        // ---- state changes (under the lock) ----

        private void SetSettingLocked(int setting, ushort value)
        {
            if (setting >= SettingChannel1Linking)
            {
                var bit = (ushort)(1 << (setting - SettingChannel1Linking));
                SetChannelLinking(linkOutputs, (ushort)(value == 1 ? linkInputs | bit : linkInputs & ~bit),
                    (ushort)(value == 2 ? linkInputsMS | bit : linkInputsMS & ~bit));
                return;
            }
            if (settings[setting] == value) return;
            settings[setting] = value;
            if (setting == SettingTimecodeMode) UpdateRunningClocks();
            if (SettingFlags[setting, 0] != 0) Flag(SettingFlags[setting, 0], (byte)SettingFlags[setting, 1]);
        }

        // returns a MixPreTransportErrorCodes value, or -1 for a status that cannot be asked for
        private int SetTransportLocked(int status)
        {
            switch (status)
            {
                case TransportRecord:
                    if (transport == TransportRecord || transport == TransportRecPending) return ErrorNone;
                    if (transport != TransportStop || mode == ModeFileTransfer) return ErrorNotAllowed;
                    if (settings[SettingRecordTrackArms] == 0) return ErrorNoTracksArmed;
                    if (media[RecordDrive] == MediaNone) return ErrorMediaNotFinalized;
                    if (media[RecordDrive] == MediaFull) return ErrorMediaFull;
                    if (waitForTrigger) SetTransportState(TransportRecPending);
                    else StartRecording();
                    return ErrorNone;
                case TransportStop:
                    if (transport == TransportRecord && recordingTake != null)
                        recordingTake.TimecodeLength = (uint)(FileNow() * FramesPerSecond());
                    recordingTake = null;
                    SetTransportState(TransportStop);
                    return ErrorNone;
                case TransportPlay:
                    if (mode != ModeMusic || (transport != TransportStop && transport != TransportPause && transport != TransportPlay)) return ErrorNotAllowed;
                    SetTransportState(TransportPlay);
                    return ErrorNone;
                case TransportPause:
                    if (transport != TransportPlay && transport != TransportPause) return ErrorNotAllowed;
                    SetTransportState(TransportPause);
                    return ErrorNone;
                default:
                    return -1;
            }
        }

        private void StartRecording()
        {
            var take = NewTakeFromNext(true);
            take.TimecodeStart = Timecode;
            recordingTake = take;
            SetTransportState(TransportRecord);
        }

        // the next take becomes a recorded take; the next take gets the following handle (and take number)
        private SimulatedTake NewTakeFromNext(bool incrementTakeNumber)
        {
            var take = next.Clone();
            take.PlaybackTracks = TracksFromArms(settings[SettingRecordTrackArms]);
            if (take.FileName.Length == 0) take.FileName = AutoFileName(take);
            takes.Add(take);
            next.Handle++;
            next.FileName = next.Notes = string.Empty;
            next.Circled = next.WildTake = false;
            if (incrementTakeNumber) next.TakeNumber = int.TryParse(next.TakeNumber, out var n) ? (n + 1).ToString(CultureInfo.InvariantCulture) : next.TakeNumber;
            FlagTakes(0x02, 0, 0, 0);
            return take;
        }

        private void SetTransportState(int status)
        {
            if (transport == status) return;
            var now = DateTime.UtcNow;
            fileSeconds = FileNow();
            fileSince = now;
            if ((status == TransportRecord || status == TransportPlay) && (transport == TransportStop || transport == TransportRecPending)) fileSeconds = 0;
            fileRunning = status == TransportRecord || status == TransportPlay || status == TransportRecPlay;
            transport = status;
            UpdateRunningClocks();
            Flag(1, 0x01);
        }

        private byte FalseTakeLocked(uint handle)
        {
            if (transport == TransportRecord || transport == TransportRecPending) return CommandSpecific;
            var take = handle == 0 ? takes.LastOrDefault() : takes.FirstOrDefault(t => t.Handle == handle);
            if (take == null) return InvalidParameters;
            takes.Remove(take);
            FlagTakes(0x02, 0, 0, 0);
            return Success;
        }

        private bool ApplyTakeParameter(SimulatedTake take, int parameter, int track, string text, uint number)
        {
            text = text ?? string.Empty;
            string old;
            byte info = InfoUnknown;
            switch (parameter)
            {
                case TakeFileName: old = take.FileName; take.FileName = text; info = InfoFileName; break;
                case TakeTakeNumber: old = take.TakeNumber; take.TakeNumber = text; break;
                case TakeSceneName: old = take.Scene; take.Scene = text; info = InfoSceneName; break;
                case TakeNotes: old = take.Notes; take.Notes = text; info = InfoNotes; break;
                case TakeCircle: old = take.Circled ? "1" : "0"; take.Circled = number != 0; text = take.Circled ? "1" : "0"; info = InfoCircleTake; break;
                case TakeWild: old = take.WildTake ? "1" : "0"; take.WildTake = number != 0; text = take.WildTake ? "1" : "0"; break;
                case TakeTimecodeStart: old = take.TimecodeStart; take.TimecodeStart = text; break;
                case TakeTrackName:
                    if (track < 0 || track >= SimulatedTake.TrackCount) return false;
                    old = take.TrackNames[track]; take.TrackNames[track] = text; info = InfoTrackName;
                    break;
                case TakePlaybackTrackBitmap:
                    if (take == next) return true;   // the next take's tracks follow the arms
                    old = take.PlaybackTracks.ToString(); take.PlaybackTracks = number; text = number.ToString();
                    break;
                case TakeTimecodeLength: old = take.TimecodeLength.ToString(); take.TimecodeLength = number; text = number.ToString(); break;
                default: return false;
            }
            if (old != text) FlagTakes(0x01, take.Handle, info, (byte)(parameter == TakeTrackName ? track : 0));
            return true;
        }

        private SimulatedTake FindTake(uint handle) => handle == next.Handle ? next : takes.FirstOrDefault(t => t.Handle == handle);

        private void Flag(int group, byte bit)
        {
            foreach (var link in links)
            {
                if (group == 1) link.Flags1 |= bit;
                else if (group == 2) link.Flags2 |= bit;
                else link.Flags3 |= bit;
            }
        }

        private void FlagTakes(byte takeFlag, uint handle, byte info1, byte info2)
        {
            foreach (var link in links)
            {
                link.TakeFlags |= takeFlag;
                if (takeFlag == 0x01) { link.TakeHandle = handle; link.TakeInfo1 = info1; link.TakeInfo2 = info2; }
            }
        }

        private void FlagList(int id)
        {
            if (id >= FirstReportList) Flag(2, 0x80);
            else Flag(1, (byte)(0x04 << id));   // top, mid, bottom record folder
        }

        // ---- clocks ----

        private void UpdateRunningClocks()
        {
            tcSeconds = TcNow();
            tcSince = DateTime.UtcNow;
            var tcMode = settings[SettingTimecodeMode];
            tcRunning = tcMode != 0 && (tcMode != 1 || transport == TransportRecord);   // off; rec run
        }

        private double TcNow() => tcRunning ? tcSeconds + (DateTime.UtcNow - tcSince).TotalSeconds : tcSeconds;

        private double FileNow() => fileRunning ? fileSeconds + (DateTime.UtcNow - fileSince).TotalSeconds : fileSeconds;

        private int FramesPerSecond()
        {
            switch (settings[SettingTimecodeFrameRate])
            {
                case 0: case 1: return 24;
                case 2: return 25;
                default: return 30;
            }
        }

        // frames, seconds, minutes, hours
        private byte[] TimecodeBytes(double seconds)
        {
            var fps = FramesPerSecond();
            var frames = (long)Math.Floor(seconds * fps);
            var whole = frames / fps;
            return new[] { (byte)(frames % fps), (byte)(whole % 60), (byte)(whole / 60 % 60), (byte)(whole / 3600 % 24) };
        }

        // ---- helpers ----

        // record arm bits 0,1 (L/R) -> tracks 0,1; 2,3 (X1,X2) -> 14,15; 4..15 (inputs 1..12) -> 2..13
        private static uint TracksFromArms(ushort arms)
        {
            uint tracks = arms & 3u;
            if ((arms & 4) != 0) tracks |= 1u << 14;
            if ((arms & 8) != 0) tracks |= 1u << 15;
            for (var bit = 4; bit < 16; bit++) if ((arms & (1 << bit)) != 0) tracks |= 1u << (bit - 2);
            return tracks;
        }

        private static string AutoFileName(SimulatedTake take) => take.Scene + "T" + take.TakeNumber + ".WAV";

        private static byte[] Answer(byte command, params byte[] data) => Frame(DataHeader, command, data);

        private static byte[] Answer(byte command, params byte[][] parts) => Frame(DataHeader, command, parts.SelectMany(p => p).ToArray());

        private static byte[] Ack(byte command, byte code, params byte[] data) => Frame(AckHeader, command, new[] { code }.Concat(data).ToArray());

        private static byte[] Frame(byte header, byte command, byte[] data)
        {
            var packet = new byte[4 + data.Length + 2];
            packet[0] = header;
            packet[1] = UnitId;
            packet[2] = (byte)(data.Length + 1);
            packet[3] = command;
            Array.Copy(data, 0, packet, 4, data.Length);
            var sum = 0;
            for (var i = 0; i < packet.Length - 2; i++) sum += packet[i];
            packet[packet.Length - 2] = (byte)sum;
            packet[packet.Length - 1] = (byte)(sum >> 8);
            return packet;
        }

        private static byte[] U16(ushort value) => new[] { (byte)value, (byte)(value >> 8) };

        private static byte[] U32(uint value) => new[] { (byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24) };

        private static byte[] Str(string value) => Encoding.ASCII.GetBytes((value ?? string.Empty) + "\0");

        private static uint GetU32(byte[] d, int index) => (uint)(d[index] | d[index + 1] << 8 | d[index + 2] << 16 | d[index + 3] << 24);

        private static string GetStr(byte[] d, int index)
        {
            if (index >= d.Length) return string.Empty;
            var end = index;
            while (end < d.Length && d[end] != 0) end++;
            return Encoding.ASCII.GetString(d, index, end - index);
        }
    }
}
