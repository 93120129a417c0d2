// Stand-in for MahApps.Metro (not served): the handle of a shown progress dialog.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// Changes and closes a progress dialog. Its methods may be called from any thread; they run
    /// on the dialog's dispatcher.
    /// </summary>
    public class ProgressDialogController
    {
        private readonly MetroWindow _window;

        private readonly CustomDialog _dialog;

        private readonly TextBlock _message;

        private readonly ProgressBar _progressBar;

        internal ProgressDialogController(MetroWindow window, CustomDialog dialog, TextBlock message,
            ProgressBar progressBar, Button cancelButton)
        {
            _window = window;
            _dialog = dialog;
            _message = message;
            _progressBar = progressBar;
            cancelButton.Click += (sender, args) => Canceled?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised when the user presses the cancel button of a cancelable dialog.
        /// </summary>
        public event EventHandler Canceled;

        /// <summary>
        /// Makes the progress bar run without a value.
        /// </summary>
        public void SetIndeterminate()
        {
            _dialog.Dispatcher.InvokeAsync(() => _progressBar.IsIndeterminate = true);
        }

        /// <summary>
        /// Replaces the message under the title.
        /// </summary>
        public void SetMessage(string message)
        {
            _dialog.Dispatcher.InvokeAsync(() => _message.Text = message);
        }

        /// <summary>
        /// Hides the dialog; the task completes once it is hidden.
        /// </summary>
        public Task CloseAsync()
        {
            return _dialog.Dispatcher.InvokeAsync(() => _window.HideMetroDialogAsync(_dialog)).Task.Unwrap();
        }
    }
}
