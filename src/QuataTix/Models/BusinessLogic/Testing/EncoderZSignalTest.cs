using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.BusinessLogic.Oscillography;
using QuataTix.Models.BusinessLogic.Testing.Result;
using QuataTix.Models.DTO;
using NLog;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.Models.BusinessLogic.Testing
{
    /// <summary>
    /// Turns the motor slowly and records the encoder's Z signal: the recording is triggered by
    /// the rising edge of APXSTA, so a recording means the Z signal was seen, and none within the
    /// time of a few revolutions means it was not.
    /// </summary>
    public class EncoderZSignalTest : TestBase, ITest
    {
        private static readonly NLog.Logger Logger = LogManager.GetLogger(nameof(EncoderZSignalTest));

        /// <summary>
        /// IndexSW of the signals recorded on channels 1 and 2.
        /// </summary>
        private const int ApxstaSignal = 66;
        private const int CmmsSignal = 67;

        /// <summary>
        /// Speed as a share of the nominal speed: 2 % of 3000 rpm is one revolution a second.
        /// </summary>
        private const decimal SpeedShare = 0.02m;

        /// <summary>
        /// At the speed above this is five revolutions.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

        private ITestResult _result;

        /// <summary>
        /// TRGPOS as the test found it; Act writes it back after the recording.
        /// </summary>
        private decimal _previousTrgpos;


        public string TestName => LocExtension.GetLocalizedValue<string>("Tests_EncoderZSignalTestName");

        public string InvariantTestName =>
            LocExtension.GetLocalizedValue<string>("Tests_EncoderZSignalTestName", culture: CultureInfo.GetCultureInfo("en-US"));

        /// <summary>
        /// Zero means a loss of drive conditions cancels this test at once.
        /// </summary>
        public TimeSpan StopDelayAfterLostConditions => TimeSpan.Zero;

        public ITestResult Result
        {
            get => _result;
            set
            {
                if (Equals(value, _result))
                {
                    return;
                }

                _result = value;
                NotifyOfPropertyChange(() => Result);
            }
        }

        /// <summary>
        /// Non-short-circuit &amp; keeps applying every setting after a failed one.
        /// </summary>
        public Task<bool> Arrange(IDrive drive)
        {
            var result = true;

            Logger.Trace("Setting operation mode");
            result = result & drive.SetParameterValue("OPMOD", (int)OperationMode.Speed);

            result = result & PrepareFunctionalGenerator(drive);

            result = result & PrepareOscilloscope(drive);

            return Task.FromResult(result);
        }

        private bool PrepareFunctionalGenerator(IDrive drive)
        {
            var result = true;

            var speed = decimal.Round(SpeedShare * drive.GetParameter("MRV").Value, 0, MidpointRounding.AwayFromZero);

            // A constant speed that the trigger's Fire starts and its CleanUp stops.
            Logger.Trace("Setting functional generator parameters");
            result = result & drive.SetParameterValue("IIT", (int)FGMotionType.Const);
            result = result & drive.SetParameterValue("IIP1V", speed);
            result = result & drive.SetParameterValue("IIP2V", 0m);
            result = result & drive.SetParameterValue("PCRT", 1m);
            result = result & drive.SetParameterValue("IIP1U", 0m);
            result = result & drive.SetParameterValue("IIP2U", 0m);

            return result;
        }

        private bool PrepareOscilloscope(IDrive drive)
        {
            var result = true;

            Logger.Trace("Setting oscilloscope parameters");
            // Rising edge of channel 1 with the functional generator, the Z pulse in the middle of
            // the record.
            result = result & drive.SetParameterValue("RCFREQ", 10m);
            result = result & drive.SetParameterValue("CH1SEL", ApxstaSignal);
            result = result & drive.SetParameterValue("CH2SEL", CmmsSignal);
            result = result & drive.SetParameterValue("CH3SEL", 0m);
            result = result & drive.SetParameterValue("CH4SEL", 0m);
            result = result & drive.SetParameterValue("TRGTYP", 1m);
            result = result & drive.SetParameterValue("TRGSRC", 1m);
            result = result & drive.SetParameterValue("TRGLEV", 1m);
            _previousTrgpos = drive.GetParameter("TRGPOS").Value;
            result = result & drive.SetParameterValue("TRGPOS", 1024m);

            return result;
        }

        public async Task<ITestResult> Act(IDrive drive, IInternalOscilloscope oscilloscope, CancellationToken token)
        {
            var oscillogram = await oscilloscope.TakeOscillogram(token, Timeout);
            drive.SetParameterValue("TRGPOS", _previousTrgpos);

            if (CheckForError(token, oscillogram) is ErrorTestResult error)
            {
                Result = error;
                return error;
            }

            Result = new EncoderZSignalTestResult
            {
                Apxsta = oscillogram.ChannelsData[0].Select(p => p.Value).ToArray(),
                Cmms = oscillogram.ChannelsData[1].Select(p => p.Value).ToArray(),
                Time = oscillogram.ChannelsData[0].Select(p => p.Time).ToArray(),
                OscillogramData = oscillogram
            };

            return Result;
        }

        /// <summary>
        /// Without a recording the Z signal was not found, unless the test was canceled.
        /// </summary>
        protected override ITestResult CheckForError(CancellationToken token, AsyncOscillogramData oscillogram)
        {
            if (oscillogram == null && !token.IsCancellationRequested)
            {
                return new EncoderZSignalNotFoundTestResult();
            }

            return base.CheckForError(token, oscillogram);
        }

        public Task<bool> Assert()
        {
            return Task.FromResult(Result is EncoderZSignalTestResult);
        }

        public EncoderZSignalTest()
        {
            Result = new NotExecutedErrorTestResult();
        }
    }
}
