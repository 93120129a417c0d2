/*
 * Runs drive tests and shows their results. The test list comes from TestManager; single and full
 * runs reset results, show a cancellable progress dialog and call TestManager.
 * OnDriveStatusUpdated sets eight interlock flags from the drive's status, its errors and
 * warnings, and the instruction type matched against its INST parameter. CanExecuteTests needs all
 * eight, and both run methods refuse to start otherwise. Choosing a test goes through ShowResult,
 * which activates the shared frequency response view for that result type and deactivates the
 * active item for any other. Saving to .mat and opening the oscillogram both need a result with
 * HasOscillogram.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using QuataTix.Infrastructure;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.BusinessLogic.Testing;
using QuataTix.Models.BusinessLogic.Testing.Result;
using QuataTix.ViewModels.Windows;
using QuataTix.ViewModels.Workspace.TestResults;
using Caliburn.Micro;
using Microsoft.Win32;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.ViewModels.Workspace
{
	public class TestsViewModel : Conductor<Screen>
	{
		/// <summary>
		/// One instance from IoC is reused for every frequency response result; Initialize
		/// overwrites its data each time.
		/// </summary>
		private readonly FrequencyResponseResultViewModel _frequencyResponseResultViewModel;
		private readonly IOscillogramActivator _oscillogramActivator;
		private readonly IDialogManager _dialogManager;
		private readonly IDrive _drive;
		private readonly IDatabaseContext _db;
		private ObservableCollection<ITest> _tests;
		private ITest _selectedTest;
		private bool _powerOn;
		private bool _hardwareServoEnable;
		private bool _servoDisabled;
		private bool _ready;
		private bool _noErrors;
		private bool _noWarnings;
		private bool _operationFromPC;
		private bool _commandFromFG;

		public TestsViewModel(IOscillogramActivator oscillogramActivator, IDialogManager dialogManager, IDrive drive, IDatabaseContext db)
		{
			// Tests holds whatever collection TestManager.Tests returns here and is not re-read
			// later.
			Tests = TestManager.Tests;
			_frequencyResponseResultViewModel = IoC.Get<FrequencyResponseResultViewModel>();
			_oscillogramActivator = oscillogramActivator;
			_dialogManager = dialogManager;
			_drive = drive;
			_db = db;
			// Every flag starts false, so CanExecuteTests stays false until the drive raises its
			// first StatusUpdated.
			_drive.StatusUpdated += OnDriveStatusUpdated;
		}

		public bool PowerOn
		{
			get => _powerOn;
			set => Set(ref _powerOn, value);
		}

		public bool HardwareServoEnable
		{
			get => _hardwareServoEnable;
			set => Set(ref _hardwareServoEnable, value);
		}

		public bool ServoDisabled
		{
			get => _servoDisabled;
			set => Set(ref _servoDisabled, value);
		}
		public bool Ready
		{
			get => _ready;
			set => Set(ref _ready, value);
		}

		public bool NoErrors
		{
			get => _noErrors;
			set => Set(ref _noErrors, value);
		}

		public bool NoWarnings
		{
			get => _noWarnings;
			set => Set(ref _noWarnings, value);
		}

		public bool OperationFromPC
		{
			get => _operationFromPC;
			set => Set(ref _operationFromPC, value);
		}

		public bool CommandFromFG
		{
			get => _commandFromFG;
			set => Set(ref _commandFromFG, value);
		}

		/// <summary>
		/// Derived only from the flags; the flag setters do not announce it, which is why
		/// OnDriveStatusUpdated notifies it explicitly.
		/// </summary>
		public bool CanExecuteTests => PowerOn && HardwareServoEnable && ServoDisabled && Ready && NoErrors && NoWarnings && OperationFromPC && CommandFromFG;

		/// <summary>
		/// Контейнер для тестов
		/// </summary>
		public ObservableCollection<ITest> Tests
		{
			get => _tests;
			set => Set(ref _tests, value);
		}

		/// <summary>
		/// Выбранный тест
		/// </summary>
		public ITest SelectedTest
		{
			get => _selectedTest;
			set
			{
				// ShowResult runs only for a non-null selection, so CloseResultAndDeselect can set
				// null here without calling back into itself.
				Set(ref _selectedTest, value);

				if (_selectedTest != null)
				{
					ShowResult(_selectedTest);
				}

				// Announced on every assignment, even when Set found no change, because the result
				// behind the same test may have changed.
				NotifyOfPropertyChange(() => IsResultManipulationPossible);
			}
		}


		/// <summary>
		/// Можно ли работать с результатом
		/// </summary>
		public bool IsResultManipulationPossible => SelectedTest?.Result?.HasOscillogram ?? false;

		/// <summary>
		/// Выполнить все тесты
		/// </summary>
		public async void RunAllTests()
		{
			// Conditions are checked once before starting; this method does not check them again
			// during the run.
			if (!CanExecuteTests)
			{
				MessageBox.ShowError(LocExtension.GetLocalizedValue<string>("Box_Error_TestsConditionsNotMet"));
				return;
			}

			// The open result view is closed first so it does not keep showing data from before
			// the reset.
			CloseResultAndDeselect();

			//Сбрасываем результаты всех тестов
			foreach (var test in Tests)
			{
				// Each test gets NotExecutedErrorTestResult, which it keeps unless TestManager
				// assigns a new result during the run.
				test.Result = new NotExecutedErrorTestResult();
			}

			// The cancel callback calls TestManager.Stop; the dialog is shown before RunAll starts
			// and is closed immediately once RunAll completes.
			await _dialogManager.ShowProgressDialog(LocExtension.GetLocalizedValue<string>("Progress_TestsExecutionTitle"), LocExtension.GetLocalizedValue<string>("Progress_TestsExecution"), (sender, args) =>
			{
				TestManager.Stop();
			}, LocExtension.GetLocalizedValue<string>("Progress_TestsExecutionCanceled"));

			await TestManager.RunAll();

			await _dialogManager.CloseProgressDialogImmediately();
		}

		public void CloseResultAndDeselect()
		{
			// The true argument closes the active item instead of only deactivating it; clearing
			// SelectedTest also refreshes IsResultManipulationPossible.
			DeactivateItemAsync(ActiveItem, true);
			SelectedTest = null;
		}

		public void ShowResult(ITest test)
		{
			//закрыть предыдущий результат
			if (test == null)
			{
				CloseResultAndDeselect();
				return;
			}

			//нет результата
			switch (test.Result)
			{
				case FrequencyResponseResult frequencyResponseResult:
					_frequencyResponseResultViewModel.Initialize(frequencyResponseResult);
					// The shared result view model is re-initialized with this result and then
					// activated as the conductor's item.
					ActivateItemAsync(_frequencyResponseResultViewModel);
					break;
				default:
					// Any other result type, including a null result, which matches no type
					// pattern, closes the result view.
					DeactivateItemAsync(ActiveItem, true);
					break;
			}
		}

		/// <summary>
		/// Follows the same steps as RunAllTests, but resets only this test's result, so the other
		/// tests keep theirs.
		/// </summary>
		public async void RunTest(ITest test)
		{
			if (!CanExecuteTests)
			{
				MessageBox.ShowError(LocExtension.GetLocalizedValue<string>("Box_Error_TestConditionsNotMet"));
				return;
			}

			CloseResultAndDeselect();

			//Сбрасываем результат теста
			test.Result = new NotExecutedErrorTestResult();

			await _dialogManager.ShowProgressDialog(LocExtension.GetLocalizedValue<string>("Progress_TestExecutionTitle"), LocExtension.GetLocalizedValue<string>("Progress_TestExecution"), (sender, args) =>
			{
				TestManager.Stop();
			}, LocExtension.GetLocalizedValue<string>("Progress_TestExecutionCanceled"));

			await TestManager.Run(test);

			await _dialogManager.CloseProgressDialogImmediately();
		}

		public void SaveResult()
		{
			if (SelectedTest == null)
			{
				return;
			}

			SaveResult(SelectedTest);
		}

		private void SaveResult(ITest test)
		{
			// With no result or no oscillogram the method returns before the file dialog is shown.
			if (test.Result == null || !test.Result.HasOscillogram)
			{
				return;
			}

			var dialog = new SaveFileDialog
			{
				Filter = "MATLAB (*.mat)| *.mat",
				AddExtension = true
			};

			// ShowDialog returns a nullable bool, so only an explicit confirmation writes the
			// file.
			if (dialog.ShowDialog() == true)
			{
				test.Result.Save(dialog.FileName);
			}
		}

		/// <summary>
		/// Открыть графики осциллограммы
		/// </summary>
		public async Task OpenOscillogram()
		{
			if (SelectedTest == null)
			{
				return;
			}

			await OpenOscillogram(SelectedTest);
		}

		private async Task OpenOscillogram(ITest test)
		{
			if (test.Result == null || !test.Result.HasOscillogram)
			{
				return;
			}

			// The activation runs on a thread pool thread through Task.Run, and the caller resumes
			// once it has finished.
			await Task.Run(() => { _oscillogramActivator.ActivateOscillogram(test.Result.OscillogramData); });
		}

		/// <summary>
		/// Обработка обновления статуса привода
		/// </summary>
		private void OnDriveStatusUpdated()
		{
			PowerOn = _drive.GetStatus("PWRON").Value;
			HardwareServoEnable = _drive.GetStatus("HWEN").Value;
			// The flag is the inverse of SVEN, so tests can run only while the servo is disabled.
			ServoDisabled = !_drive.GetStatus("SVEN").Value;
			Ready = _drive.GetStatus("SVDRY").Value;

			// True only when no entry has Value set; an empty list also counts as no errors.
			NoErrors = _drive.Errors.Any(e => e.Value) == false;
			NoWarnings = _drive.Warnings.Any(e => e.Value) == false;


			var instructionCode = _drive.GetParameter("INST").Value;
			// First throws if no locally loaded instruction type matches the drive's INST value.
			var instructionType = _db.InstructionTypes.Local.First(i => i.Value == instructionCode);

			OperationFromPC = instructionType.IsControlMode;
			// Requires INST to equal exactly 1 regardless of the matched type; for example INST 1
			// with IsControlMode false gives CommandFromFG true but OperationFromPC false, so
			// tests stay blocked.
			CommandFromFG = instructionCode == 1;
			// Raised once after all flags are set, so bindings re-evaluate the combined condition
			// a single time per status update.
			NotifyOfPropertyChange(() => CanExecuteTests);
		}
	}
}
