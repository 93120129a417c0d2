using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Extensions;

namespace QuataTix.Models.BusinessLogic.Testing
{
    /// <summary>
    /// Measures the position-loop frequency response in position mode, from the position set value
    /// PsetPI to the actual position PactAF.
    /// </summary>
    public class PositionControllerTest : SpeedControllerTest
    {
        protected override string TestNameKey => "Tests_PositionControllerTestName";
        protected override string RepeatsSettingKey => "PositionTestRepeats";
        protected override OperationMode Mode => OperationMode.Position;
        protected override int InputSignal => 11;
        protected override string InputName => "PsetPI";
        protected override int OutputSignal => 12;
        protected override string OutputName => "PactAF";

        /// <summary>
        /// The position loop is slower than the speed loop, so its chirp stops lower than the
        /// speed test's 300 Hz.
        /// </summary>
        protected override decimal ChirpFrequency => 100m;

        /// <summary>
        /// The share of the range the speed test takes of the nominal speed (7.5 %), here of the
        /// position command's range.
        /// </summary>
        protected override decimal GetAmplitude(IDrive drive) => 0.075m * drive.GetParameter("IIP1V").MaxValue;
    }
}
