using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Extensions;

namespace QuataTix.Models.BusinessLogic.Testing
{
    /// <summary>
    /// Measures the current-loop frequency response in current mode, from the current set value
    /// IsetPI to the actual current IactAF.
    /// </summary>
    public class CurrentControllerTest : SpeedControllerTest
    {
        protected override string TestNameKey => "Tests_CurrentControllerTestName";
        protected override string RepeatsSettingKey => "CurrentTestRepeats";
        protected override OperationMode Mode => OperationMode.Current;
        protected override int InputSignal => 3;
        protected override string InputName => "IsetPI";
        protected override int OutputSignal => 4;
        protected override string OutputName => "IactAF";

        /// <summary>
        /// The current loop is the fastest, so its chirp reaches higher than the speed test's 300 Hz.
        /// </summary>
        protected override decimal ChirpFrequency => 1000m;

        /// <summary>
        /// The share of the range the speed test takes of the nominal speed (7.5 %), here of the
        /// current command's range.
        /// </summary>
        protected override decimal GetAmplitude(IDrive drive) => 0.075m * drive.GetParameter("IIP1V").MaxValue;
    }
}
