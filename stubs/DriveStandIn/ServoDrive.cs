// Stand-in for the servo drive (a device, not served): a plain model of the drive that answers the
// program's serial protocol SCPv08 (sequence number and CRC-8) on a pseudo-terminal, for the tests.
// It stays silent to SCPv07 frames. It holds 256 16-bit values (reads, sets; a value marked
// read-only refuses a set with 0x51), answers control commands with their execution state and
// records them, and on Startmnt streams the data-transfer frames of the mode OSCMOD selects until
// Stopmnt: synchronous (OSCMOD 1) one frame per sample at the rate of the Startmnt code, or the
// internal recorder (OSCMOD 0) 4 x 2048 frames once triggered, then silence, with the trigger
// sample in OSCTRG. The signals come from a chirp driving first-order lags (in the recorder with a
// dead time).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using QuataTix.Crc;

namespace DriveStandIn
{
    /// <summary>
    /// A control command the stand-in received: its code and its three arguments.
    /// </summary>
    public readonly record struct ReceivedCommand(byte Code, byte P0, byte P1, byte P2);

    /// <summary>
    /// The servo drive on a pseudo-terminal; the program opens <see cref="PortName"/>. The addresses
    /// of OSCMOD, TRGTYP, TRGPOS and OSCTRG come from the program's database and are set by the test.
    /// </summary>
    public sealed class ServoDrive : IDisposable
    {
        private const byte Start = 0x60, Stop = 0x61, Startmnt = 0x63, Stopmnt = 0x64;
        private const int RecorderPoints = 2048;

        private readonly PseudoTerminal _terminal = new PseudoTerminal();
        private readonly object _writeLock = new object();
        private readonly List<ReceivedCommand> _commands = new List<ReceivedCommand>();
        private readonly Thread _reader;
        private Thread _stream;
        private volatile bool _disposed, _silent, _streaming, _stopStream, _armed, _motion;

        public ServoDrive()
        {
            for (var i = 0; i < CommandStates.Length; i++) CommandStates[i] = 1;
            _reader = new Thread(Receive) { IsBackground = true, Name = "Drive stand-in" };
            _reader.Start();
        }

        /// <summary>
        /// The serial port the program opens (the pseudo-terminal's slave).
        /// </summary>
        public string PortName => _terminal.SlaveName;

        /// <summary>
        /// The drive's values by IndexSW, as they travel (raw 16 bits).
        /// </summary>
        public ushort[] Values { get; } = new ushort[256];

        /// <summary>
        /// Values marked here refuse a set (echo 0x51) and keep their value.
        /// </summary>
        public bool[] ReadOnly { get; } = new bool[256];

        /// <summary>
        /// The execution state each command code is answered with: 1 executed (the default),
        /// 2 executing, 3 cannot be executed (then the command does nothing).
        /// </summary>
        public byte[] CommandStates { get; } = new byte[256];

        /// <summary>
        /// The commands received so far, in order.
        /// </summary>
        public IReadOnlyList<ReceivedCommand> Commands
        {
            get { lock (_commands) return _commands.ToArray(); }
        }

        /// <summary>
        /// Link loss: while true the drive answers nothing and streams nothing.
        /// </summary>
        public bool Silent
        {
            get => _silent;
            set => _silent = value;
        }

        public byte OscmodIndex { get; set; }
        public byte TrgtypIndex { get; set; }
        public byte TrgposIndex { get; set; }
        public byte OsctrgIndex { get; set; }

        /// <summary>
        /// Sampling frequency in Hz of a synchronous stream for the Startmnt rate code (MDFRQ).
        /// </summary>
        public Func<byte, double> SyncFrequency { get; set; } = code => 1000;

        /// <summary>
        /// Peak of the chirp that drives the model, in raw units.
        /// </summary>
        public double Amplitude { get; set; } = 1000;

        /// <summary>
        /// Time constant of each first-order lag, in samples.
        /// </summary>
        public double LagSamples { get; set; } = 8;

