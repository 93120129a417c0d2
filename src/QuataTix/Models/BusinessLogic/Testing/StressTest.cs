/*
 * Runs a long pulse-command test of the speed loop once the user confirms a safety warning.
 * Arrange shows the warning dialog, then sets speed mode, a pulse generator at 80 % of MRV and a
 * four-channel triggered oscilloscope. Act disables the speed filters, requests one oscillogram
 * for the configured duration and restores the filters. The overridden CheckForError counts a
 * received oscillogram as failure and none as success.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Infrastructure;
using QuataTix.Models.BusinessLogic.Communication;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.BusinessLogic.Oscillography;
using QuataTix.Models.BusinessLogic.Testing.Result;
using QuataTix.Models.DTO;
using QuataTix.ViewModels.Dialogs;
using Caliburn.Micro;
using NLog;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.Models.BusinessLogic.Testing
{
    public class StressTest : UnfilteredSpeedCommandTest, ITest
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetLogger(nameof(StressTest));
        private static readonly IDialogManager DialogManager = IoC.Get<IDialogManager>();
        /// <summary>
        /// The percentage setting, 75 by default, is divided by 100, so 75 becomes 0.75; it is read
        /// once, when the type is initialized.
        /// </summary>
        private static readonly decimal CommandMultiplier = ApplicationSettings.GetSettingByKey<int>(
                                                                "StressTestPercentOfNominalMotorSpeed", 75) / 100.0m;
        private ITestResult _result;


        public string TestName => LocExtension.GetLocalizedValue<string>("Tests_StressTestName");

        public string InvariantTestName =>
            LocExtension.GetLocalizedValue<string>("Tests_StressTestName", culture: CultureInfo.GetCultureInfo("en-US"));

        /// <summary>
        /// After TestManager sees the drive conditions lost, cancellation is scheduled 10 s later
        /// instead of at once.
        /// </summary>
        public TimeSpan StopDelayAfterLostConditions => TimeSpan.FromSeconds(10);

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


        public async Task<bool> Arrange(IDrive drive)
        {
            // A declined warning returns false before any drive parameter is written, so
            // TestManager marks the test as not executable.
            var safetyWarningResult = await DialogManager.ShowDialog<bool>(new StressTestSafetyWarningViewModel());
            if (safetyWarningResult == false)
            {
                Logger.Trace("Test preparation has been canceled. The motor is not fasten securely");
                return false;
            }

            var result = true;

            // Устанавливаем режим работы ЭДВ в Ручной.
            Logger.Trace("Setting operation mode");
            result = result & drive.SetParameterValue("OPMOD", (int)OperationMode.Speed);

            // Подготовка задающего генератора.
            result = result & PrepareFunctionalGenerator(drive);

            // Подготовка осцил
            result = result & PrepareOscilloscope(drive);

            return result;
        }

        private bool PrepareFunctionalGenerator(IDrive drive)
        {
            var result = true;

            var nominalRevs = drive.GetParameter("MRV").Value;
            // Example: MRV = 3001 gives 0.8 × 3001 = 2400.8, which is rounded away from zero to
            // 2401 for IIP1V.
            var speed = 0.8m * nominalRevs;
            // Округление до 0
            speed = decimal.Round(speed, 0, MidpointRounding.AwayFromZero);

            Logger.Trace("Setting functional generator parameters");
            result = result & drive.SetParameterValue("IIT", (int)FGMotionType.Pulse);
            result = result & drive.SetParameterValue("IIP1V", speed);
            result = result & drive.SetParameterValue("IIP2V", 0m);
            result = result & drive.SetParameterValue("IIP3V", 1000m);
            result = result & drive.SetParameterValue("IIP4V", 500m);
            result = result & drive.SetParameterValue("PCRT", 600m);
            result = result & drive.SetParameterValue("IIP1U", 0m);
            result = result & drive.SetParameterValue("IIP2U", 0m);
            result = result & drive.SetParameterValue("IIP3U", 0m);
            result = result & drive.SetParameterValue("IIP4U", 0m);
            result = result & drive.CalculateCommandGenerator() == CommandExecutionState.HasBeenExecuted;

            return result;
        }

        private bool PrepareOscilloscope(IDrive drive)
        {
            // Подготавливаем осциллограф
            var result = true;

            Logger.Trace("Setting oscilloscope parameters");
            result = result & drive.SetParameterValue("RCFREQ", 10m);
            result = result & drive.SetParameterValue("CH1SEL", 3m);
            result = result & drive.SetParameterValue("CH2SEL", 4m);
            result = result & drive.SetParameterValue("CH3SEL", 8m);
            result = result & drive.SetParameterValue("CH4SEL", 65m);
            result = result & drive.SetParameterValue("TRGTYP", 1m);
            result = result & drive.SetParameterValue("TRGSRC", 4m);
            result = result & drive.SetParameterValue("TRGLEV", 1m);
            result = result & drive.SetParameterValue("TRGPOS", 512m);


            return result;
        }

        public async Task<ITestResult> Act(IDrive drive, IInternalOscilloscope oscilloscope, CancellationToken token)
        {
            DisableSpeedFilters(drive);
            // The duration setting defaults to 300 s and is passed with the token to the
            // oscillogram request.
            var duration = TimeSpan
                .FromSeconds(ApplicationSettings.GetSettingByKey<int>("StressTestDuration", 300));
            var oscillogram = await oscilloscope.TakeOscillogram(token, duration);
            // This calls the override below, which reverses the base meaning: here a received
            // oscillogram is a failure.
            Result = CheckForError(token, oscillogram);
            RestoreSpeedFilters(drive);

            return Result;
        }

        /// <summary>
        /// Cancellation is checked first, so a cancelled run reports as cancelled even if an
        /// oscillogram arrived; otherwise an oscillogram gives StressTestFailResult carrying it,
        /// and null gives StressTestSuccessResult.
        /// </summary>
        protected override ITestResult CheckForError(CancellationToken token, AsyncOscillogramData oscillogram)
        {
            if (token.IsCancellationRequested)
            {
                return new CanceledErrorTestResult();
            }

            if (oscillogram != null)
            {
                return new StressTestFailResult {OscillogramData = oscillogram};
            }

            return new StressTestSuccessResult();
        }

        /// <summary>
        /// Passes only on StressTestSuccessResult; fail, cancel and not-executed results all fail.
        /// </summary>
        public Task<bool> Assert()
        {
            return Task.FromResult(Result is StressTestSuccessResult);
        }

        public StressTest()
        {
            Result = new NotExecutedErrorTestResult();
        }
    }
}
