using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Threading.Tasks;
using Abt.Controls.SciChart.Model.DataSeries;
using ClosedXML.Excel;
using DriveStandIn;
using QuataTix.Models.BusinessLogic.Communication;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.BusinessLogic.Helpers;
using QuataTix.Models.BusinessLogic.Oscillography;
using QuataTix.Models.BusinessLogic.Testing;
using QuataTix.Models.BusinessLogic.Testing.Result;
using QuataTix.Models.DTO;
using QuataTix.Models.POCO;
using QuataTix.ViewModels.Dialogs;
using WPFLocalizeExtension.Extensions;
using Xunit;
using DataReceivedEventArgs = QuataTix.Events.DataReceivedEventArgs;
using static QuataTix.Tests.OscilloscopeJobFixture;

namespace QuataTix.Tests
{
    /// <summary>
    /// The oscilloscope, test and configuration jobs against the drive stand-in, through the model
    /// classes as the program joins them.
    /// </summary>
    [Collection("Database")]
    public sealed class OscilloscopeJobTests : IClassFixture<OscilloscopeJobFixture>, IDisposable
    {
        private const byte Startmnt = 0x63, Stopmnt = 0x64, Start = 0x60, Stop = 0x61, Enable = 0x6D, Disable = 0x6E, Calccg = 0x68, Calcpara = 0x69;

        /// <summary>
        /// Shared by every test of the class, so parameter writes made here persist into later
        /// tests.
        /// </summary>
        private readonly OscilloscopeJobFixture _f;
        private readonly Drive _drive;
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets a distinct folder; the "N"
        /// format gives 32 hex digits without hyphens.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "QuataTixJobs" + Guid.NewGuid().ToString("N"));

        public OscilloscopeJobTests(OscilloscopeJobFixture fixture)
        {
            _f = fixture;
            _drive = fixture.Drive;
            Directory.CreateDirectory(_folder);
        }

        /// <summary>
        /// Recursive delete, so every file a test saved goes with the folder.
        /// </summary>
        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>
        /// Inside this class, File(...) resolves to this method and returns a path in the test's
        /// folder.
        /// </summary>
        private string File(string name) => Path.Combine(_folder, name);

        private ushort Value(string abbreviation) => _f.StandIn.Values[_f.Index(abbreviation)];

        /// <summary>
        /// Tests read Commands.Count before acting and pass it here, so Skip leaves only the codes
        /// sent since then.
        /// </summary>
        private byte[] CommandsSince(int count) => _f.StandIn.Commands.Skip(count).Select(c => c.Code).ToArray();

        /// <summary>
        /// Each sample of a channel is the stand-in's first-order lag of the channel before,
        /// delayed by the given samples, in raw units (rounding allowed).
        /// </summary>
        private void AssertLag(IReadOnlyList<double> input, IReadOnlyList<double> output, int delay)
        {
            // Checks y[n] = y[n-1] + (x[n-delay] - y[n-1]) / (1 + lag); e.g. lag 4, y[n-1] = 0, x
            // = 100 gives 20. Starting at delay + 1 keeps n - delay at 1 or above, and ±1.5
            // absorbs rounding of raw values.
            var lag = _f.StandIn.LagSamples;
            for (var n = delay + 1; n < output.Count; n++)
                Assert.InRange(output[n] - (output[n - 1] + (input[n - delay] - output[n - 1]) / (1 + lag)), -1.5, 1.5);
        }

        /// <summary>
        /// The -3 dB frequency of the stand-in's lag at the sampling frequency.
        /// </summary>
        private double Bandwidth(double frequency) => frequency * Math.Acos(1 - 1 / (2 * _f.StandIn.LagSamples * (1 + _f.StandIn.LagSamples))) / (2 * Math.PI);

