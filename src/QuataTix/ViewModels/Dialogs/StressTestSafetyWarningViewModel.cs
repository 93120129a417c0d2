/*
 * Asks the user to confirm a stress-test safety warning and closes with true on Confirm or false
 * on Cancel.
 */
using WPFLocalizeExtension.Extensions;

namespace QuataTix.ViewModels.Dialogs
{
    public sealed class StressTestSafetyWarningViewModel : DialogViewModel<bool>
    {
        public StressTestSafetyWarningViewModel()
        {
            DisplayName = "StressTestSafetyWarning_Title".GetLocalizedValue<string>();
        }

        public void Confirm()
        {
            Close(true);
        }

        public void Cancel()
        {
            Close(false);
        }
    }
}
