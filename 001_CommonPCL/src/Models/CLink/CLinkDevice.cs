/*
 * Talks to a recorder over a transmit port and a receive port. Every request goes into one queue,
 * only one is on the wire at a time, and each incoming packet is matched to that request by
 * command before its callback runs. Setting both ports opens the link, which reads the device info
 * and then authenticates. Once authenticated, the device reads transport status and the take list
 * and starts a 100 ms poll that refreshes parameter changes, timecode, meters and pending take
 * details. Answers update the settings, meters, take list and timecode state kept here. A change
 * of link state clears the queue, and a response timeout also asks the owner to break the
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using WingmanX.Models.CLink.Packets;
using WingmanX.Models.DeviceParameters;
using WingmanX.Models.DynLists;
using WingmanX.Models.Meters;
using WingmanX.Models.SoundReports;
using WingmanX.Models.TakeList;
using WingmanX.Models.Timecode;
using WingmanX.Models.Transport;
using WingmanX.ViewModels;

namespace WingmanX.Models.CLink
{
    /// <summary>
    /// The connected recorder: sends the CL-link commands (one at a time, each answer matched to its command),
    /// keeps what the recorder answered and raises the view-model events on the UI thread.
    /// The packet layout is described at the top of CLinkPacket.
    /// </summary>
    public class CLinkDevice : IConnectionViewModel, IMeterAggregate, ICLinkCommands, ITransportViewModel, IUserSettingsViewModel,
        ITakeListViewModel, ITimecodeViewModel, ISoundReportsViewModel, IConnectable
    {
        /// <summary>
        /// Time an answer may take after its command is written; when it passes, OnResponseTimeout
        /// clears the queue and raises BreakConnection.
        /// </summary>
        private static readonly TimeSpan ResponseTimeout = TimeSpan.FromSeconds(3);
        /// <summary>
        /// Spacing of the poll timer, and also the wait between sound-report status queries.
        /// </summary>
        private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(100);
        /// <summary>
        /// Bytes asked for per ReadData request; 200 fits in the single count byte, so the cast in
        /// ReadSoundReportData never truncates.
        /// </summary>
        private const int SoundReportChunk = 200;

        private readonly IUIActionInvoker invoker;
        private readonly IRemotePasswordViewModel remotePassword;
        private readonly DeviceParameterInfo deviceParameterInfo;
        private readonly MeterPropertyCustodian meterPropertyCustodian;
        /// <summary>
        /// Holds received bytes across DataReceived calls, so a packet split over several reads can
        /// be parsed once enough bytes have arrived.
        /// </summary>
        private readonly List<byte> receiveBuffer = new List<byte>();
        /// <summary>
        /// Commands waiting their turn; Send adds at the back and SendNext takes from the front, so
        /// commands go out in the order they were sent.
        /// </summary>
        private readonly Queue<PendingCommand> commands = new Queue<PendingCommand>();
        /// <summary>
        /// The one command whose answer is awaited; null means the wire is free and the next Send
        /// writes at once.
        /// </summary>
        private PendingCommand activeCommand;
        /// <summary>
        /// Starts closed, so Send and received data are ignored until both ports are set.
        /// </summary>
        private ICLinkDeviceState linkState = LinkState.Closed;
        private Timers.Timer pollTimer;
        private ITransmitPort transmitPort;
        private IReceivePort receivePort;
        private ConnectionStatus connectionStatus;
        private DeviceInfo deviceInfo;
        /// <summary>
        /// Remembers whether the password UI was shown, so it is dismissed only in that case, on
        /// authentication or on disconnect.
        /// </summary>
        private bool passwordUIShown;
        /// <summary>
        /// True while a take-parameter read from ServiceTakeUpdates is out; no further take read
        /// starts until OnTakeParameter or OnTakeParameterRefused clears it, so take reads go out
        /// one after another.
        /// </summary>
        private bool takeRequestPending;
        /// <summary>
        /// Set when a take list arrives; ServiceTakeUpdates clears it and raises
        /// TakeListUpdatesComplete once it finds nothing left to read.
        /// </summary>
        private bool takeListLoading;
        /// <summary>
        /// Handle of the take whose details are read first; 0 means none.
        /// </summary>
        private uint urgentTakeHandle;
        /// <summary>
        /// Last linking read from the recorder; until the first read it is all zero, so
        /// GetLinkedInputArms sees no linked pairs.
        /// </summary>
        private ChannelLinkingStruct channelLinking;
        /// <summary>
        /// Bytes of the sound report being read; a new list is made on each OpenReport answer.
        /// </summary>
        private List<byte> soundReportBytes;
        private CLinkPacket lastResponse; // the answer being handled, for error handlers that read its data

        /// <summary>
        /// Subscribes the parameter info to connection and device-info changes before any port is
        /// set, so it sees the first status change. The meter custodian gets this object for each
        /// of its four arguments.
        /// </summary>
        public CLinkDevice(IUIActionInvoker invoker, IRemotePasswordViewModel remotePassword)
        {
            this.invoker = invoker;
            this.remotePassword = remotePassword;
            TakeList = new TakeListInfo(this);
            dynSettingsList = new DynSettingsList(this);
            deviceParameterInfo = new DeviceParameterInfo(this);
            ConnectionStatusChanged += deviceParameterInfo.OnConnectionStatusChanged;
            DeviceInfoChanged += deviceParameterInfo.OnDisplayInfoChanged;
            meterPropertyCustodian = new MeterPropertyCustodian(this, this, this, this);
        }

        public string DeviceIdentificationMessage { get; set; }

        /// <summary>
        /// Every view-model event goes through the invoker, whatever thread the answer, timer or
        /// timeout arrived on.
        /// </summary>
        private void Raise(Action action) => invoker.Invoke(action);

        #region IConnectionViewModel

        public event EventHandler<DeviceInfoChangedEventArgs> DeviceInfoChanged;
        public event EventHandler<ConnectionStatusChangedEventArgs> ConnectionStatusChanged;
        public event EventHandler DeviceConnected;
        public event EventHandler DeviceDisconnected;

        public ConnectionStatus ConnectionStatus
        {
            get { return connectionStatus; }
            set
            {
                // Only a real change stores the value and raises ConnectionStatusChanged.
                if (connectionStatus == value) return;
                connectionStatus = value;
                Raise(() => ConnectionStatusChanged?.Invoke(this, new ConnectionStatusChangedEventArgs(value)));
            }
        }

        public DeviceInfo DeviceInfo
        {
            get { return deviceInfo; }
            set
            {
                deviceInfo = value;
                // The three timecode objects get the new info before the event is raised, so
                // handlers see them up to date. Unlike ConnectionStatus, this setter raises even
                // when the same object is set again, as OnDeviceInfo does.
                GeneratorTimecode.deviceInfo = RecievedTimecode.deviceInfo = FileTime.deviceInfo = value;
                Raise(() => DeviceInfoChanged?.Invoke(this, new DeviceInfoChangedEventArgs(value)));
            }
        }

        public void DeviceDidConnect(bool newDevice)
        {
            // Called from OnAuthenticated once the recorder has accepted the link.
            Raise(() => DeviceConnected?.Invoke(this, EventArgs.Empty));
        }

        public void DeviceDidDisconnect(bool bluetoothReady)
        {
            // Polling stops first so no timer tick queues commands for a recorder that is gone.
            // Then the password UI, transport status, the next and current take handles, the take
            // list and the parameter info return to their start values before DeviceDisconnected
            // is raised.
            StopPolling();
            if (passwordUIShown) remotePassword.DismissRemotePasswordUI();
            passwordUIShown = false;
            TransportStatus = TransportStatus.Stop;
            TakeList.NextTake().TakeHandle = TakeList.CurrentTake().TakeHandle = 0;
            TakeList.Reset();
            deviceParameterInfo.Reset();
            Raise(() => DeviceDisconnected?.Invoke(this, EventArgs.Empty));
        }

        #endregion

        #region IConnectable and the link

        public event EventHandler BreakConnection;

        public ITransmitPort TransmitPort
        {
            get { return transmitPort; }
            set
            {
                // A different port replaces the old one, which is disposed; setting the same port
                // again keeps it open.
                if (transmitPort != value) transmitPort?.Dispose();
                transmitPort = value;
                OnPortsChanged();
            }
        }

        public IReceivePort ReceivePort
        {
            get { return receivePort; }
            set
            {
                // The handler is detached before disposal so the old port can no longer feed this
                // device's buffer.
                if (receivePort != null && receivePort != value)
                {
                    receivePort.DataReceived -= OnDataReceived;
                    receivePort.Dispose();
                }
                receivePort = value;
                if (receivePort != null) receivePort.DataReceived += OnDataReceived;
                OnPortsChanged();
            }
        }

        /// <summary>
        /// Runs after either port changes. Both ports present means Open; otherwise the state is
        /// Closed. When the link is open in IdentifyingDevice status, only the message is shown,
        /// and the connection is broken after success or error alike. Otherwise the device info
        /// read and authentication are queued, in that order.
        /// </summary>
        private void OnPortsChanged()
        {
            var open = transmitPort != null && receivePort != null;
            // Transition returns the new state and clears commands only when the state actually
            // changes, so replacing one port while both stay set keeps the queue.
            linkState = linkState.Transition(open ? LinkState.Open : LinkState.Closed, this);
            if (!open) return;
            if (ConnectionStatus == ConnectionStatus.IdentifyingDevice)
            {
                // identify only: show the message on the recorder, then let go of it
                Send(new CLinkPacket(CLinkCommand.ShowMessage, IdentifyMessagePacket(DeviceIdentificationMessage)),
                    p => BreakConnection?.Invoke(this, EventArgs.Empty), code => BreakConnection?.Invoke(this, EventArgs.Empty));
                return;
            }
            // Queued before Authenticate, so the serial-number answer, if any, is handled before
            // the Authenticate answer needs it for the hash lookup.
            GetDeviceInfo();
            Authenticate();
        }

        /// <summary>
        /// Drops the in-flight command and its timer, every queued command and any partial received
        /// bytes, and ends a take read in progress, so nothing sent earlier is matched to later
        /// answers.
        /// </summary>
        private void ClearCommands()
        {
            activeCommand?.CancelTimeout();
            activeCommand = null;
            commands.Clear();
            receiveBuffer.Clear();
            takeRequestPending = false;
        }

        private void Send(CLinkPacket packet, Action<CLinkPacket> onResponse = null, Action<CLinkResponseCode> onError = null)
        {
            // With the link closed, a command is dropped without any callback, so neither
            // onResponse nor onError ever runs for it.
            if (!linkState.CanSend) return;
            commands.Enqueue(new PendingCommand(this, packet, onResponse, onError));
            // A command goes out now only when nothing is awaited; otherwise OnDataReceived sends
            // it after the current answer has been handled.
            if (activeCommand == null) SendNext();
        }

        private void SendNext()
        {
            // The timeout starts before the write, so a command that is never answered still ends
            // in OnResponseTimeout.
            if (commands.Count == 0 || !linkState.CanSend) return;
            activeCommand = commands.Dequeue();
            var bytes = activeCommand.Packet.ToBytes();
            activeCommand.StartTimeout(ResponseTimeout);
            transmitPort.Send(bytes, bytes.Length, true);
        }

        /// <summary>
        /// Appends the new bytes and handles each packet Parse yields. A packet counts only if a
        /// command is awaited, the packet carries the same command, and it is an acknowledge or a
        /// data response; anything else is skipped. The active command is cleared before its
        /// callback runs, because a callback that calls Send then writes at once. SendNext
        /// therefore runs afterwards only if the callback left the wire free.
        /// </summary>
        private void OnDataReceived(object sender, CLinkDataReceivedEventArgs e)
        {
            if (!linkState.CanReceive) return;
            receiveBuffer.AddRange(e.Data);
            CLinkPacket packet;
            while ((packet = CLinkPacket.Parse(receiveBuffer)) != null)
            {
                var handler = activeCommand;
                if (handler == null || packet.Command != handler.Command || !(packet.IsAcknowledge || packet.IsDataResponse)) continue;
                handler.CancelTimeout();
                activeCommand = null;
                // lastResponse is set before the error callback so that handlers such as the one
                // in SetTransportState can read the error data.
                handler.Response = lastResponse = packet;
                // An acknowledge with any code other than Success goes to the error callback; a
                // data response, or a Success acknowledge, goes to the response callback.
                if (packet.IsAcknowledge && packet.ResponseCode != CLinkResponseCode.Success) handler.ErrorResponseHandler(packet.ResponseCode);
                else handler.HandleResponse();
                if (activeCommand == null) SendNext();
            }
        }

        private void OnResponseTimeout(PendingCommand handler)
        {
            // A timer whose command was already answered or cleared does nothing.
            if (handler != activeCommand) return;
            ClearCommands();
            BreakConnection?.Invoke(this, EventArgs.Empty);
        }

        private void StartPolling()
        {
            // Stopping first keeps at most one poll timer running.
            StopPolling();
            pollTimer = new Timers.Timer(PollInterval, Poll).Start();
        }

        private void StopPolling()
        {
            pollTimer?.Stop();
            pollTimer = null;
        }

        // keeps fresh what the recorder may change on its own
        private void Poll()
        {
            // A tick does nothing unless the status is Connected and no command is awaited or
            // queued, so slow answers never let poll rounds pile up.
            if (ConnectionStatus != ConnectionStatus.Connected || activeCommand != null || commands.Count > 0) return;
            // serviceUpdates is called again until it returns false.
            while (deviceParameterInfo.serviceUpdates()) { }
            ServiceTakeUpdates();
            // Then the change status, timecode and, if any meter group is visible, the meters are
            // queued; these go out one after another.
            Send(new CLinkPacket(CLinkCommand.GetParameterChangeStatus), OnParameterChangeStatus);
            GetTimecode();
            if (metersVisibleToUser != MeterType.NoMeters)
                Send(new CLinkPacket(CLinkCommand.GetMeters, (byte)metersVisibleToUser), OnMeters);
        }

        /// <summary>
        /// One queued command with its callbacks and its response timer; CLinkDevice fills Response
        /// before calling either callback.
        /// </summary>
        private class PendingCommand : ICLinkResponseHandler
        {
            private readonly CLinkDevice device;
            private readonly Action<CLinkPacket> onResponse;
            private readonly Action<CLinkResponseCode> onError;
            private CancellationTokenSource timeout;

            public PendingCommand(CLinkDevice device, CLinkPacket packet, Action<CLinkPacket> onResponse, Action<CLinkResponseCode> onError)
            {
                this.device = device;
                this.onResponse = onResponse;
                this.onError = onError;
                Packet = packet;
            }

            public CLinkPacket Packet { get; }
            public CLinkPacket Response { get; set; }
            public CLinkCommand Command => Packet.Command;

            public void HandleResponse() => onResponse?.Invoke(Response);

            public void ErrorResponseHandler(CLinkResponseCode code) => onError?.Invoke(code);

            /// <summary>
            /// Runs without being awaited: it returns at the first await and reports the timeout if
            /// the delay runs out. Cancelling makes the delay throw TaskCanceledException, which
            /// ends the method quietly.
            /// </summary>
            public async void StartTimeout(TimeSpan timeoutSpan)
            {
                timeout = new CancellationTokenSource();
                try
                {
                    await Task.Delay(timeoutSpan, timeout.Token);
                    device.OnResponseTimeout(this);
                }
                catch (TaskCanceledException) { /* answered in time */ }
            }

            /// <summary>
            /// Returns false when no timer is set, including after an earlier cancel; otherwise it
            /// cancels the timer and forgets it.
            /// </summary>
            public bool CancelTimeout()
            {
                if (timeout == null) return false;
                timeout.Cancel();
                timeout = null;
                return true;
            }
        }

        // Closed: no ports, nothing goes out or comes in. Open: both ports handed over.
        private class LinkState : ICLinkDeviceState
        {
            /// <summary>
            /// Transition compares states by reference against these two instances.
            /// </summary>
            public static readonly LinkState Closed = new LinkState(false);
            public static readonly LinkState Open = new LinkState(true);

            private LinkState(bool open)
            {
                CanSend = CanReceive = open;
            }

            public bool CanSend { get; }
            public bool CanReceive { get; }

            /// <summary>
            /// A move to a different state clears all commands, and a move to Closed also stops
            /// polling; the new state is returned for the caller to store.
            /// </summary>
            public ICLinkDeviceState Transition(ICLinkDeviceState newState, CLinkDevice device)
            {
                if (newState != this) device.ClearCommands();
                if (newState == Closed) device.StopPolling();
                return newState;
            }
        }

        #endregion

        #region Connecting

        /// <summary>
        /// Queues one GetDeviceInfo request per parameter. CL12SoftwareVersion is last because its
        /// answer is the one that raises DeviceInfoChanged.
        /// </summary>
        public void GetDeviceInfo()
        {
            foreach (var param in new[] { CLDeviceInfoParameter.ProductID, CLDeviceInfoParameter.SoftwareVersion,
                CLDeviceInfoParameter.SerialNumber, CLDeviceInfoParameter.CL12SoftwareVersion })
                Send(new CLinkPacket(CLinkCommand.GetDeviceInfo, (byte)param), OnDeviceInfo);
        }

        private void OnDeviceInfo(CLinkPacket p)
        {
            // Byte 0 of the answer names the parameter and its value starts at byte 1. Answers
            // shorter than 2 bytes, or arriving while no DeviceInfo is set, are ignored.
            if (deviceInfo == null || p.Data.Length < 2) return;
            switch ((CLDeviceInfoParameter)p.Data[0])
            {
                case CLDeviceInfoParameter.ProductID:
                    deviceInfo.ProductID = (ProductID)p.Data[1];
                    break;
                case CLDeviceInfoParameter.SoftwareVersion:
                    if (p.Data.Length > 2) deviceInfo.SetDeviceFirmwareVersion(p.Data[1], p.Data[2]);
                    break;
                case CLDeviceInfoParameter.SerialNumber:
                    deviceInfo.SerialNumber = p.GetString(1);
                    break;
                case CLDeviceInfoParameter.CL12SoftwareVersion:
                    // Two version bytes become major.minor with the minor padded to two digits, so
                    // 1 and 5 give "1.05". Both bytes zero, or a missing second byte, give an
                    // empty string.
                    var cl12 = p.Data.Length > 2 && (p.Data[1] | p.Data[2]) != 0;
                    deviceInfo.CL12FirmwareVersion = cl12 ? string.Format("{0}.{1:D2}", p.Data[1], p.Data[2]) : string.Empty;
                    // Reassigning the same object raises DeviceInfoChanged once this last answer
                    // is in; answers that came before it are already stored.
                    DeviceInfo = deviceInfo;
                    break;
            }
        }

        /// <summary>
        /// The first Authenticate carries no data, and a non-zero first byte in its answer means
        /// the recorder wants a password. A hash stored for the serial number is tried first;
        /// otherwise the user is asked. An empty or zero answer means no password is needed.
        /// </summary>
        public void Authenticate()
        {
            Send(new CLinkPacket(CLinkCommand.Authenticate), p =>
            {
                if (p.Data.Length > 0 && p.Data[0] != 0)
                {
                    ConnectionStatus = ConnectionStatus.Authenticating;
                    var hash = remotePassword.GetHashForSN(deviceInfo?.SerialNumber);
                    if (hash != null) Authenticate(hash);
                    else AskForPassword();
                }
                else OnAuthenticated();
            });
        }

        public void Authenticate(byte[] response)
        {
            // Sends the hash, or no data for null. A refusal with any code shows the password UI
            // again, so a wrong password can be retried.
            Send(new CLinkPacket(CLinkCommand.Authenticate, response ?? new byte[0]), p => OnAuthenticated(), code => AskForPassword());
        }

        private void AskForPassword()
        {
            // Marks the UI as shown so that OnAuthenticated or a disconnect dismisses it.
            passwordUIShown = true;
            remotePassword.ShowRemotePasswordUI(deviceInfo, hash =>
            {
                // no hash: the password was remembered for the serial number
                Authenticate(hash ?? remotePassword.GetHashForSN(deviceInfo?.SerialNumber));
            });
        }

        /// <summary>
        /// Status becomes Connected before polling starts, because Poll sends nothing in any other
        /// status. Transport status and the full take list are queued ahead of the first poll
        /// round.
        /// </summary>
        private void OnAuthenticated()
        {
            if (passwordUIShown) remotePassword.DismissRemotePasswordUI();
            passwordUIShown = false;
            ConnectionStatus = ConnectionStatus.Connected;
            DeviceDidConnect(true);
            GetTransportStatus();
            GetTakeListHandles(0, TakeListInfo.MaxTakes);
            StartPolling();
        }

        public void IdentifyDevice(string message)
        {
            Send(new CLinkPacket(CLinkCommand.ShowMessage, IdentifyMessagePacket(message)));
        }

        private static byte[] IdentifyMessagePacket(string message)
        {
            // The payload is one option byte (info icon, five-second display) followed by the
            // packed message string.
            return CLinkPacket.Concat(new[] { (byte)(CLShowMessageOptions.IconInfo | CLShowMessageOptions.DurationFiveSeconds) },
                CLinkPacket.PackString(message));
        }

        private void OnParameterChangeStatus(CLinkPacket p)
        {
            // The answer needs at least 10 bytes: take flags at 0, the 32-bit take handle at 1 to
            // 4, two take-info bytes at 5 and 6, and three parameter flag bytes at 7 to 9.
            if (p.Data.Length < 10) return;
            var changes = new ChangeStatusStruct
            {
                takeFlags = p.Data[0],
                takeHandle = p.Get32(1),
                takeInfo1 = p.Data[5],
                takeInfo2 = p.Data[6],
                pFlags = new ParameterFlagsStruct { flags1 = p.Data[7], flags2 = p.Data[8], flags3 = p.Data[9] }
            };
            // Both take flags may be set in one answer, and then both actions run; the parameter
            // flags are passed on in every case.
            if ((changes.takeFlags & (byte)CLTakeFlags.TakeEdited) != 0) OnTakeEdited(changes);
            if ((changes.takeFlags & (byte)CLTakeFlags.TakeListChanged) != 0) GetTakeListHandles(0, TakeListInfo.MaxTakes);
            deviceParameterInfo.ServiceParameterChanges(this, new ParameterChangedArgs(changes));
        }

        #endregion

        #region ITransportViewModel

        public TransportStatus TransportStatus { get; private set; }

        public event EventHandler TransportChanged;
        public event EventHandler<CLinkPacket.MixPreTransportErrorCodes> TransportControlError;

        public void GetTransportStatus()
        {
            Send(new CLinkPacket(CLinkCommand.TransportStatus), p =>
            {
                // One status byte; TransportChanged is raised only when it differs from the stored
                // status.
                if (p.Data.Length < 1) return;
                var status = (TransportStatus)p.Data[0];
                if (status == TransportStatus) return;
                TransportStatus = status;
                Raise(() => TransportChanged?.Invoke(this, EventArgs.Empty));
            });
        }

        public void SetTransportState(TransportStatus status)
        {
            // A success re-reads the status instead of assuming the requested state took effect.
            Send(new CLinkPacket(CLinkCommand.TransportControl, (byte)status), p => GetTransportStatus(), code =>
            {
                var p = lastResponse;
                // A CommandSpecific refusal with at least 2 data bytes carries its reason in byte
                // 1; every other refusal is reported as NotAllowed.
                var error = code == CLinkResponseCode.CommandSpecific && p != null && p.Data.Length > 1
                    ? (CLinkPacket.MixPreTransportErrorCodes)p.Data[1] : CLinkPacket.MixPreTransportErrorCodes.NotAllowed;
                Raise(() => TransportControlError?.Invoke(this, error));
            });
        }

        public void OnSetTransport(object sender, TransportStatusArgs e)
        {
            SetTransportState(e.Status);
        }

        public void OnFalseTake(object sender, FalseTakeArgs e)
        {
            // A take id of 0 means the current take.
            FalseTake(e.TakeID == 0 ? TakeList.CurrentTake().TakeHandle : e.TakeID);
        }

        public void GetMixPreRecordDriveStatus()
        {
            // Record is requested only when the SD drive reports ready (1). Full (2) is reported
            // as MediaFull and any other value as MediaNotFinalized, and no transport command is
            // sent in those cases.
            GetDriveStatus(status =>
            {
                var sd = status[(int)CLSoundReportDrive.SD];
                if (sd == DriveReady) SetTransportState(TransportStatus.Record);
                else
                {
                    var error = sd == DriveFull ? CLinkPacket.MixPreTransportErrorCodes.MediaFull : CLinkPacket.MixPreTransportErrorCodes.MediaNotFinalized;
                    Raise(() => TransportControlError?.Invoke(this, error));
                }
            });
        }

        private const byte DriveReady = 1;
        private const byte DriveFull = 2;

        private void GetDriveStatus(Action<byte[]> onStatus)
        {
            // The status bytes are indexed by drive number; answers shorter than 2 bytes are
            // dropped without calling onStatus.
            Send(new CLinkPacket(CLinkCommand.GetDriveStatus), p =>
            {
                if (p.Data.Length >= 2) onStatus(p.Data);
            });
        }

        public void FalseTake(uint takeHandle)
        {
            Send(new CLinkPacket(CLinkCommand.FalseTake, CLinkPacket.Pack32(takeHandle)));
        }

        #endregion

        #region ITimecodeViewModel

        public event EventHandler TimecodeChanged;

        public TimecodeInfo GeneratorTimecode { get; } = new TimecodeInfo();
        public TimecodeInfo RecievedTimecode { get; } = new TimecodeInfo();
        public TimecodeInfo FileTime { get; } = new TimecodeInfo(0, false);

        public void GetTimecode()
        {
            Send(new CLinkPacket(CLinkCommand.GetTimecode), p =>
            {
                // Three 32-bit values in order: generator at 0, received at 4, file time at 8.
                // Fewer than 12 bytes change nothing.
                if (p.Data.Length < 12) return;
                GeneratorTimecode.SetTimecode((int)p.Get32(0));
                RecievedTimecode.SetTimecode((int)p.Get32(4));
                FileTime.SetTimecode((int)p.Get32(8));
                Raise(() => TimecodeChanged?.Invoke(this, EventArgs.Empty));
            });
        }

        #endregion

        #region IUserSettingsViewModel

        public CLSampleRate sampleRate { get; private set; }
        public ushort bitDepth { get; private set; }
        public ushort trackArms { get; set; }
        public ushort inputEnables { get; private set; }
        public Framerate timecodeFrameRate { get; private set; } = Framerate.FrameRate30;
        public MeterBallistics meterBallistics { get; private set; } = MeterBallistics.PeakVU;
        public ushort meterPeakHoldTime { get; private set; }
        /// <summary>
        /// All 16 output bits start set until the recorder reports otherwise.
        /// </summary>
        public ushort outputMeterEnabled { get; private set; } = 0xFFFF;
        public TimecodeMode timecodeMode { get; private set; } = TimecodeMode.TCModeFreeRun;
        public AutoMixerMode autoMixerMode { get; private set; }
        public ushort autoMixerEnables { get; private set; }
        public ushort autoMixerAtten { get; private set; }
        public ushort meterGroup { get; private set; }
        public ushort playbackEnables { get; private set; }
        public DeviceMode DeviceMode { get; private set; }
        public ModeEnabledFeatureGroups EnabledFeatureGroups { get; private set; } = ModeEnabledFeatureGroups.AllGroupsEnabled;
        public ModeEnabledRecordOptions RecordFeaturesEnabled { get; private set; } = ModeEnabledRecordOptions.AllOptionsEnabled;
        public ModeEnabledChannelOptions ChannelFeaturesEnabled { get; private set; } = ModeEnabledChannelOptions.AllOptionsEnabled;
        public ModeEnabledMetadataOptions MetadataFeaturesEnabled { get; private set; } = ModeEnabledMetadataOptions.AllOptionsEnabled;
        public bool IsInMusicMode => DeviceMode == DeviceMode.Music;
        /// <summary>
        /// True when any ambisonic record option bit is set.
        /// </summary>
        public bool IsInAmbisonicMode => (RecordFeaturesEnabled & ModeEnabledRecordOptions.AmbisonicModes) != 0;

        public event EventHandler SampleRateChanged;
        public event EventHandler BitDepthChanged;
        public event EventHandler TrackArmsChanged;
        public event EventHandler InputEnablesChanged;
        public event EventHandler TimecodeFrameRateChanged;
        public event EventHandler MeterBallisticsChanged;
        public event EventHandler MeterPeakHoldTimeChanged;
        public event EventHandler OutputMeterEnabledChanged;
        public event EventHandler TimecodeModeChanged;
        public event EventHandler AutoMixerModeChanged;
        public event EventHandler AutoMixerEnablesChanged;
        public event EventHandler AutoMixerAttenChanged;
        public event EventHandler MeterGroupChanged;
        public event EventHandler PlaybackEnablesChanged;
        public event EventHandler FeatureModeChanged;

        public void OnUpdateUrgentFlags(object sender, UrgentFlagsStruct flags)
        {
            // Stores the urgent handle so that take is read first, then resumes take reads.
            urgentTakeHandle = flags.takeHandle;
            deviceParameterInfo.SetUrgentFlags(flags);
            ServiceTakeUpdates();
        }

        public void TriggerTrackArmsChangedEvent()
        {
            Raise(() => TrackArmsChanged?.Invoke(this, EventArgs.Empty));
        }

        public void GetSetting(CLSetting setting)
        {
            Send(new CLinkPacket(CLinkCommand.GetSetting, (byte)setting), OnSetting);
        }

        public void SetSetting(CLSetting setting, ushort value)
        {
            // The payload is the setting id followed by its 16-bit value. No answer is handled, so
            // the stored value changes only after a later GetSetting.
            Send(new CLinkPacket(CLinkCommand.SetSetting, CLinkPacket.Concat(new[] { (byte)setting }, CLinkPacket.Pack16(value))));
        }

        private void OnSetting(CLinkPacket p)
        {
            // Byte 0 names the setting and bytes 1 and 2 hold its 16-bit value. Each known setting
            // stores the value and picks its event; an unknown id stores nothing and raises
            // nothing.
            if (p.Data.Length < 3) return;
            var value = p.Get16(1);
            EventHandler changed = null;
            switch ((CLSetting)p.Data[0])
            {
                case CLSetting.SampleRate: sampleRate = (CLSampleRate)value; changed = SampleRateChanged; break;
                case CLSetting.BitDepth: bitDepth = value; changed = BitDepthChanged; break;
                case CLSetting.RecordTrackArms: trackArms = value; changed = TrackArmsChanged; break;
                case CLSetting.InputEnableBitmap: inputEnables = value; changed = InputEnablesChanged; break;
                case CLSetting.TimecodeFrameRate:
                    timecodeFrameRate = (Framerate)value;
                    // Unlike the mode below, the frame rate goes to all three timecode objects,
                    // file time included.
                    GeneratorTimecode.SetFrameRate(timecodeFrameRate);
                    RecievedTimecode.SetFrameRate(timecodeFrameRate);
                    FileTime.SetFrameRate(timecodeFrameRate);
                    changed = TimecodeFrameRateChanged;
                    break;
                case CLSetting.MeterBallistics: meterBallistics = (MeterBallistics)value; changed = MeterBallisticsChanged; break;
                case CLSetting.PeakHold: meterPeakHoldTime = value; changed = MeterPeakHoldTimeChanged; break;
                case CLSetting.TimecodeMode:
                    timecodeMode = (TimecodeMode)value;
                    // File time keeps its own mode; only generator and received timecode follow
                    // the recorder's mode.
                    GeneratorTimecode.Mode = RecievedTimecode.Mode = timecodeMode;
                    changed = TimecodeModeChanged;
                    break;
                case CLSetting.AutoMixerMode: autoMixerMode = (AutoMixerMode)value; changed = AutoMixerModeChanged; break;
                case CLSetting.AutoMixerEnables: autoMixerEnables = value; changed = AutoMixerEnablesChanged; break;
                case CLSetting.AutoMixerAttenuation: autoMixerAtten = value; changed = AutoMixerAttenChanged; break;
                case CLSetting.MeterGroup: meterGroup = value; changed = MeterGroupChanged; break;
                case CLSetting.PlaybackEnableBitmap: playbackEnables = value; changed = PlaybackEnablesChanged; break;
            }
            // changed holds the handlers as they were when the answer was handled; handlers added
            // before the invoker runs the action are not called.
            if (changed != null) Raise(() => changed(this, EventArgs.Empty));
        }

        public void GetUnitMode()
        {
            Send(new CLinkPacket(CLinkCommand.GetUnitMode), p =>
            {
                // Needs 11 bytes: mode at 0, feature groups at 1-2, record options at 3-6, channel
                // options at 7-8, metadata options at 9-10.
                if (p.Data.Length < 11) return;
                DeviceMode = (DeviceMode)p.Data[0];
                // The playback bitmap read is queued here, so it goes out after any commands
                // already waiting.
                if (IsInMusicMode) GetSetting(CLSetting.PlaybackEnableBitmap);   // arms may have been read before the mode
                EnabledFeatureGroups = (ModeEnabledFeatureGroups)p.Get16(1);
                RecordFeaturesEnabled = (ModeEnabledRecordOptions)p.Get32(3);
                ChannelFeaturesEnabled = (ModeEnabledChannelOptions)p.Get16(7);
                MetadataFeaturesEnabled = (ModeEnabledMetadataOptions)p.Get16(9);
                Raise(() => FeatureModeChanged?.Invoke(this, EventArgs.Empty));
            });
        }

        public void GetChannelLinking()
        {
            Send(new CLinkPacket(CLinkCommand.GetChannelLinking), p =>
            {
                if (p.Data.Length < 6) return;
                // Three 16-bit bitmaps: outputs at 0, inputs at 2, inputsMS at 4.
                channelLinking = new ChannelLinkingStruct { outputs = p.Get16(0), inputs = p.Get16(2), inputsMS = p.Get16(4) };
                // The UI action gets a local copy, so a later answer that overwrites
                // channelLinking does not change what this event reports.
                var linking = channelLinking;
                Raise(() => CLinkPacket.TriggerChannelLinkingChanged(this, linking));
            });
        }

        #endregion

        #region IMeterAggregate

        public Meter[] InputMeters { get; set; } = new Meter[MeterConstants.MAX_NUM_METERS_PER_GROUP];
        public Meter[] OutputMeters { get; set; } = new Meter[MeterConstants.MAX_NUM_METERS_PER_GROUP];
        public Meter[] ReturnMeters { get; set; } = new Meter[MeterConstants.MAX_NUM_METERS_PER_GROUP];
        public Meter[] TrackMeters { get; set; } = new Meter[MeterConstants.MAX_NUM_METERS_PER_GROUP];
        public Meter[] AuxMeters { get; set; } = new Meter[MeterConstants.MAX_NUM_METERS_PER_GROUP];

        /// <summary>
        /// Which meter groups Poll asks for; NoMeters stops meter requests.
        /// </summary>
        public MeterType metersVisibleToUser { get; set; }

        public event EventHandler<EventArgs> MetersChanged;
        public event EventHandler<MeterLayoutChangedEventArgs> MetersLayoutChanged;

        // the inputs linked with this one (a bit per input)
        public ushort GetLinkedInputArms(int index)
        {
            // Inputs are linked in pairs (0-1, 2-3, ...), with one bit per pair in inputs or
            // inputsMS. For index 3 the pair is 1: if bit 1 is set the result is 3 << 2 = 0x000C
            // (inputs 2 and 3), otherwise it is 1 << 3 = 0x0008.
            var pair = index / 2;
            if ((((channelLinking.inputs | channelLinking.inputsMS) >> pair) & 1) != 0) return (ushort)(3 << (pair * 2));
            return (ushort)(1 << index);
        }

        public void TriggerMetersLayoutChangedEvent(bool clearPeaks)
        {
            Raise(() => MetersLayoutChanged?.Invoke(this, new MeterLayoutChangedEventArgs(clearPeaks)));
        }

        public void TriggerMetersChangedEvent()
        {
            Raise(() => MetersChanged?.Invoke(this, EventArgs.Empty));
        }

        private void OnMeters(CLinkPacket p)
        {
            // Byte 0 is a mask of the groups sent. Present groups follow in the fixed order below,
            // and each meter takes 3 bytes (VU, peak, extra) starting at byte 1, so the first
            // meter uses bytes 1-3 and the second bytes 4-6. A group reads up to the per-group
            // maximum while 3 bytes remain.
            if (p.Data.Length < 1) return;
            var mask = (MeterType)p.Data[0];
            var index = 1;
            foreach (var group in new[] { MeterType.InputMeters, MeterType.OutputMeters, MeterType.ReternMeters, MeterType.TrackMeters, MeterType.AuxMeters })
            {
                if ((mask & group) == 0) continue;
                var meters = MetersOf(group);
                for (var i = 0; i < MeterConstants.MAX_NUM_METERS_PER_GROUP && index + 2 < p.Data.Length; i++, index += 3)
                {
                    // An empty slot still advances the index by 3, so the meters after it stay
                    // aligned.
                    if (meters[i] == null) continue;
                    meters[i].VU = p.Data[index];
                    meters[i].Peak = p.Data[index + 1];
                    meters[i].Extra = p.Data[index + 2];
                }
            }
            // MetersChanged is raised even when the mask names no group.
            TriggerMetersChangedEvent();
        }

        private Meter[] MetersOf(MeterType group)
        {
            switch (group)
            {
                case MeterType.InputMeters: return InputMeters;
                case MeterType.OutputMeters: return OutputMeters;
                case MeterType.ReternMeters: return ReturnMeters;
                case MeterType.TrackMeters: return TrackMeters;
                // Any other value, AuxMeters included, maps to the aux array.
                default: return AuxMeters;
            }
        }

        #endregion

        #region ITakeListViewModel

        public TakeListInfo TakeList { get; }
        public int LastSelectedRow { get; set; }

        public event EventHandler<EventArgs> TakeListChanged;
        public event EventHandler<TakeParameterChangeArgs> TakeParameterChanged;
        public event EventHandler TakeListUpdatesComplete;

        public void TriggerTakeListChanged(EventArgs e) => Raise(() => TakeListChanged?.Invoke(this, e));

        public void TriggerTakeParameterChanged(TakeParameterChangeArgs paramArgs) => Raise(() => TakeParameterChanged?.Invoke(this, paramArgs));

        public void TriggerTakeListUpdatesComplete() => Raise(() => TakeListUpdatesComplete?.Invoke(this, EventArgs.Empty));

        public void TriggerDynSettingsListChanged(DynSettingsListChangedArgs args) => Raise(() => DynSettingsListChanged?.Invoke(this, args));

        public void ForceReload()
        {
            // Clearing every take's update flags makes ServiceTakeUpdates read all parameters
            // again once the handles arrive.
            for (var i = 0; i < TakeList.Count; i++) TakeList.GetTakeByIndex(i)?.ClearUpdateFlags();
            GetTakeListHandles(0, TakeListInfo.MaxTakes);
        }

        public void GetTakeListHandles(uint start, byte number)
        {
            // The payload is the 32-bit start followed by the count byte.
            Send(new CLinkPacket(CLinkCommand.GetTakeList, CLinkPacket.Concat(CLinkPacket.Pack32(start), new[] { number })), OnTakeList);
        }

        private void OnTakeList(CLinkPacket p)
        {
            if (p.Data.Length < 1) return;
            // Byte 0 is the handle count and 32-bit handles follow it; the count is capped by the
            // bytes present. A count of 5 in a 13-byte answer gives (13 - 1) / 4 = 3 handles.
            var handles = new uint[Math.Min(p.Data[0], (p.Data.Length - 1) / 4)];
            for (var i = 0; i < handles.Length; i++) handles[i] = p.Get32(1 + 4 * i);
            // the next and the current take keep their objects; the list fills the others
            for (var i = TakeListInfo.NextTakeIndex; i <= TakeListInfo.CurrentTakeIndex; i++)
            {
                var take = TakeList.GetTakeByIndex(i);
                // Positions past the answer get handle 0. A changed handle clears the take's
                // update flags so its details are read again.
                var handle = i < handles.Length ? handles[i] : 0;
                if (take.TakeHandle != handle)
                {
                    take.TakeHandle = handle;
                    take.ClearUpdateFlags();
                }
            }
            TakeList.AddTakeList(handles);
            // Marks a load in progress so TakeListUpdatesComplete is raised once every take's
            // details have been read.
            takeListLoading = true;
            TriggerTakeListChanged(EventArgs.Empty);
            ServiceTakeUpdates();
        }

        public void GetTakeParameter(uint takeHandle, CLTakeParameter param1, byte param2 = 0)
        {
            // The payload is the 32-bit handle, the parameter id, and a second byte (the track
            // index for track names). A refusal goes to OnTakeParameterRefused so the update chain
            // continues.
            Send(new CLinkPacket(CLinkCommand.GetTakeParameter, CLinkPacket.Concat(CLinkPacket.Pack32(takeHandle), new[] { (byte)param1, param2 })),
                OnTakeParameter, code => OnTakeParameterRefused(takeHandle, param1));
        }

        public void SetTakeParameter(uint takeHandle, CLTakeParameter param, string paramString)
        {
            SetTakeParameter(takeHandle, param, 0, CLinkPacket.PackString(paramString));
        }

        public void SetTakeParameter(uint takeHandle, CLTakeParameter param1, byte param2, string paramString)
        {
            SetTakeParameter(takeHandle, param1, param2, CLinkPacket.PackString(paramString));
        }

        public void SetTakeParameter(uint takeHandle, CLTakeParameter param, byte n8_param)
        {
            SetTakeParameter(takeHandle, param, 0, new[] { n8_param });
        }

        public void SetTakeParameter(uint takeHandle, CLTakeParameter param, ushort n16_param)
        {
            SetTakeParameter(takeHandle, param, 0, CLinkPacket.Pack16(n16_param));
        }

        public void SetTakeParameter(uint takeHandle, CLTakeParameter param, uint n32_param)
        {
            SetTakeParameter(takeHandle, param, 0, CLinkPacket.Pack32(n32_param));
        }

        private void SetTakeParameter(uint takeHandle, CLTakeParameter param, byte param2, byte[] value)
        {
            // Every overload ends here: handle, parameter id, second byte, then the value bytes;
            // no answer is handled.
            Send(new CLinkPacket(CLinkCommand.SetTakeParameter, CLinkPacket.Concat(CLinkPacket.Pack32(takeHandle), new[] { (byte)param, param2 }, value)));
        }

        // The takes whose parameters are still to be read, the one the user selected first, then the next and the current take.
        private IEnumerable<Take> TakesToUpdate()
        {
            // The urgent take comes first when its handle is set and found. The loop then yields
            // every other non-null take by index, so no take appears twice.
            var urgent = urgentTakeHandle != 0 ? TakeList.GetTakeByHandle(urgentTakeHandle) : null;
            if (urgent != null) yield return urgent;
            for (var i = 0; i < TakeList.Count; i++)
            {
                var take = TakeList.GetTakeByIndex(i);
                if (take != null && take != urgent) yield return take;
            }
        }

        private void ServiceTakeUpdates()
        {
            // Finds the first take, in TakesToUpdate order, with a parameter left to read, sends
            // one GetTakeParameter, and returns. The answer or the refusal calls this method
            // again, so reads form a chain. When no take needs anything, a pending list load ends
            // with TakeListUpdatesComplete.
            if (takeRequestPending || ConnectionStatus != ConnectionStatus.Connected) return;
            foreach (var take in TakesToUpdate())
            {
                if (!take.IsHandleValid) continue;
                var flag = take.GetSingleUpdateFlag((TakeUpdateFlags)TakeUpdateFlagGroups.UpdateEditInfo);
                // the playback bitmap says which tracks have names: read it first
                if (flag == TakeUpdateFlags.TrackName && !take.HasUpdates(TakeUpdateFlags.PlayTracks)) flag = TakeUpdateFlags.PlayTracks;
                if (flag == TakeUpdateFlags.TrackName)
                {
                    var index = take.GetNextTrackNameUpdateIndex();
                    // Track names stop at a track count: the next take uses its maximum number of
                    // tracks, other takes their playback track count. Past the end the TrackName
                    // flag is set, so names are not asked again, and the search starts over.
                    if (index >= (take.IsNextTake ? take.MaxNumberTracks() : take.TrackNames.NumberPlaybackTracks))
                    {
                        take.UpdateFlags |= TakeUpdateFlags.TrackName;
                        ServiceTakeUpdates();
                        return;
                    }
                    // Pending is set before sending, so poll ticks and other update calls send
                    // nothing until this read is answered or refused.
                    takeRequestPending = true;
                    GetTakeParameter(take.TakeHandle, CLTakeParameter.TrackName, (byte)index);
                    return;
                }
                if (flag != 0)
                {
                    takeRequestPending = true;
                    GetTakeParameter(take.TakeHandle, TakeParameterOf(flag));
                    return;
                }
            }
            if (takeListLoading)
            {
                takeListLoading = false;
                TriggerTakeListUpdatesComplete();
            }
        }

        private static CLTakeParameter TakeParameterOf(TakeUpdateFlags flag)
        {
            switch (flag)
            {
                case TakeUpdateFlags.Filename: return CLTakeParameter.FileName;
                case TakeUpdateFlags.TakeNumber: return CLTakeParameter.TakeNumber;
                case TakeUpdateFlags.Scene: return CLTakeParameter.SceneName;
                case TakeUpdateFlags.Notes: return CLTakeParameter.Notes;
                case TakeUpdateFlags.Circled: return CLTakeParameter.CircleTake;
                case TakeUpdateFlags.TimecodeStart: return CLTakeParameter.TimecodeStart;
                case TakeUpdateFlags.TrackName: return CLTakeParameter.TrackName;
                default: return CLTakeParameter.PlaybackTrackBitmap;
            }
        }

        private static TakeUpdateFlags UpdateFlagOf(CLTakeParameter param)
        {
            switch (param)
            {
                case CLTakeParameter.FileName: return TakeUpdateFlags.Filename;
                case CLTakeParameter.TakeNumber: return TakeUpdateFlags.TakeNumber;
                case CLTakeParameter.SceneName: return TakeUpdateFlags.Scene;
                case CLTakeParameter.Notes: return TakeUpdateFlags.Notes;
                case CLTakeParameter.CircleTake: return TakeUpdateFlags.Circled;
                case CLTakeParameter.TimecodeStart: return TakeUpdateFlags.TimecodeStart;
                case CLTakeParameter.TrackName: return TakeUpdateFlags.TrackName;
                default: return TakeUpdateFlags.PlayTracks;
            }
        }

        private void OnTakeParameter(CLinkPacket p)
        {
            // Answer layout: 32-bit handle at 0, parameter at 4, second byte at 5, value from 6.
            // Pending is cleared first, and the next read starts even when the answer is too short
            // or names an unknown take.
            takeRequestPending = false;
            if (p.Data.Length >= 6)
            {
                ICLinkAccessibleTake take = TakeList.GetTakeByHandle(p.Get32(0));
                var param = (CLTakeParameter)p.Data[4];
                var param2 = p.Data[5];
                if (take != null && take.TakeHandle != 0)
                {
                    switch (param)
                    {
                        case CLTakeParameter.FileName: take.SetFilenameFromCLink(p.GetString(6)); break;
                        case CLTakeParameter.TakeNumber: take.TakeNumber = p.GetString(6); break;
                        case CLTakeParameter.SceneName: take.SetSceneNameFromCLink(p.GetString(6)); break;
                        case CLTakeParameter.Notes: take.SetNotesFromCLink(p.GetString(6)); break;
                        case CLTakeParameter.CircleTake: take.SetCircleTakeFromCLink(p.Data.Length > 6 && p.Data[6] != 0); break;
                        case CLTakeParameter.TimecodeStart: take.TimecodeStart = p.GetString(6); break;
                        case CLTakeParameter.TrackName: take.SetTrackNameFromCLink(p.GetString(6), param2); break;
                        // The bitmap needs 4 value bytes, 10 bytes in all.
                        case CLTakeParameter.PlaybackTrackBitmap: if (p.Data.Length >= 10) take.PlaybackTrackBitmap = (int)p.Get32(6); break;
                    }
                    // Raised for every answered known take, even for parameter ids the switch does
                    // not handle.
                    TriggerTakeParameterChanged(new TakeParameterChangeArgs(take.TakeHandle, param, param2));
                }
            }
            ServiceTakeUpdates();
        }

        private void OnTakeParameterRefused(uint takeHandle, CLTakeParameter param)
        {
            takeRequestPending = false;
            var take = TakeList.GetTakeByHandle(takeHandle);
            // A refused read sets that parameter's flag, as a finished one would, so it is not
            // asked again; then the chain moves on.
            if (take != null) take.UpdateFlags |= UpdateFlagOf(param);
            ServiceTakeUpdates();
        }

        // a take changed on the recorder: read the changed parameter again
        private void OnTakeEdited(ChangeStatusStruct changes)
        {
            // takeInfo1 says what changed, and clearing its update flag makes ServiceTakeUpdates
            // read it again. For a track name, takeInfo2 is the track index and is used only when
            // it falls inside the name array. Any unlisted change clears all flags.
            var take = TakeList.GetTakeByHandle(changes.takeHandle);
            if (take == null || take.TakeHandle == 0) return;
            switch ((CLTakeInfoChanged)changes.takeInfo1)
            {
                case CLTakeInfoChanged.FileName: take.UpdateFlags &= ~TakeUpdateFlags.Filename; break;
                case CLTakeInfoChanged.SceneName: take.UpdateFlags &= ~TakeUpdateFlags.Scene; break;
                case CLTakeInfoChanged.Notes: take.UpdateFlags &= ~TakeUpdateFlags.Notes; break;
                case CLTakeInfoChanged.CircleTake: take.UpdateFlags &= ~TakeUpdateFlags.Circled; break;
                case CLTakeInfoChanged.TrackName:
                    if (changes.takeInfo2 < take.TrackNames.IsNameUpdated.Length) take.TrackNames.IsNameUpdated[changes.takeInfo2] = false;
                    take.UpdateFlags &= ~TakeUpdateFlags.TrackName;
                    break;
                default: take.ClearUpdateFlags(); break;
            }
            ServiceTakeUpdates();
        }

        #endregion

        #region ISoundReportsViewModel

        public SoundReportsFieldDictionary SoundReports { get; } = new SoundReportsFieldDictionary();
        public DynSettingsList dynSettingsList { get; set; }
        public bool ShouldSendEmail { get; set; }
        public CLSoundReportDrive SelectedMedia { get; set; }
        public byte[] SoundReportData { get; private set; }

        public event EventHandler<DynSettingsListChangedArgs> DynSettingsListChanged;
        public event EventHandler<RecievedDriveStatusArgs> OnRecievedDriveStatus;
        public event EventHandler<SoundReportStatusArgs> OnRecievedReportStatus;
        public event EventHandler OnShouldSendEmail;

        public void GetDynSettingsList(CLSettingsListID listID, CLSettingsListGetAction action, byte itemIndex = 0)
        {
            Send(new CLinkPacket(CLinkCommand.GetDynSettingsList, (byte)listID, (byte)action, itemIndex), p =>
            {
                // Only SelectedItem answers are handled: list id at byte 0, selected index at byte
                // 1, string from byte 2. Other actions and short answers change nothing.
                if (p.Data.Length < 2 || action != CLSettingsListGetAction.SelectedItem) return;
                var id = (CLSettingsListID)p.Data[0];
                var list = dynSettingsList.GetDynStringListbyID(id);
                list.selectedIndexOnDevice = p.Data[1];
                list.selectedStringOnDevice = p.GetString(2);
                TriggerDynSettingsListChanged(new DynSettingsListChangedArgs(id, list.selectedIndexOnDevice, list.selectedStringOnDevice));
            });
        }

        public void SetDynSettingsList(CLSettingsListID listID, CLSettingsListSetAction action, string itemString, byte itemIndex = 0)
        {
            Send(new CLinkPacket(CLinkCommand.SetDynSettingsList, CLinkPacket.Concat(new[] { (byte)listID, (byte)action, itemIndex }, CLinkPacket.PackString(itemString))),
                p => GetDynSettingsList(listID, CLSettingsListGetAction.SelectedItem));
        }

        public void OnDynSettingChanged(object sender, SetDynSettingsListArgs args)
        {
            SetDynSettingsList(args.ListID, args.Action, args.ItemString, args.Index);
        }

        public void OnCreateReport(object sender, EventArgs e)
        {
            // A MixPre always uses the SD drive; other recorders use SelectedMedia. The drive
            // status result is raised either way, creation starts only on a ready drive, and a
            // refused start is reported as Failed.
            var drive = deviceInfo != null && deviceInfo.IsMixPre() ? CLSoundReportDrive.SD : SelectedMedia;
            GetDriveStatus(status =>
            {
                var good = status[(int)drive] == DriveReady;
                Raise(() => OnRecievedDriveStatus?.Invoke(this, new RecievedDriveStatusArgs(good)));
                if (good)
                    Send(new CLinkPacket(CLinkCommand.SoundReport, (byte)CLSoundReportCommand.StartCreation, (byte)drive), p => GetSoundReportStatus(),
                        code => Raise(() => OnRecievedReportStatus?.Invoke(this, new SoundReportStatusArgs(CLSoundReportStatus.Failed))));
            });
        }

        private void GetSoundReportStatus()
        {
            Send(new CLinkPacket(CLinkCommand.SoundReport, (byte)CLSoundReportCommand.GetStatus), async p =>
            {
                // An answer under 2 bytes counts as Failed. Idle and InProgress wait the poll
                // interval and ask again, so status is re-queried about every 100 ms until a final
                // state arrives. A successful report is read only when ShouldSendEmail is set.
                var status = p.Data.Length > 1 ? (CLSoundReportStatus)p.Data[1] : CLSoundReportStatus.Failed;
                if (status == CLSoundReportStatus.Idle || status == CLSoundReportStatus.InProgress)
                {
                    await Task.Delay(PollInterval);
                    GetSoundReportStatus();
                    return;
                }
                Raise(() => OnRecievedReportStatus?.Invoke(this, new SoundReportStatusArgs(status)));
                if (status == CLSoundReportStatus.CreatedSuccessfully && ShouldSendEmail) ReadSoundReport();
            });
        }

        // OpenReport, ReadData until the whole size is read, CloseReport, then the e-mail can go
        private void ReadSoundReport()
        {
            Send(new CLinkPacket(CLinkCommand.SoundReport, (byte)CLSoundReportCommand.OpenReport), p =>
            {
                // The open answer holds the report size as a 32-bit value at byte 1; the byte list
                // starts empty for this read.
                if (p.Data.Length < 5) return;
                soundReportBytes = new List<byte>();
                ReadSoundReportData(p.Get32(1));
            });
        }

        private void ReadSoundReportData(uint size)
        {
            // offset is the number of bytes collected so far. For a 450-byte report, reads of 200
            // bytes at 0, 200 at 200 and 50 at 400 are made; with 450 collected, CloseReport is
            // sent, the bytes are stored and OnShouldSendEmail is raised.
            var offset = (uint)soundReportBytes.Count;
            if (offset >= size)
            {
                Send(new CLinkPacket(CLinkCommand.SoundReport, (byte)CLSoundReportCommand.CloseReport), p =>
                {
                    SoundReportData = soundReportBytes.ToArray();
                    Raise(() => OnShouldSendEmail?.Invoke(this, EventArgs.Empty));
                });
                return;
            }
            var count = (byte)Math.Min(SoundReportChunk, size - offset);
            Send(new CLinkPacket(CLinkCommand.SoundReport, CLinkPacket.Concat(new[] { (byte)CLSoundReportCommand.ReadData }, CLinkPacket.Pack32(offset), new[] { count })), p =>
            {
                if (p.Data.Length < 2) return;
                // Byte 0 of the answer is skipped and the data starts at byte 1. An answer with
                // fewer than 2 bytes ends the read without closing the report.
                for (var i = 1; i < p.Data.Length; i++) soundReportBytes.Add(p.Data[i]);
                ReadSoundReportData(size);
            });
        }

        #endregion
    }
}