        /// <summary>
        /// Dead time of each further recorder channel after its lag, in samples, as in a real
        /// control loop; it turns the phase past -180°.
        /// </summary>
        public int DelaySamples { get; set; } = 4;

        /// <summary>
        /// Whether the source of an edge trigger (TRGTYP 1, 2) crosses its level once the recorder
        /// is armed; while false an armed edge trigger waits.
        /// </summary>
        public bool EdgeOccurs { get; set; } = true;

        #region Receiving and answering

        private void Receive()
        {
            var frame = new List<byte>();
            var buffer = new byte[4096];
            while (!_disposed)
            {
                var count = _terminal.Read(buffer, 50);
                for (var i = 0; i < count; i++)
                {
                    if (buffer[i] == 0xE1) frame.Clear();
                    frame.Add(buffer[i]);
                    if (buffer[i] != 0xE2) continue;
                    if (frame[0] == 0xE1) Answer(Unescape(frame));
                    frame.Clear();
                }
            }
        }

        private static byte[] Unescape(List<byte> escaped)
        {
            var raw = new List<byte>(escaped.Count);
            for (var i = 0; i < escaped.Count; i++)
            {
                if (escaped[i] != 0xE4)
                {
                    raw.Add(escaped[i]);
                    continue;
                }
                if (++i == escaped.Count) return null;
                switch (escaped[i])
                {
                    case 0x00: raw.Add(0xE4); break;
                    case 0x02: raw.Add(0xE1); break;
                    case 0x03: raw.Add(0xE2); break;
                    default: return null;
                }
            }
            return raw.ToArray();
        }

        private void Answer(byte[] frame)
        {
            if (frame == null || frame.Length < 3 || _silent) return;
            var code = frame[1];
            var length = code == 0x20 ? 6 : code == 0x40 || (code >= 0x60 && code <= 0x6F) ? 8 : 0;
            // Only SCPv08 is spoken: a frame of another length or with a wrong CRC (an SCPv07
            // frame) gets no answer.
            if (frame.Length != length || !Crc8.Check(frame[1..^1])) return;
            var index = frame[2];
            var number = frame[^3];
            // While streaming, only Stopmnt is answered.
            if (_streaming && code != Stopmnt) return;
            switch (code)
            {
                case 0x20:
                    Send(0x30, index, (byte)(Values[index] >> 8), (byte)Values[index], number);
                    break;
                case 0x40:
                    if (ReadOnly[index])
                    {
                        Send(0x51, index, number);
                        break;
                    }
                    Values[index] = (ushort)(frame[3] << 8 | frame[4]);
                    Send(0x50, index, number);
                    break;
                default:
                    Execute(new ReceivedCommand(code, frame[2], frame[3], frame[4]), number);
                    break;
            }
        }

        private void Execute(ReceivedCommand command, byte number)
        {
            lock (_commands) _commands.Add(command);
            var state = CommandStates[command.Code];
            Send(0x70, state, number);
            if (state == 3) return;
            switch (command.Code)
            {
                case Startmnt when Values[OscmodIndex] == 1:
                    var frequency = SyncFrequency(command.P0);
                    StartStream(() => StreamSynchronously(frequency));
                    break;
                case Startmnt:
                    _armed = true;
                    FireRecorder();
                    break;
                case Stopmnt:
                    _armed = false;
                    StopStream();
                    break;
                case Start:
                    _motion = true;
                    FireRecorder();
                    break;
                case Stop:
                    _motion = false;
                    break;
            }
        }

        /// <summary>
        /// Frames INS and data with the CRC-8, escapes the service bytes and writes the frame.
        /// </summary>
        private void Send(params byte[] body)
        {
            var frame = new List<byte>(2 * body.Length + 4) { 0xE1 };
            foreach (var b in body.Append(Crc8.ComputeChecksum(body)))
            {
                switch (b)
                {
                    case 0xE1: frame.AddRange(new byte[] { 0xE4, 0x02 }); break;
                    case 0xE2: frame.AddRange(new byte[] { 0xE4, 0x03 }); break;
                    case 0xE4: frame.AddRange(new byte[] { 0xE4, 0x00 }); break;
                    default: frame.Add(b); break;
                }
            }
            frame.Add(0xE2);
            lock (_writeLock) _terminal.Write(frame.ToArray(), () => _disposed || _silent);
        }

