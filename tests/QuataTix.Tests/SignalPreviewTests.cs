using System.Linq;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Math;
using Xunit;

namespace QuataTix.Tests
{
    public class SignalPreviewTests
    {
        [Fact]
        public void PulsePreview_RepeatsPeriodAndWidthInMilliseconds()
        {
            // The stress test's pulse: amplitude 2400, offset 0, period 1000 ms, width 500 ms;
            // here two repeats, and IIP3 given as 100 in unit code 1 (×10).
            SignalCalculation.GetSignal(out var time, out var value, new short[] { 2400, 0, 100, 500 },
                new ushort[] { 0, 0, 1, 0 }, OperationMode.Speed, 2, FGMotionType.Pulse, 2500, 1);

            Assert.Equal(200, time.Length);
            Assert.Equal(0, time[0]);
            Assert.Equal(10, time[1], 9);
            Assert.Equal(1990, time.Last(), 9);
            Assert.All(Enumerable.Range(0, 200), i =>
                Assert.Equal(time[i] % 1000 < 500 ? 2400 : 0, value[i]));

            // In current mode the levels are hundredths of an ampere, shown in amperes.
            SignalCalculation.GetSignal(out _, out value, new short[] { 150, 20, 100, 50 },
                new ushort[] { 0, 0, 0, 0 }, OperationMode.Current, 1, FGMotionType.Pulse, 2500, 1);
            Assert.Equal(1.7, value[0], 9);
            Assert.Equal(0.2, value[99], 9);
        }
    }
}
