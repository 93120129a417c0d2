using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using ClosedXML.Excel;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Oscillography;
using QuataTix.Models.BusinessLogic.Oscillography.Triggers;
using QuataTix.Models.DTO;
using QuataTix.Models.POCO;
using Xunit;

namespace QuataTix.Tests
{
    public class OscillogramRuleTests
    {
        private static string TempFile(string extension) => Path.Combine(Path.GetTempPath(), "QuataTix" + Guid.NewGuid().ToString("N") + extension);

        private static IncomingData Frame(int tick, int channel, int value) =>
            new IncomingData(tick, channel, BitConverter.GetBytes((ushort)value));

        [Fact]
        public void DataAnalyzer_MakesEachRecordedChannel2048SamplesInTickOrder()
        {
            // The recorder's frames, channels interleaved: channel 0 complete but for tick 3, whose
            // frame comes with a corrupt tick 900, and one frame past the window; channel 1 starts
            // at tick 3, which is moved to tick 0, and stops after tick 999; channel 2 lost ticks
            // 10..19; channel 3 sent nothing.
            var frames = new List<IncomingData>();
            for (var tick = 0; tick < 2048; tick++)
            {
                frames.Add(Frame(tick == 3 ? 900 : tick, 0, tick));
                if (tick >= 3 && tick < 1000)
                    frames.Add(Frame(tick, 1, 5000 + tick));
                if (tick < 10 || tick >= 20)
                    frames.Add(Frame(tick, 2, 2 * tick));
            }
            frames.Add(Frame(2050, 0, 1));

            var channels = DataAnalyzer.GetValidNonScaledPoints(frames.ToArray());

            // A gap repeats the value before it; the samples after the last one are zero.
            var expected = new Func<int, int>[] { i => i == 3 ? 2 : i, i => i < 1000 ? 5000 + Math.Max(i, 3) : 0, i => i >= 10 && i < 20 ? 18 : 2 * i };
            for (var channel = 0; channel < 3; channel++)
            {
                Assert.Equal(2048, channels[channel].Length);
                for (var i = 0; i < 2048; i++)
                {
                    Assert.Equal(i, channels[channel][i].AsyncTick);
                    Assert.Equal(channel, channels[channel][i].AsyncChannel);
                    Assert.Equal(expected[channel](i), BitConverter.ToUInt16(channels[channel][i].AsyncValue, 0));
                }
            }
            Assert.Empty(channels[3]);
        }

