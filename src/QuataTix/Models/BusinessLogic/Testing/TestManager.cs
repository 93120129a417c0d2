/*
 * Central runner that holds the test list, the drive and oscilloscope from IoC, and one
 * cancellation token source for the running test. Run executes one test and RunAll walks the list
 * in order; each calls Arrange and then Act, and Stop and StopAfter cancel the current token. A
 * drive status handler watches PWRON, HWEN and SVDRY plus drive errors and warnings. When any of
 * them is lost during a test, it blocks further tests and schedules cancellation after that test's
 * own delay.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Infrastructure;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.BusinessLogic.Oscillography;
using QuataTix.Models.BusinessLogic.Testing.Result;
using Caliburn.Micro;
using NLog;

namespace QuataTix.Models.BusinessLogic.Testing
{
    public static class TestManager
    {
        private static readonly IInternalOscilloscope Oscilloscope = IoC.Get<IInternalOscilloscope>();
        private static readonly IDrive Drive = IoC.Get<IDrive>();
        private static readonly NLog.Logger Logger = NLog.LogManager.GetLogger(nameof(TestManager));

        /// <summary>
        /// Replaced at the start of every Run and RunAll, so Stop and StopAfter reach only the
        /// latest run's token.
        /// </summary>
        private static CancellationTokenSource _cancelTokenSource;

        private static ITest _currentTest;

        public static ObservableCollection<ITest> Tests { get; }

        public static bool IsExecuteTest { get; private set; }
        public static bool CanContinueExecuteTests { get; private set; }

        /// <summary>
        /// Subscribes to drive status before any test runs. The stress test is appended only when
        /// the StressTestAvailable setting is true (false by default), so it comes after the four
        /// fixed tests.
        /// </summary>
        static TestManager()
        {
            Drive.StatusUpdated += OnStatusUpdated;

            Tests = new ObservableCollection<ITest>
            {
                new EncoderZSignalTest(),
                new CurrentControllerTest(),
                new SpeedControllerTest(),
                new PositionControllerTest(),
            };

            if (ApplicationSettings.GetSettingByKey<bool>("StressTestAvailable", false))
            {
                Tests.Add(new StressTest());
            }

            // An initial source lets Stop and StopAfter be called before any run without a null
            // source.
            _cancelTokenSource = new CancellationTokenSource();
        }

        private static void OnStatusUpdated()
        {
            var pwron = Drive.GetStatus("PWRON").Value;
            var hwen = Drive.GetStatus("HWEN").Value;
            var svdry = Drive.GetStatus("SVDRY").Value;
            var haveErrors = Drive.Errors.Any(e => e.Value);
            var haveWarnings = Drive.Warnings.Any(e => e.Value);
            // Nothing happens while all three flags are set and no error or warning is active.
            if (pwron && hwen && svdry && !haveErrors && !haveWarnings)
            {
                return;
            }

            if (IsExecuteTest==false)
            {
                return;
            }

            // Clearing CanContinueExecuteTests makes RunAll mark every remaining test as not
            // executable. Clearing IsExecuteTest keeps later status updates in the same test from
            // scheduling cancellation again. _currentTest is set here because IsExecuteTest is
            // only set together with it.
            CanContinueExecuteTests = false;
            IsExecuteTest = false;
            StopAfter(_currentTest.StopDelayAfterLostConditions);
        }

        private static void MarkTestAsCurrentExecutingTest(ITest test)
        {
            _currentTest = test;
            IsExecuteTest = true;
        }

        private static void CleanCurrentExecutingTest()
        {
            _currentTest = null;
            IsExecuteTest = false;
        }

        public static async Task<ITestResult> Run(ITest test)
        {
            Logger.Info($"Attempt to run {test.InvariantTestName} test");
            MarkTestAsCurrentExecutingTest(test);

            CanContinueExecuteTests = true;
            // A fresh source means an earlier Stop does not cancel this run.
            _cancelTokenSource = new CancellationTokenSource();

            // If Arrange fails, Act is skipped and the test gets CannotExecuteErrorTestResult.
            if ((await test.Arrange(Drive)) == false)
            {
                Logger.Warn($"Error while prepare for {test.InvariantTestName} test. Can not continue testing");
                test.Result = new CannotExecuteErrorTestResult();
                CleanCurrentExecutingTest();
                return test.Result;
            }

            // The returned result is only logged and handed back; the tests shown store it in
            // their own Result.
            var result = await test.Act(Drive, Oscilloscope, _cancelTokenSource.Token);

            if (result is ErrorTestResult)
            {
                Logger.Warn($"Failed {test.InvariantTestName} test.");
            }
            else
            {
                Logger.Debug($"{test.InvariantTestName} test execution was successful");
            }

            CleanCurrentExecutingTest();
            return result;
        }

        /// <summary>
        /// Example: if the second test ends with an oscillogram receive error, the later tests do
        /// not run and get CannotExecuteErrorTestResult; if it is cancelled, the cancelled token
        /// gives the later tests CanceledErrorTestResult.
        /// </summary>
        public static async Task RunAll()
        {
            Logger.Debug("Attempt to run all tests");
            CanContinueExecuteTests = true;
            _cancelTokenSource = new CancellationTokenSource();

            foreach (var test in Tests)
            {
                Logger.Info($"Attempt to run {test.InvariantTestName} test");
                MarkTestAsCurrentExecutingTest(test);

                // The order matters: lost conditions or an earlier failure win over cancellation,
                // and each skipped test still receives a result.
                if (CanContinueExecuteTests == false)
                {
                    // Если тестирование было прервано из-за несоотвествия условиям тестирования
                    // ставим результат теста в "Тестирование не возможно".
                    Logger.Debug($"Cannot execute {test.InvariantTestName} test");
                    test.Result = new CannotExecuteErrorTestResult();
                }
                else if (_cancelTokenSource.Token.IsCancellationRequested)
                {
                    Logger.Debug($"Cancellation has been requested. {test.InvariantTestName} test not be executed");
                    test.Result = new CanceledErrorTestResult();
                }
                else if ((await test.Arrange(Drive)) == false)
                {
                    // Если сам тест не смог подготовиться к выполнению, значит,
                    // что-то с ним не так, ставим результат теста в "Тестирование не возможно"
                    // и прекращаем тестирование.
                    test.Result = new CannotExecuteErrorTestResult();
                    CanContinueExecuteTests = false;
                    Logger.Warn($"Error while prepare for {test.InvariantTestName} test. Can not continue testing");
                }
                else
                {
                    // Запускаем тест.
                    await test.Act(Drive, Oscilloscope, _cancelTokenSource.Token);

                    // Если тестирование не прошло - запрещаем выполнение следующих тестов.
                    // Если тест был отменен, то это не ошибка для команды тестов.
                    // Если была ошибка в построения частотных характеристик, то продолжаем выполнение других тестов,
                    // т.к. тест является "информативным".
                    if (test.Result is ErrorTestResult && !(test.Result is CanceledErrorTestResult)
                        && !(test.Result is BodeAnalysisErrorTestResult))
                    {
                        CanContinueExecuteTests = false;
                        Logger.Warn($"Failed {test.InvariantTestName} test. Can not continue testing");
                    }
                    else if ((test.Result is ErrorTestResult)==false)
                    {
                        Logger.Debug($"{test.InvariantTestName} test execution was successful");
                    }
                }
            }

            // Cleared once after the loop; MarkTestAsCurrentExecutingTest overwrites the current
            // test at each iteration.
            CleanCurrentExecutingTest();
        }

        public static void StopAfter(TimeSpan delay)
        {
            // Does nothing once cancellation has been requested; before that, a new call resets
            // the pending delay.
            if (_cancelTokenSource.IsCancellationRequested)
            {
                return;
            }

            _cancelTokenSource.CancelAfter(delay);
        }

        public static void Stop()
        {
            // Cancels at once unless cancellation was already requested.
            if (_cancelTokenSource.IsCancellationRequested)
            {
                return;
            }

            _cancelTokenSource.Cancel();
        }
    }
}
