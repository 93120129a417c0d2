/*
 * Measures a loop's frequency response. Arrange puts the drive into Mode, loads a chirp into the
 * command generator and routes InputSignal and OutputSignal to oscilloscope channels 1 and 2. Act
 * disables the speed filters, records several oscillograms and restores the filters. It then
 * averages the two channels and derives Bode amplitude and phase, bandwidth, phase crossover and
 * the two margins. The resulting FrequencyResponseResult or error result goes into Result. Virtual
 * members let a subclass reuse the same sequence with another mode, signal pair, chirp or setting
 * key.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Infrastructure;
using QuataTix.Models.BusinessLogic.Communication;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.BusinessLogic.Math;
using QuataTix.Models.BusinessLogic.Oscillography;
using QuataTix.Models.BusinessLogic.Testing.Result;
using QuataTix.Models.DTO;
using MathNet.Filtering;
using MathNet.Numerics;
using MathNet.Numerics.Data.Matlab;
using NLog;
using WPFLocalizeExtension.Extensions;
using Bode = QuataTix.Models.BusinessLogic.Math.Bode;

namespace QuataTix.Models.BusinessLogic.Testing
{
    public class SpeedControllerTest : UnfilteredSpeedCommandTest, ITest
    {
        private static readonly NLog.Logger Logger = LogManager.GetLogger(nameof(SpeedControllerTest));
        private ITestResult _result;

        /// <summary>
        /// Key of the test name in the string table.
        /// </summary>
        protected virtual string TestNameKey => "Tests_SpeedControllerTestName";

        /// <summary>
        /// Setting key of the number of recordings averaged.
        /// </summary>
        protected virtual string RepeatsSettingKey => "SpeedTestRepeats";

        /// <summary>
        /// OPMOD of the loop under test.
        /// </summary>
        protected virtual OperationMode Mode => OperationMode.Speed;

        /// <summary>
        /// IndexSW and name of the set value (channel 1) and the actual value (channel 2).
        /// </summary>
        protected virtual int InputSignal => 7;
        protected virtual string InputName => "NsetPI";
        protected virtual int OutputSignal => 8;
        protected virtual string OutputName => "NactAF";

        /// <summary>
        /// Highest frequency of the chirp, Hz.
        /// </summary>
        protected virtual decimal ChirpFrequency => 300m;

        /// <summary>
        /// Chirp amplitude in the units of IIP1V: 7.5 % of the nominal speed.
        /// </summary>
        protected virtual decimal GetAmplitude(IDrive drive) => 0.075m * drive.GetParameter("MRV").Value;


        public string TestName => LocExtension.GetLocalizedValue<string>(TestNameKey);

        public string InvariantTestName =>
            LocExtension.GetLocalizedValue<string>(TestNameKey, culture: CultureInfo.GetCultureInfo("en-US"));

        /// <summary>
        /// TestManager passes this to StopAfter when drive conditions are lost, so cancellation is
        /// requested with no grace period.
        /// </summary>
        public TimeSpan StopDelayAfterLostConditions => TimeSpan.Zero;

        public ITestResult Result
        {
            get => _result;
            set
            {
                // Setting the same result again (by Equals) changes nothing and raises no change
                // notification.
                if (Equals(value, _result))
                {
                    return;
                }

                _result = value;
                NotifyOfPropertyChange(() => Result);
            }
        }

        /// <summary>
        /// Steps are joined with non-short-circuit &amp;, so every step runs even after an earlier
        /// one failed, and false from any of them makes Arrange fail; TestManager then gives the
        /// test CannotExecuteErrorTestResult.
        /// </summary>
        public Task<bool> Arrange(IDrive drive)
        {
            var result = true;

            // Устанавливаем режим работы ЭДВ в Ручной.
            Logger.Trace("Setting operation mode");
            result = result & drive.SetParameterValue("OPMOD", (int)Mode);

            // Подготовка задающего генератора.
            result = result & PrepareFunctionalGenerator(drive);

            // Подготовка осцил
            result = result & PrepareOscilloscope(drive);

            return Task.FromResult(result);
        }

        private bool PrepareFunctionalGenerator(IDrive drive)
        {
            var result = true;

            // Example: MRV = 3010 gives 0.075 × 3010 = 225.75, which is rounded away from zero to
            // 226 before it is written to IIP1V.
            var amplitude = GetAmplitude(drive);
            // Округление до 0
            amplitude = decimal.Round(amplitude, 0, MidpointRounding.AwayFromZero);

            Logger.Trace("Setting functional generator parameters");
            result = result & drive.SetParameterValue("IIT", (int)FGMotionType.Chirp);
            result = result & drive.SetParameterValue("IIP1V", amplitude);
            result = result & drive.SetParameterValue("IIP2V", 0m);
            result = result & drive.SetParameterValue("IIP3V", ChirpFrequency);
            result = result & drive.SetParameterValue("IIP4V", 0m);
            result = result & drive.SetParameterValue("PCRT", 1m);
            result = result & drive.SetParameterValue("IIP1U", 0m);
            result = result & drive.SetParameterValue("IIP2U", 0m);
            result = result & drive.SetParameterValue("IIP3U", 0m);
            result = result & drive.SetParameterValue("IIP4U", 0m);
            // & binds more loosely than ==, so this is result & (state == HasBeenExecuted); the
            // recalculation counts only if the drive reports it executed.
            result = result & drive.CalculateCommandGenerator() == CommandExecutionState.HasBeenExecuted;

            return result;
        }

        private bool PrepareOscilloscope(IDrive drive)
        {
            // Подготавливаем осциллограф
            var result = true;

            Logger.Trace("Setting oscilloscope parameters");
            result = result & drive.SetParameterValue("RCFREQ", 1m);
            // Act treats channel index 0 as the input and index 1 as the output, matching CH1SEL
            // and CH2SEL here.
            result = result & drive.SetParameterValue("CH1SEL", InputSignal);
            result = result & drive.SetParameterValue("CH2SEL", OutputSignal);
            result = result & drive.SetParameterValue("CH3SEL", 0m);
            result = result & drive.SetParameterValue("CH4SEL", 0m);
            result = result & drive.SetParameterValue("TRGTYP", 4m);

            return result;
        }

        public async Task<ITestResult> Act(IDrive drive, IInternalOscilloscope oscilloscope, CancellationToken token)
        {
            // The number of recordings comes from the setting named by RepeatsSettingKey, with 10
            // as the default.
            var oscillogramCount = ApplicationSettings.GetSettingByKey<int>(RepeatsSettingKey, 10);

            DisableSpeedFilters(drive);
            var oscillograms = await oscilloscope.TakeOscillograms(oscillogramCount, token);
            // Filters are restored before the error check, so an early error return still leaves
            // the drive's filter settings as they were.
            RestoreSpeedFilters(drive);

            // CheckForError returns null when oscillograms arrived, so analysis continues;
            // otherwise the cancel or receive error becomes the result.
            if (CheckForError(token, oscillograms) is ErrorTestResult error)
            {
                Result = error;
                return error;
            }


            var input = oscillograms.MeanOfChannel(0);
            var output = oscillograms.MeanOfChannel(1);

            var phase = Bode.GetBodePhase(input, output, true);
            var phaseFitted = Bode.GetBodePhase(input, output, true, true);
            // freq and amp are built with phase.Length points, so they line up index by index with
            // phase.
            var freq = Bode.GetBodeFrequency(oscillograms.GetSampleTime(), phase.Length);
            var amp = Bode.GetBodeAmplitude(input, output, phase.Length);

            // Bandwidth is searched on this denoised curve, while the stored Amplitude keeps the
            // raw values.
            var ampFilter = OnlineFilter.CreateDenoise();
            var ampFitted = ampFilter.ProcessSamples(amp);
            // Так аппроксимация будет не под ОП, а под график, который нарисовали
            var fittedLine = Approximation.Fit(freq, ampFitted);

            // Анализ ПЧХ и АЧХ на предмет запаса по амплитуде/фазе и полосы пропускания
            double bandwidth, pc;
            // An exception from either search becomes BodeAnalysisErrorTestResult, which RunAll
            // does not treat as a reason to stop the following tests.
            try
            {
                bandwidth = BodeAnalysis.FindBandwidthFrequency(freq, ampFitted);
                pc = BodeAnalysis.FindCrossoverFrequency(freq, phaseFitted);
            }
            catch
            {
                Logger.Debug("Failed to analyze Bode diagram");
                Result = new BodeAnalysisErrorTestResult();
                return Result;
            }

            // Amplitude margin is the fitted amplitude at the first frequency at or above the
            // crossover, and phase margin is the fitted phase at the first frequency at or above
            // the bandwidth. Example: freq = {10, 20, 30} with pc = 15 gives index 1, so amFit =
            // fittedLine[1].
            var pcIndex = Array.FindIndex(freq, f => f >= pc);
            var amFit = fittedLine[pcIndex];

            var bfIndex = Array.FindIndex(freq, f => f >= bandwidth);
            var pmFit = phaseFitted[bfIndex];


            // The stored oscillogram is the first recording with channels 0 and 1 set to the
            // averaged input and output.
            var oscData = oscillograms.First().SetValues(0, input).SetValues(1, output);

            Result = new FrequencyResponseResult
            {
                Input = input,
                InputName = InputName,
                Output = output,
                OutputName = OutputName,
                Amplitude = amp,
                AmplitudeFitted = fittedLine,
                Bandwidth = bandwidth,
                Frequency = freq,
                Phase = phase,
                PhaseCrossover = pc,
                PhaseFitted = phaseFitted,
                PhaseMargin = pmFit,
                AmplitudeMargin = amFit,
                OscillogramData = oscData
            };

            return Result;
        }

        /// <summary>
        /// Passes only with a full frequency response; any error result fails, including a Bode
        /// analysis failure.
        /// </summary>
        public Task<bool> Assert()
        {
            return Task.FromResult(Result is FrequencyResponseResult);
        }

        public SpeedControllerTest()
        {
            Result = new NotExecutedErrorTestResult();
        }
    }
}
