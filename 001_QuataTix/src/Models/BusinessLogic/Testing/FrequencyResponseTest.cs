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
using MathNet.Filtering;
using NLog;
using WPFLocalizeExtension.Extensions;
using Bode = QuataTix.Models.BusinessLogic.Math.Bode;

namespace QuataTix.Models.BusinessLogic.Testing
{
    /// <summary>
    /// Measures the frequency response of one control loop the way SpeedControllerTest measures
    /// the speed loop: a chirp on the loop's command, averaged recordings of set and actual
    /// value, and bandwidth, crossover and margins from the Bode diagram.
    /// </summary>
    public abstract class FrequencyResponseTest : TestBase, ITest
    {
        private ITestResult _result;

        protected abstract NLog.Logger Logger { get; }

        /// <summary>
        /// Key of the test name in the string table.
        /// </summary>
        protected abstract string TestNameKey { get; }

        /// <summary>
        /// Setting key of the number of recordings averaged.
        /// </summary>
        protected abstract string RepeatsSettingKey { get; }

        /// <summary>
        /// OPMOD of the loop under test.
        /// </summary>
        protected abstract OperationMode Mode { get; }

        /// <summary>
        /// IndexSW and name of the set value (channel 1) and the actual value (channel 2).
        /// </summary>
        protected abstract int InputSignal { get; }
        protected abstract string InputName { get; }
        protected abstract int OutputSignal { get; }
        protected abstract string OutputName { get; }

        /// <summary>
        /// Highest frequency of the chirp, Hz.
        /// </summary>
        protected abstract decimal ChirpFrequency { get; }

        /// <summary>
        /// Chirp amplitude in the units of IIP1V.
        /// </summary>
        protected abstract decimal GetAmplitude(IDrive drive);

        public string TestName => LocExtension.GetLocalizedValue<string>(TestNameKey);

        public string InvariantTestName =>
            LocExtension.GetLocalizedValue<string>(TestNameKey, culture: CultureInfo.GetCultureInfo("en-US"));

        /// <summary>
        /// Zero means a loss of drive conditions cancels this test at once.
        /// </summary>
        public TimeSpan StopDelayAfterLooseConditions => TimeSpan.Zero;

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
            result = result & drive.SetParameterValue("OPMOD", (int)Mode);
            result = result & PrepareFunctinalGenerator(drive);
            result = result & PrepareOscilloscope(drive);

            return Task.FromResult(result);
        }

        private bool PrepareFunctinalGenerator(IDrive drive)
        {
            var result = true;

            var amplitude = decimal.Round(GetAmplitude(drive), 0, MidpointRounding.AwayFromZero);

            Logger.Trace("Setting functional generator parameters");
            result = result & drive.SetParameterValue("IIT", 4m);
            result = result & drive.SetParameterValue("IIP1V", amplitude);
            result = result & drive.SetParameterValue("IIP2V", 0m);
            result = result & drive.SetParameterValue("IIP3V", ChirpFrequency);
            result = result & drive.SetParameterValue("IIP4V", 0m);
            result = result & drive.SetParameterValue("PCRT", 1m);
            result = result & drive.SetParameterValue("IIP1U", 0m);
            result = result & drive.SetParameterValue("IIP2U", 0m);
            result = result & drive.SetParameterValue("IIP3U", 0m);
            result = result & drive.SetParameterValue("IIP4U", 0m);
            result = result & drive.CalculateCommandGenerator() == CommandExecutionState.HasBeenExecuted;

            return result;
        }

        private bool PrepareOscilloscope(IDrive drive)
        {
            var result = true;

            Logger.Trace("Setting oscilloscope parameters");
            result = result & drive.SetParameterValue("RCFREQ", 1m);
            result = result & drive.SetParameterValue("CH1SEL", InputSignal);
            result = result & drive.SetParameterValue("CH2SEL", OutputSignal);
            result = result & drive.SetParameterValue("CH3SEL", 0m);
            result = result & drive.SetParameterValue("CH4SEL", 0m);
            result = result & drive.SetParameterValue("TRGTYP", 4m);

            return result;
        }

        public async Task<ITestResult> Act(IDrive drive, IInternalOscilloscope oscilloscope, CancellationToken token)
        {
            var oscillogramCount = ApplicationSettings.GetSettingByKey<int>(RepeatsSettingKey, 10);

            var oscillograms = await oscilloscope.TakeOscillograms(oscillogramCount, token);

            if (CheckForError(token, oscillograms) is ErrorTestResult error)
            {
                Result = error;
                return error;
            }

            var input = oscillograms.MeanOfChannel(0);
            var output = oscillograms.MeanOfChannel(1);

            var phase = Bode.GetBodePhase(input, output, true);
            var phaseFitted = Bode.GetBodePhase(input, output, true, true);
            var freq = Bode.GetBodeFrequency(oscillograms.GetSampleTime(), phase.Length);
            var amp = Bode.GetBodeAmplitude(input, output, phase.Length);

            var ampFilter = OnlineFilter.CreateDenoise();
            var ampFitted = ampFilter.ProcessSamples(amp);
            var fittedLine = Approximation.Fit(freq, ampFitted);

            double bandwidth, pc;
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

            var amFit = fittedLine[Array.FindIndex(freq, f => f >= pc)];
            var pmFit = phaseFitted[Array.FindIndex(freq, f => f >= bandwidth)];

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

        public Task<bool> Assert()
        {
            return Task.FromResult(Result is FrequencyResponseResult);
        }

        protected FrequencyResponseTest()
        {
            Result = new NotExecutedErrorTestResult();
        }
    }
}