        [Fact]
        public async Task AsyncOscillogram_BuildsChannelsBitSeriesAndTheResponseBetweenTwoChannels()
        {
            // 2048 samples at 10 kHz: channel 0 is 2·cos at bin 64 (312.5 Hz), channel 1 the same
            // tone halved and 60° late, channel 2 a logic word counting 0..7.
            var rate = new SamplingRate { Frequency = 10000, AsyncCode = 2 };
            var signals = new ObservableCollection<OscilloscopeSignal>(new[] { 1, 2, 7, 3 }
                .Select(indexSW => new OscilloscopeSignal { IndexSW = indexSW, IsLogic = indexSW == 7 }));
            Func<int, double>[] values =
            {
                i => 2 * Math.Cos(2 * Math.PI * 64 * i / 2048), i => Math.Cos(2 * Math.PI * 64 * i / 2048 - Math.PI / 3),
                i => i % 8, i => 0
            };
            var data = new AsyncOscillogramData
            {
                SamplingRate = 2,
                ChannelSignals = new List<int> { 1, 2, 7, 3 },
                SeriesNames = new List<string> { "IN", "OUT", "DIN", "Z" },
                ChannelsData = values.Select(value => Enumerable.Range(0, 2048)
                    .Select(i => new DataPoint { Time = i / rate.Frequency, Value = value(i) }).ToArray()).ToArray()
            };

            var oscillogram = new AsyncOscillogram(data, new[] { new SamplingRate { AsyncCode = 1 }, rate }, signals);

            Assert.Same(rate, oscillogram.SelectedSamplingRate);
            for (var channel = 0; channel < 4; channel++)
            {
                Assert.Equal(data.SeriesNames[channel], oscillogram.ChannelsData[channel].SeriesName);
                Assert.Equal(data.ChannelsData[channel].Select(p => p.Value), oscillogram.ChannelsData[channel].YValues);
                Assert.Equal(data.ChannelsData[channel].Select(p => p.Time), oscillogram.ChannelsData[channel].XValues);
            }
            // Only the logic channel is split, into one 0/1 series per bit.
            Assert.True(oscillogram.HaveLogicSignals);
            for (var bit = 0; bit < 16; bit++)
                Assert.Equal(Enumerable.Range(0, 2048).Select(i => (byte)((i % 8 >> bit) & 1)), oscillogram.LogicSignals[2][bit].YValues);
            Assert.Equal(0, oscillogram.LogicSignals[0][0].Count);

            oscillogram.SelectedInputSignal = 0;
            oscillogram.SelectedOutputSignal = 1;

            Assert.Equal(1024, oscillogram.BodeMagnitude.Count);
            Assert.Equal(312.5, oscillogram.BodeMagnitude.XValues[64], 9);
            Assert.Equal(20 * Math.Log10(0.5), oscillogram.BodeMagnitude.YValues[64], 6);
            Assert.Equal(-60, oscillogram.BodePhase.YValues[64], 6);

            // One channel in and out has a spectrum and no phase: its export has no phase column.
            oscillogram.SelectedOutputSignal = 0;
            var file = TempFile(".xlsx");
            try
            {
                await oscillogram.SaveResponses(FileType.Excel, file);
                using var workbook = new XLWorkbook(file);
                var sheet = workbook.Worksheet("IN-IN");
                Assert.Equal(1025, sheet.LastRowUsed().RowNumber());
                Assert.Single(sheet.Column(3).CellsUsed());
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public async Task SyncOscillogram_TakesTheResponseOfTheChosenSlice()
        {
            // Two channels at 1 kHz; the tone repeats every 16 samples, so a 256-sample slice from
            // sample 100 holds it in bin 16 (62.5 Hz), and channel 1 is a quarter of it.
            var rate = new SamplingRate { SyncCode = 4 };
            var data = new SyncOscillogramData
            {
                MonitoredFrequency = 4,
                SeriesNames = new List<string> { "IN", "OUT" },
                ChannelsData = new[] { 1.0, 0.25 }.Select(gain => Enumerable.Range(0, 1024)
                    .Select(i => new DataPoint { Time = i * 0.001, Value = gain * Math.Sin(2 * Math.PI * i / 16) }).ToArray()).ToArray()
            };

            var oscillogram = new SyncOscillogram(data, new[] { new SamplingRate { SyncCode = 1 }, rate });
            Assert.Same(rate, oscillogram.SelectedMonitoredFrequency);
            Assert.Equal(new[] { "IN", "OUT" }, oscillogram.ChannelsData.Select(series => series.SeriesName));
            Assert.Equal(data.ChannelsData[1].Select(p => p.Value), oscillogram.ChannelsData[1].YValues);

            oscillogram.SelectedInputSignal = 0;
            oscillogram.SelectedOutputSignal = 1;
            oscillogram.UpdateResponses(100, 256);
            Assert.Equal(128, oscillogram.BodeMagnitude.Count);
            Assert.Equal(62.5, oscillogram.BodeMagnitude.XValues[16], 9);
            Assert.Equal(20 * Math.Log10(0.25), oscillogram.BodeMagnitude.YValues[16], 6);

            // One channel alone gives its one-sided spectrum: the tone's amplitude in its bin.
            oscillogram.SelectedOutputSignal = 0;
            oscillogram.UpdateResponses(100, 256);
            Assert.Equal(1, oscillogram.BodeMagnitude.YValues[16], 9);

            // Saved with a sync code no rate has, the sheet names 0 Hz; a failed save reaches the
            // caller.
            var unknownRate = new SyncOscillogram(data, new[] { new SamplingRate { SyncCode = 1 } });
            var file = TempFile(".xlsx");
            try
            {
                await unknownRate.Save(FileType.Excel, file);
                using (var workbook = new XLWorkbook(file))
                    Assert.Equal(1025, workbook.Worksheet("IN-OUT-0Hz").LastRowUsed().RowNumber());
                await Assert.ThrowsAsync<DirectoryNotFoundException>(() => unknownRate.Save(FileType.Binary, Path.Combine(TempFile(""), "x.bmo")));
                await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => unknownRate.SaveResponses(FileType.Binary, file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void RecordedTrigger_FindsItsSourceAgainAndNamesItsLevelInTheSourceUnit()
        {
            // The trigger is saved with the oscillogram by the IndexSW of its source; the level is
            // in drive steps (100 · 0.5 = 50 rpm), a logic source's level is a bit number.
            OscilloscopeSignal Signal(int indexSW, string name, bool isLogic) => new OscilloscopeSignal
            {
                IndexSW = indexSW, Scale = 0.5, IsLogic = isLogic, ShortNameEng = name, ShortNameRus = name, ShortNameZho = name,
                Unit = new Unit { NameEng = "rpm", NameRus = "rpm", NameZho = "rpm" }
            };
            var signals = new[] { Signal(5, "Speed", false), Signal(7, "DIN", true) };
            var logicSignals = new[] { 2, 3 }.Select(bit => new LogicOscilloscopeSignal
                { IndexSW = 7, BitNumber = bit, ShortNameEng = "DIN" + bit, ShortNameRus = "DIN" + bit, ShortNameZho = "DIN" + bit }).ToArray();
            Trigger Recorded(int type, OscilloscopeSignal source, int level, uint real) => new Trigger(new TriggerData(new Trigger
            {
                TriggerType = type, TriggerLevel = level, TriggerPosition = 512, RealTriggerPosition = real,
                TriggerSource = new TriggerSource { Source = source, Value = 2 }
            }), signals);

            var rising = Recorded(1, signals[0], 100, 530);
            Assert.Same(signals[0], rising.TriggerSource.Source);
            Assert.Equal(2, rising.TriggerSource.Value);
            Assert.Equal("Rising edge of Speed at 50 rpm, position 512", rising.GetName(logicSignals));
            Assert.True(rising.NeedToVisualize);

            var falling = Recorded(2, signals[1], 3, 2047);
            Assert.Equal("Falling edge of DIN3, position 512", falling.GetName(logicSignals));
            // A position at either end of the buffer is not marked, nor any trigger but an edge.
            Assert.False(falling.NeedToVisualize);
            Assert.False(Recorded(3, signals[0], 0, 530).NeedToVisualize);

            // A source that is no longer among the signals still names a trigger that needs none.
            Assert.Equal("No trigger", Recorded(0, Signal(9, "Gone", false), 0, 530).GetName(logicSignals));
        }

        // The drive, as far as the synchronizer asks it: online, and every read succeeds.
        public class StatusDrive : DispatchProxy
        {
            public Parameter[] Parameters;
            public Status[] Statuses;

            protected override object Invoke(MethodInfo method, object[] args) => method.Name switch
            {
                "get_Parameters" => Parameters,
                "get_Statuses" => Statuses,
                "get_IsOnline" or "SyncParameter" => true,
                _ => method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null
            };
        }

        [Fact]
        public void StatusSynchronizer_SetsEachStatusFromItsBitOfTheParameterWithItsIndex()
        {
            // 0x8005 sets bits 0, 2 and 15; the signed -2 (0xFFFE) all bits but 0.
            var drive = DispatchProxy.Create<IDrive, StatusDrive>();
            var fake = (StatusDrive)(object)drive;
            fake.Parameters = new[]
            {
                new Parameter { IndexSW = 0x30, MaxValue = 65535, Value = 0x8005 },
                new Parameter { IndexSW = 0x31, MinValue = -32768, MaxValue = 32767, Value = -2 }
            };
            var bits = new[] { (0x30, 0), (0x30, 1), (0x30, 2), (0x30, 15), (0x31, 0), (0x31, 1), (0x31, 15), (0x32, 0) };
            fake.Statuses = bits.Select(b => new Status { IndexSW = (byte)b.Item1, BitNumber = b.Item2, Value = b.Item1 == 0x32 }).ToArray();

            var synchronizer = new StatusSynchronizer(drive);
            using var synchronized = new ManualResetEventSlim();
            synchronizer.Synchronized += synchronized.Set;
            synchronizer.Start();
            Assert.True(synchronized.Wait(TimeSpan.FromSeconds(5)));
            synchronizer.Stop();

            // A status whose word no parameter holds keeps its value.
            Assert.Equal(new[] { true, false, true, true, false, true, true, true }, fake.Statuses.Select(s => s.Value));
        }
    }
}