        /// <summary>
        /// Follows the sync path end to end: stream, record, save in three formats, reopen, and
        /// refuse a foreign binary file.
        /// </summary>
        [Fact]
        public void SyncOscilloscope_StreamsTwoChannelsIntoAnOscillogram_SavedAsMatXlsxAndBmoAndReopened()
        {
            // Single throws unless exactly one sync rate has code 1; the later time and packet
            // checks show its Frequency is 1000.
            var rate = _f.Db.SamplingRates.Local.Single(r => r.IsSync && r.SyncCode == 1);
            // Signals 7 and 8 are the ones later named NsetPI and NactAF.
            var signals = new[] { 7, 8 }.Select(i => _f.Db.OscilloscopeSignals.Local.Single(s => s.IndexSW == i)).ToArray();
            var commands = _f.StandIn.Commands.Count;

            // SyncOscilloscopeViewModel (not in the build: it waits on its view) starts, draws the
            // packets (DrawData, FillChannelValues) and ends the transfer after 500 ms of silence
            // (OnLastDataReceived, PreSave) as follows.
            var oscillogram = new SyncOscillogram { SelectedMonitoredFrequency = rate };
            // Each series is named by its signal's abbreviation; these names become SignalNames,
            // the MAT keys and the Excel headers.
            for (var channel = 0; channel < 2; channel++)
                oscillogram.ChannelsData[channel] = new XyDataSeries<double, double> { SeriesName = signals[channel].Abbreviation };
            // The list also serves as the lock object shared by the handler and the polling below.
            var packetSizes = new List<int>();
            // Restarted on every packet, so it measures the time since the last packet arrived.
            var silence = Stopwatch.StartNew();
            void Draw(object sender, DataReceivedEventArgs e)
            {
                // DataReceived can fire on another thread while the test thread polls Count and
                // the stopwatch, so both sides take this lock.
                lock (packetSizes)
                {
                    packetSizes.Add(e.Data.Length);
                    // Time in seconds is DataIndex / Frequency; at 1000 Hz index 250 becomes 0.25
                    // s.
                    var x = e.Data.Select(d => d.DataIndex / rate.Frequency).ToArray();
                    // Each channel's raw SyncValues entry is converted by that channel's own
                    // signal through RecalculateValue.
                    for (var channel = 0; channel < 2; channel++)
                        oscillogram.ChannelsData[channel].Append(x, e.Data.Select(d => signals[channel].RecalculateValue(d.SyncValues[channel])).ToArray());
                    silence.Restart();
                }
            }
            // Subscribed before monitoring starts so no packet is missed, and removed in finally
            // so the shared drive keeps no handler for later tests.
            _drive.DataReceived += Draw;
            try
            {
                // Frequency / 20 gives 50 samples per packet at 1000 Hz, which the check on packet
                // sizes relies on.
                _drive.DataPacketSize = (int)(rate.Frequency / 20);
                // Writing OSCMOD 1 is what switches the model into Sync mode, as the next
                // assertion confirms.
                Assert.True(_drive.SetParameterValue("OSCMOD", 1m));
                Assert.Equal(OscilloscopeMode.Sync, _drive.OscilloscopeMode);
                Assert.Equal(CommandExecutionState.HasBeenExecuted, _drive.StartMonitoring((byte)rate.SyncCode, 7, 8));
                // 600 samples is 0.6 s of signal at 1000 Hz.
                WaitFor(() => oscillogram.ChannelsData[0].Count >= 600, 20);
                Assert.Equal(CommandExecutionState.HasBeenExecuted, _drive.StopMonitoring());
                // Packets may still arrive after the stop; 500 ms without one marks the end of the
                // transfer.
                WaitFor(() => { lock (packetSizes) return silence.ElapsedMilliseconds > 500; }, 20);
            }
            finally
            {
                _drive.DataReceived -= Draw;
            }
            _drive.IsDataTransfer = false;
            oscillogram.FlushResponses();
            // Parameter values are snapshotted after the transfer, ordered by IndexBS;
            // ToDictionary throws if two parameters share an abbreviation.
            oscillogram.PostReceiveParametersValues = _drive.Parameters.OrderBy(p => p.IndexBS, new IndexBSComparer()).ToDictionary(p => p.Abbreviation, p => p.Value);
            // MonitoredFrequency stores the SyncCode, not the frequency; reopening maps the code
            // back to a rate object.
            oscillogram.Data = new SyncOscillogramData
            {
                ChannelSignals = signals.Select(s => s.IndexSW).ToList(),
                MonitoredFrequency = rate.SyncCode,
                ChannelsData = oscillogram.GetPoints(),
                SeriesNames = oscillogram.SignalNames.ToList(),
                PostReceiveParametersValues = oscillogram.PostReceiveParametersValues
            };

            // Exactly two commands were sent, and the stop carries zero arguments.
            Assert.Equal(new[] { new ReceivedCommand(Startmnt, 1, 7, 8), new ReceivedCommand(Stopmnt, 0, 0, 0) }, _f.StandIn.Commands.Skip(commands));
            Assert.Equal(1, Value("OSCMOD"));
            // Every packet holds the configured 50 samples.
            Assert.All(packetSizes, size => Assert.Equal(50, size));
            var time = oscillogram.ChannelsData[0].XValues.ToArray();
            var input = oscillogram.ChannelsData[0].YValues.ToArray();
            var output = oscillogram.ChannelsData[1].YValues.ToArray();
            // Samples are consecutive with no gaps: 0, 0.001, 0.002 s and so on.
            Assert.Equal(Enumerable.Range(0, time.Length).Select(i => i / 1000.0), time);
            Assert.InRange(input.Max(), 0.99 * _f.StandIn.Amplitude, _f.StandIn.Amplitude);
            Assert.InRange(input.Min(), -_f.StandIn.Amplitude, -0.99 * _f.StandIn.Amplitude);
            // Sync channels come out without dead time, hence delay 0.
            AssertLag(input, output, 0);

            oscillogram.Save(FileType.Matlab, File("sync.mat"));
            oscillogram.Save(FileType.Excel, File("sync.xlsx"));
            oscillogram.Save(FileType.Binary, File("sync.bmo"));

            // MAT keys come out in order: Time first, then the series names.
            var mat = ReadWhenWritten(File("sync.mat"), ReadMat);
            Assert.Equal(new[] { "Time", "NsetPI", "NactAF" }, mat.Keys);
            Assert.Equal(time, mat["Time"]);
            Assert.Equal(input, mat["NsetPI"]);
            Assert.Equal(output, mat["NactAF"]);

            using (var workbook = ReadWhenWritten(File("sync.xlsx"), f => new XLWorkbook(f)))
            {
                // The data sheet is named by the series names joined with "-" and the rate, here
                // "1000Hz".
                var sheet = workbook.Worksheet("NsetPI-NactAF-1000Hz");
                Assert.Equal(("NsetPI", "NactAF"), (sheet.Cell(1, 2).GetString(), sheet.Cell(1, 3).GetString()));
                // One header row plus one row per sample.
                Assert.Equal(time.Length + 1, sheet.LastRowUsed().RowNumber());
                // Values are compared as invariant-culture strings; column 3 holds the second
                // channel.
                Assert.Equal(output[^1].ToInvariantString(), sheet.Cell(time.Length + 1, 3).GetString());
                Assert.Contains(workbook.Worksheet("Parameters").RowsUsed(), row => row.Cell(1).GetString() == "OSCMOD" && row.Cell(2).GetString() == "1");
            }

            // QuataTixViewModel.OpenOscillogramFromFile reads the file with the oscillogram binder,
            // and ActivateOscillogram hands it to SyncOscillogramReaderViewModel.Initialize, which
            // builds the oscillogram with the sampling rates, highest first.
            var data = ReadOscillogram(File("sync.bmo"));
            // The rates are passed highest first; Assert.Same shows the reopened oscillogram picks
            // the very instance the recording used.
            var reopened = new SyncOscillogram(Assert.IsType<SyncOscillogramData>(data), _f.Db.SamplingRates.Local.OrderByDescending(s => s.Frequency).ToList());
            Assert.Same(rate, reopened.SelectedMonitoredFrequency);
            Assert.Equal(new[] { "NsetPI", "NactAF" }, reopened.SignalNames);
            Assert.Equal(time, reopened.ChannelsData[1].XValues);
            Assert.Equal(input, reopened.ChannelsData[0].YValues);
            Assert.Equal(output, reopened.ChannelsData[1].YValues);
            Assert.Equal(1m, reopened.PostReceiveParametersValues["OSCMOD"]);

            // A file that holds anything but an oscillogram is refused.
#pragma warning disable SYSLIB0011
            using (var other = new FileStream(File("other.bmo"), FileMode.Create))
                new BinaryFormatter().Serialize(other, new Version(1, 2));
#pragma warning restore SYSLIB0011
            // The binder refuses the Version type, and the failure surfaces as a
            // SerializationException.
            Assert.Throws<SerializationException>(() => ReadOscillogram(File("other.bmo")));
        }