        #endregion

        #region Data transfer

        private void StartStream(Action stream)
        {
            StopStream();
            _stopStream = false;
            _streaming = true;
            _stream = new Thread(() =>
            {
                stream();
                _streaming = false;
            }) { IsBackground = true, Name = "Drive stand-in stream" };
            _stream.Start();
        }

        private void StopStream()
        {
            _stopStream = true;
            _stream?.Join();
            _stream = null;
        }

        private bool StreamStops => _stopStream || _silent || _disposed;

        private void SendSample(byte d0, byte d1, double value)
        {
            var raw = (short)Math.Round(value);
            Send(0x10, d0, d1, (byte)(raw >> 8), (byte)raw);
        }

        /// <summary>
        /// The chirp that drives the model, sweeping from 0 to a tenth of the sampling frequency
        /// over 2048 samples, then again.
        /// </summary>
        private double Chirp(long sample)
        {
            var n = sample % RecorderPoints;
            return Amplitude * Math.Sin(Math.PI * 0.1 * n * n / RecorderPoints);
        }

        private double Lag(double previous, double input) => previous + (input - previous) / (1 + LagSamples);

        /// <summary>
        /// One frame per sample: channel 1 the chirp, channel 2 its first-order lag.
        /// </summary>
        private void StreamSynchronously(double frequency)
        {
            var watch = Stopwatch.StartNew();
            var output = 0.0;
            for (long sample = 0; !StreamStops; Thread.Sleep(1))
            {
                for (var due = (long)(watch.Elapsed.TotalSeconds * frequency); sample < due && !StreamStops; sample++)
                {
                    var input = Chirp(sample);
                    output = Lag(output, input);
                    var raw = (short)Math.Round(input);
                    SendSample((byte)(raw >> 8), (byte)raw, output);
                }
            }
        }

        /// <summary>
        /// The armed recorder triggers when the functional generator runs, or at once for the
        /// trigger types that need no generator (TRGTYP other than 1 and 4); an edge trigger only
        /// when its edge occurs.
        /// </summary>
        private void FireRecorder()
        {
            var type = Values[TrgtypIndex];
            if (!_armed || (!_motion && (type == 1 || type == 4)) || (!EdgeOccurs && (type == 1 || type == 2))) return;
            _armed = false;
            StartStream(Record);
        }

        /// <summary>
        /// 4 channels x 2048 samples, channel by channel in ascending ticks: channel 1 the chirp,
        /// starting at the trigger sample TRGPOS (reported in OSCTRG), each further channel a
        /// first-order lag of the one before delayed by DelaySamples.
        /// </summary>
        private void Record()
        {
            var trigger = Math.Min(Values[TrgposIndex], (ushort)(RecorderPoints - 1));
            Values[OsctrgIndex] = trigger;
            var channel = new double[RecorderPoints];
            for (var tick = trigger; tick < RecorderPoints; tick++) channel[tick] = Chirp(tick - trigger);
            for (var number = 0; number < 4; number++)
            {
                if (number > 0)
                {
                    var output = 0.0;
                    var lagged = channel.Select(input => output = Lag(output, input)).ToArray();
                    channel = Enumerable.Range(0, RecorderPoints).Select(tick => tick < DelaySamples ? 0 : lagged[tick - DelaySamples]).ToArray();
                }
                for (var tick = 0; tick < RecorderPoints; tick++)
                {
                    if (StreamStops) return;
                    SendSample((byte)((number + 1) << 5 | tick >> 8), (byte)tick, channel[tick]);
                }
            }
        }

        #endregion

        public void Dispose()
        {
            _disposed = true;
            StopStream();
            _reader.Join();
            _terminal.Dispose();
        }
    }
}
