using QuataTix.ViewModels.Dialogs;
using Xunit;

namespace QuataTix.Tests
{
    public class DialogViewModelTests
    {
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

            Assert.Equal("COM3", dialog.Task.Result);
            Assert.Equal(2, closed);
        }
    }
}