        /// <summary>
        /// Reads an oscillogram file as QuataTixViewModel.OpenOscillogramFromFile reads it.
        /// </summary>
        private static OscillogramData ReadOscillogram(string file) => ReadWhenWritten(file, f =>
        {
            // For a type the binder lets through that is not OscillogramData, the "as" below
            // yields null rather than throwing.
            using var fs = new FileStream(f, FileMode.Open);
#pragma warning disable SYSLIB0011
            return new BinaryFormatter { Binder = new OscillogramBinder() }.Deserialize(fs) as OscillogramData;
#pragma warning restore SYSLIB0011
        });

        /// <summary>
        /// Records one triggered four-channel oscillogram, checks its lag chain and Bode response,
        /// then saves and reopens it.
        /// </summary>
        [Fact]
        public async Task InternalOscilloscope_RecordsFourChannelsFromTheTrigger_WithItsBode_SavedAsXlsxAndMat()
        {
            // As AsyncOscilloscopeViewModel and TriggerSelectionViewModel write the settings: 500 Hz,
            // four signals, rising edge of channel 1 (with the generator) at sample 512.
            foreach (var (abbreviation, value) in new[] { ("RCFREQ", 2m), ("CH1SEL", 7m), ("CH2SEL", 8m), ("CH3SEL", 3m), ("CH4SEL", 4m), ("TRGTYP", 1m), ("TRGSRC", 1m), ("TRGLEV", 100m), ("TRGPOS", 512m) })
                Assert.True(_drive.SetParameterValue(abbreviation, value));
            // Counted after the settings writes so that only the recording's commands are
            // compared.
            var commands = _f.StandIn.Commands.Count;

            // Single fails unless exactly one oscillogram came back.
            var data = Assert.Single(await _f.Oscilloscope.TakeOscillograms(1, CancellationToken.None));

            Assert.Equal(new[] { Startmnt, Enable, Start, Stop, Disable }, CommandsSince(commands));
            // The internal recording leaves OSCMOD at 0, unlike the sync path.
            Assert.Equal(0, Value("OSCMOD"));
            Assert.Equal(new[] { 7, 8, 3, 4 }, data.ChannelSignals);
            Assert.Equal(new[] { "NsetPI", "NactAF", "IsetPI", "IactAF" }, data.SeriesNames);
            // SamplingRate keeps the RCFREQ code 2, not the 500 Hz that the time axis uses.
            Assert.Equal(2, data.SamplingRate);
            Assert.Equal((1, 100, 1, 512u, 512u), (data.Trigger.TriggerType, data.Trigger.TriggerLevel, data.Trigger.TriggerChannelNumber, data.Trigger.TriggerPosition, data.Trigger.RealTriggerPosition));
            // 2048 samples per channel at 500 Hz span 4.096 s.
            Assert.All(data.ChannelsData, channel => Assert.Equal(Enumerable.Range(0, 2048).Select(i => i / 500.0), channel.Select(p => p.Time)));
            // Dividing by each signal's Scale returns raw units, which AssertLag's tolerance is
            // set in.
            var raw = data.ChannelsData.Select((channel, i) => channel.Select(p => p.Value / _f.Db.OscilloscopeSignals.Local.Single(s => s.IndexSW == data.ChannelSignals[i]).Scale).ToArray()).ToArray();
            // Before trigger position 512 the input channel holds only zeros.
            Assert.All(raw[0].Take(512), value => Assert.Equal(0, value));
            Assert.InRange(raw[0].Max(), 0.99 * _f.StandIn.Amplitude, _f.StandIn.Amplitude);
            // Each channel is the lag of the one before it with DelaySamples of dead time: 2 from
            // 1, 3 from 2, 4 from 3.
            for (var channel = 1; channel < 4; channel++) AssertLag(raw[channel - 1], raw[channel], _f.StandIn.DelaySamples);

            // The Bode of channel 2 over channel 1: -3 dB at the lag's corner, and there -45° and
            // the phase of the dead time.
            var oscillogram = new AsyncOscillogram(data, _f.Db.SamplingRates.Local, _f.Db.OscilloscopeSignals.Local.ToObservableCollection())
            {
                SelectedInputSignal = 0,
                SelectedOutputSignal = 1,
                IsChirp = true
            };
            // Bandwidth solves |a/(1-(1-a)z^-1)|² = 1/2 with a = 1/(1+L), giving cos ω = 1 -
            // 1/(2L(1+L)); with L = 1 at 1000 Hz that is acos(0.75) · 1000 / 2π ≈ 115 Hz.
            // FindIndex returns -1 if no Bode point reaches it.
            var corner = oscillogram.BodeMagnitude.XValues.ToList().FindIndex(f => f >= Bandwidth(500));
            // Dead time adds -360 · f · D / fs degrees; e.g. f = 50 Hz, D = 2, fs = 500 gives
            // -72°.
            var deadTime = -360 * oscillogram.BodePhase.XValues[corner] * _f.StandIn.DelaySamples / 500;
            Assert.InRange(oscillogram.BodeMagnitude.YValues[corner], -3.5, -2.5);
            Assert.InRange(oscillogram.BodePhase.YValues[corner], -45 + deadTime - 5, -45 + deadTime + 5);

            oscillogram.Save(FileType.Excel, File("async.xlsx"));
            // Writes the response data; the keys read back include BodePhase and OutputSignal.
            oscillogram.SaveResponses(FileType.Matlab, File("response.mat"));
            oscillogram.Save(FileType.Binary, File("async.bmo"));
            using (var workbook = ReadWhenWritten(File("async.xlsx"), f => new XLWorkbook(f)))
            {
                var sheet = workbook.Worksheet("NsetPI-NactAF-IsetPI-IactAF");
                // 2048 samples plus the header row; column 5 holds the fourth channel after the
                // time column.
                Assert.Equal(2049, sheet.LastRowUsed().RowNumber());
                Assert.Equal(data.ChannelsData[3][2047].Value.ToInvariantString(), sheet.Cell(2049, 5).GetString());
                Assert.Contains(workbook.Worksheet("Parameters").RowsUsed(), row => row.Cell(1).GetString() == "TRGPOS" && row.Cell(2).GetString() == "512");
            }
            var response = ReadWhenWritten(File("response.mat"), ReadMat);
            Assert.Equal(oscillogram.BodePhase.YValues, response["BodePhase"]);
            Assert.Equal(data.ChannelsData[1].Select(p => p.Value), response["OutputSignal"]);
            var reopened = Assert.IsType<AsyncOscillogramData>(ReadOscillogram(File("async.bmo")));
            // The binary file keeps the rate code and the real trigger position.
            Assert.Equal((2, 512u), (reopened.SamplingRate, reopened.Trigger.RealTriggerPosition));
            Assert.Equal(data.ChannelsData[3].Select(p => p.Value), reopened.ChannelsData[3].Select(p => p.Value));
        }

