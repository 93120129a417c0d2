/*
 * Checks dialog view models without any window. The tests cover how a typed dialog completes its
 * Task, how the drive-selection dialog handles a missing choice, and how the trigger dialog keeps
 * a level error.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using QuataTix.Models.BusinessLogic.Communication;
using QuataTix.Models.BusinessLogic.Oscillography.Triggers;
using QuataTix.Models.DTO;
using QuataTix.Models.POCO;
using QuataTix.ViewModels.Dialogs;
using Xunit;

namespace QuataTix.Tests
{
    public class DialogViewModelTests
    {
        /// <summary>
        /// Exposes the protected Close so the test can answer the dialog twice.
        /// </summary>
        private class ResultDialog : DialogViewModel<string>
        {
            public void Answer(string result) => Close(result);
        }

        [Fact]
        public void TypedDialog_DeliversTheFirstResultAndStillReportsALaterClose()
        {
            var dialog = new ResultDialog();
            var closed = 0;
            dialog.Closed += (sender, e) => closed++;

            dialog.Answer("COM3");
            dialog.Answer("COM4");

            // The Task keeps the first result, while Closed is raised on every close.
            Assert.Equal("COM3", dialog.Task.Result);
            Assert.Equal(2, closed);
        }

        [Fact]
        public void DriveSelection_StaysOpenUntilADriveIsChosen_ThenGivesItsPortSettings()
        {
            var drive = new DrivePort { DeviceId = "COM7", Protocol = Protocol.SCPv08 };
            var dialog = new DriveSelectionViewModel(new List<DrivePort> { drive }, null);

            dialog.Connect();
            // Connect without a selected drive leaves the Task unfinished, so the dialog stays
            // open.
            Assert.False(dialog.Task.IsCompleted);

            dialog.SelectedDrive = drive;
            dialog.Connect();
            Assert.Equal(("COM7", Protocol.SCPv08), (dialog.Task.Result.DeviceId, dialog.Task.Result.Protocol));
        }

        [Fact]
        public void TriggerDialog_KeepsTheLevelsErrorWhileOtherPropertiesAreValidated()
        {
            // Raw levels run from 0 to 30000 for an unsigned source: 40000 is out of range.
            var source = new TriggerSource { Source = new OscilloscopeSignal { Scale = 0.5 }, Value = 1 };
            var dialog = new TriggerSelectionViewModel(new Trigger { TriggerType = 1, TriggerSource = source },
                new List<TriggerSource> { source }, new ObservableCollection<LogicOscilloscopeSignal>());

            dialog.ScaledTriggerLevel = 20000;
            // The indexer returns error text for an invalid property and null for a valid one.
            Assert.NotNull(dialog[nameof(TriggerSelectionViewModel.ScaledTriggerLevel)]);
            Assert.Null(dialog[nameof(TriggerSelectionViewModel.TriggerPosition)]);
            Assert.True(dialog.HasErrors);

            // A type change then resets the invalid level.
            dialog.TriggerType = 2;
            // The type change sets both the scaled and the raw level to zero.
            Assert.Equal((0, 0), (dialog.ScaledTriggerLevel, dialog.TriggerLevel));
        }
    }
}