        [Fact]
        public async Task InternalOscilloscope_CancelledWhileReceiving_EndsWithinARecordingsTime_EvenWithoutAnOscillogram()
        {
            // Channel 4 shows a signal the database lacks, so no oscillogram can be built from the
            // recording; the recording is cancelled as soon as it arrives.
            var (channel4, type) = (_drive.GetParameter("CH4SEL").Value, _drive.GetParameter("TRGTYP").Value);
            using var cancel = new CancellationTokenSource();
            // Cancels as soon as the drive reports that the data transfer has started.
            void Cancel() => cancel.Cancel();
            _drive.DataTransferStarted += Cancel;
            try
            {
                // CH4SEL 200 selects a signal the database lacks, so no oscillogram can be built
                // from the recording.
                foreach (var (abbreviation, value) in new[] { ("RCFREQ", 2m), ("CH4SEL", 200m), ("TRGTYP", 0m), ("TRGSRC", 1m) })
                    Assert.True(_drive.SetParameterValue(abbreviation, value));

                // The 14 s is passed to TakeOscillogram itself; the 40 s delay below only keeps
                // the test from hanging.
                var take = _f.Oscilloscope.TakeOscillogram(cancel.Token, TimeSpan.FromSeconds(14));
                Assert.Same(take, await Task.WhenAny(take, Task.Delay(TimeSpan.FromSeconds(40))));
                // A cancelled recording yields null instead of an oscillogram.
                Assert.Null(await take);
                // Across the whole log, the last command sent is the stop.
                Assert.Equal(Stopmnt, CommandsSince(0).Last());
            }
            finally
            {
                _drive.DataTransferStarted -= Cancel;
                Assert.True(_drive.SetParameterValue("CH4SEL", channel4));
                Assert.True(_drive.SetParameterValue("TRGTYP", type));
            }
        }

        /// <summary>
        /// Runs the speed test through TestManager and compares its bandwidth with the analytic
        /// value.
        /// </summary>
        [Fact]
        public async Task SpeedControllerTest_FindsTheBandwidthOfTheStandInsLag()
        {
            // TRGPOS and VRSFT are set first; VRSFT is checked afterwards to show the test leaves
            // it unchanged.
            Assert.True(_drive.SetParameterValue("TRGPOS", 0m));
            Assert.True(_drive.SetParameterValue("VRSFT", 5m));
            var commands = _f.StandIn.Commands.Count;
            var test = new SpeedControllerTest();

            // TestsViewModel.RunTest (not in the build: it waits on its view) runs it so.
            var result = Assert.IsType<FrequencyResponseResult>(await TestManager.Run(test));

            Assert.True(await test.Assert());
            // The settings the test wrote for its recording, read as raw registers.
            Assert.Equal((2, 4, 225, 300, 1, 7, 8, 4), (Value("OPMOD"), Value("IIT"), Value("IIP1V"), Value("IIP3V"), Value("RCFREQ"), Value("CH1SEL"), Value("CH2SEL"), Value("TRGTYP")));
            Assert.Equal(5, Value("VRSFT"));
            // Two Startmnt commands, one per recording the test makes.
            Assert.Equal(2, CommandsSince(commands).Count(c => c == Startmnt));
            // Allows -10% to +15% around the analytic bandwidth at 1000 Hz.
            Assert.InRange(result.Bandwidth, 0.9 * Bandwidth(1000), 1.15 * Bandwidth(1000));
            Assert.InRange(result.PhaseCrossover, result.Bandwidth, 100);
            Assert.Equal(("NsetPI", "NactAF"), (result.InputName, result.OutputName));
            Assert.Equal(result.Input, result.OscillogramData.ChannelsData[0].Select(p => p.Value));

            result.Save(File("speed.mat"));
            // Bandwidth is saved as a single-element array.
            Assert.Equal(result.Bandwidth, ReadMat(File("speed.mat"))["Bandwidth"].Single());
        }

        /// <summary>
        /// Runs every test in order and checks that each result has the expected type.
        /// </summary>
        [Fact]
        public async Task RunAll_GivesEveryTestItsResult_TheZSignalTestLeavesTrgposAsItFoundIt()
        {
            Assert.True(_drive.SetParameterValue("TRGPOS", 0m));

            // TestsViewModel.RunAllTests runs them so.
            await TestManager.RunAll();

            // The first test yields the encoder Z signal result; the other three are frequency
            // responses in the order IsetPI, NsetPI, PsetPI.
            Assert.IsType<EncoderZSignalTestResult>(TestManager.Tests[0].Result);
            Assert.Equal(new[] { "IsetPI", "NsetPI", "PsetPI" }, TestManager.Tests.Skip(1).Select(t => Assert.IsType<FrequencyResponseResult>(t.Result).InputName));
            // TRGPOS was set to 0 before the run and reads 0 again afterwards.
            Assert.Equal(0, Value("TRGPOS"));
        }

        [Fact]
        public async Task SpeedControllerTest_StoppedWhileRecording_IsCancelled()
        {
            var commands = _f.StandIn.Commands.Count;
            var run = TestManager.Run(new SpeedControllerTest());
            // The Enable command shows the recording is under way before Stop is called.
            WaitFor(() => CommandsSince(commands).Contains(Enable), 20);

            TestManager.Stop();

            // Stopping mid-recording yields a cancelled result instead of an exception.
            Assert.IsType<CanceledErrorTestResult>(await run);
            Assert.Equal(1, CommandsSince(commands).Count(c => c == Startmnt));
            // Only one recording started, and it ended with Stop and then Disable.
            Assert.Equal(new[] { Stop, Disable }, CommandsSince(commands).TakeLast(2));
        }

        [Fact]
        public async Task StressTest_PassesWhileNoFaultTriggers_FailsWithTheFaultsOscillogram()
        {
            // Confirms the safety warning so the test proceeds; the answer stays set on the shared
            // dialogs afterwards.
            _f.Dialogs.Answer = dialog => ((StressTestSafetyWarningViewModel)dialog).Confirm();
            try
            {
                // Without the edge no fault triggers, so the run passes.
                _f.StandIn.EdgeOccurs = false;
                var commands = _f.StandIn.Commands.Count;
                var pass = new StressTest();
                Assert.IsType<StressTestSuccessResult>(await TestManager.Run(pass));
                Assert.True(await pass.Assert());
                // A passing run sends Calccg first and Stopmnt last.
                Assert.Equal(new[] { Calccg, Startmnt, Enable, Start, Stop, Disable, Stopmnt }, CommandsSince(commands));

                _f.StandIn.EdgeOccurs = true;
                var fail = Assert.IsType<StressTestFailResult>(await TestManager.Run(new StressTest()));
                // The fault oscillogram records signals 3, 4, 8 and 65.
                Assert.Equal(new[] { 3, 4, 8, 65 }, fail.OscillogramData.ChannelSignals);
                Assert.Equal((1, 4, 512u), (fail.OscillogramData.Trigger.TriggerType, fail.OscillogramData.Trigger.TriggerChannelNumber, fail.OscillogramData.Trigger.RealTriggerPosition));
                // The second sample at 0.01 s means the recording runs at 100 Hz.
                Assert.Equal(0.01, fail.OscillogramData.ChannelsData[0][1].Time);
                Assert.Equal((2400, 10), (Value("IIP1V"), Value("RCFREQ")));

                fail.Save(File("stress.mat"));
                // Unlike the sync MAT file, Time comes last here, after the series names.
                Assert.Equal(new[] { "IsetPI", "IactAF", "NactAF", "DINW", "Time" }, ReadMat(File("stress.mat")).Keys);
            }
            finally
            {
                // Restored in finally so later tests see the edge again.
                _f.StandIn.EdgeOccurs = true;
            }
        }

        /// <summary>
        /// Writes a drive and motor choice through the dialog and takes back what the converter
        /// calculates.
        /// </summary>
        [Fact]
        public async Task MotorAndDriveConfiguration_WritesDtAndMt_AndTakesTheConvertersCalculation()
        {
            // The drive runs the hidden motor, which the dialog offers as the current one.
            _f.StandIn.Values[_f.Index("MT")] = 2;
            // Reading MT from the device is what switches the model's Motor to the hidden one.
            Assert.True(_drive.SyncParameter(_drive.GetParameter("MT"), Direction.FromDevice));
            Assert.Equal("Hidden motor", _drive.Motor.Type);
            // The dialog offers motors 1 and 2; the answer picks 1 and confirms.
            _f.Dialogs.Answer = dialog =>
            {
                var configuration = (MotorAndDriveConfigurationViewModel)dialog;
                Assert.Equal(new[] { 1, 2 }, configuration.Motors.Select(m => m.MT));
                configuration.SelectedMotor = configuration.Motors.First(m => m.MT == 1);
                configuration.Set();
            };
            // What the converter calculates on Calcpara.
            _f.StandIn.Values[_f.Index("ENCR")] = 5000;
            // Counted before the dialog, so the DT and MT writes do not appear as commands; only
            // Calcpara does.
            var commands = _f.StandIn.Commands.Count;

            // QuataTixViewModel.ShowMotorAndDriveConfiguration (not in the build) so.
            var config = await _f.Dialogs.ShowDialog(new MotorAndDriveConfigurationViewModel(_f.Db, _drive));
            await ConfigurationManager.SetConfiguration(_drive, _f.Dialogs, _f.Db, config);

            // Both registers now hold 1, and the model's types follow them.
            Assert.Equal((1, 1), (Value("DT"), Value("MT")));
            Assert.Equal(("Test converter", "Test motor"), (_drive.DriveType.Type, _drive.Motor.Type));
            Assert.Equal(new[] { Calcpara }, CommandsSince(commands));
            Assert.Equal(5000m, _drive.GetParameter("ENCR").Value);
            // The last two progress messages are compared in their localized form.
            Assert.Equal(new[] { "Progress_SetConfigTitle", "Box_ConfigurationSettedTitle" }.Select(k => k.GetLocalizedValue<string>()), _f.Dialogs.Progress.TakeLast(2));
        }

        /// <summary>
        /// A drive without parameters, that records what it is asked.
        /// </summary>
        public class BareDrive : DispatchProxy
        {
            /// <summary>
            /// Method names in call order, property getters included as "get_Name".
            /// </summary>
            public List<string> Calls { get; } = new List<string>();

            /// <summary>
            /// Every call on the proxied interface lands here, is recorded, and gets a default
            /// answer.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args)
            {
                Calls.Add(method.Name);
                // An empty parameter array, so no parameter lookup can succeed.
                if (method.Name == "get_Parameters") return new Parameter[0];
                // Value types get their default instance (false for bool, 0 for int); void and
                // reference types get null.
                return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            }
        }

        [Fact]
        public async Task Configuration_ThatCannotBeWritten_ClosesItsProgress_AndMonitoringResumes()
        {
            // The drive lacks the DT parameter the converter's value is written to; the error box
            // that follows has no WPF here.
            var drive = DispatchProxy.Create<IDrive, BareDrive>();
            // The proxy implements IDrive, so the cast to BareDrive must go through object.
            var calls = ((BareDrive)(object)drive).Calls;
            // Counted first, so that exactly one newly closed progress is checked.
            var closed = _f.Dialogs.ClosedImmediately;
            var config = new DriveConfiguration(_f.Db.DriveTypes.Local.First(), _f.Db.Motors.Local.First());
            await Assert.ThrowsAnyAsync<Exception>(() => ConfigurationManager.SetConfiguration(drive, _f.Dialogs, _f.Db, config));
            Assert.Equal(closed + 1, _f.Dialogs.ClosedImmediately);

            // A calculated parameter the drive lacks ends the write-back, and monitoring resumes.
            Assert.ThrowsAny<Exception>(() => ConfigurationManager.FullUpdateCalculatedParameters(drive, new List<ParameterBase> { new ParameterBase() }));
            // Monitoring is suspended and then resumed, in that order, even though the write-back
            // threw.
            Assert.Equal(new[] { nameof(IDrive.SuspendMonitoring), nameof(IDrive.ResumeMonitoring) }, calls.Where(c => c.EndsWith("Monitoring")));
        }

        /// <summary>
        /// Splits the serial number's digits into two 16-bit register writes.
        /// </summary>
        [Fact]
        public void SerialNumberDialog_WritesTheHighAndLowWords()
        {
            var changes = 0;
            void Count() => changes++;
            _drive.SerialNumberChanged += Count;
            try
            {
                // The digits 65538 = 1 · 65536 + 2 give SNH 1 and SNL 2.
                new SerialNumberSettingViewModel(_drive) { SerialNumber = "D000065538" }.Set();
            }
            finally
            {
                _drive.SerialNumberChanged -= Count;
            }

            Assert.Equal((1, 2), (Value("SNH"), Value("SNL")));
            // One change event per word written.
            Assert.Equal(2, changes);
            // A new dialog rebuilds the same text from the two registers.
            Assert.Equal("D000065538", new SerialNumberSettingViewModel(_drive).SerialNumber);
        }

        [Fact]
        public void OperationModeAndInstructionInterface_AreWrittenAsTheMainViewModelWritesThem()
        {
            // Counters for the events raised while the mode and instruction source change.
            int modeChanges = 0, instructionChanges = 0;
            void Mode() => modeChanges++;
            void Instruction() => instructionChanges++;
            _drive.OperationModeChanged += Mode;
            _drive.InstructionInterfaceChanged += Instruction;
            try
            {
                // QuataTixViewModel (not in the build) SetOperationMode, then ChangeInstruction to
                // an external instruction and SetDefaultOperationMode, then back to the PC.
                Assert.True(_drive.SetParameterValue("OPMOD", 1));
                // A single OPMOD write raises one mode event.
                Assert.Equal((1, 1), (Value("OPMOD"), modeChanges));

                // INST 2 selects an external instruction source.
                foreach (var (abbreviation, value) in new[] { ("MTMOD", 0), ("ENMOD", 0), ("INST", 2) })
                    Assert.True(_drive.SetParameterValue(abbreviation, value));
                // SetDefaultOperationMode writes OPMOD 3, which counts as the second mode change.
                _drive.SetDefaultOperationMode();
                Assert.Equal((0, 0, 2, 3), (Value("MTMOD"), Value("ENMOD"), Value("INST"), Value("OPMOD")));
                // Switching the instruction source raised one instruction event.
                Assert.Equal((2, 1), (modeChanges, instructionChanges));

                // INST 1 switches back to the PC.
                foreach (var (abbreviation, value) in new[] { ("MTMOD", 1), ("ENMOD", 1), ("INST", 1) })
                    Assert.True(_drive.SetParameterValue(abbreviation, value));
                _drive.SetDefaultOperationMode();
                Assert.Equal((1, 1, 1, 3), (Value("MTMOD"), Value("ENMOD"), Value("INST"), Value("OPMOD")));
                // OPMOD is already 3, so no further mode event follows, while the instruction
                // event count reaches 2.
                Assert.Equal((2, 2), (modeChanges, instructionChanges));
            }
            finally
            {
                // Unsubscribed so that the shared drive keeps no handlers for later tests.
                _drive.OperationModeChanged -= Mode;
                _drive.InstructionInterfaceChanged -= Instruction;
            }
        }
    }
}
