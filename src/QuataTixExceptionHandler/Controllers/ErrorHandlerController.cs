/*
 * Drives the error dialog for one unhandled exception. The constructor wires the view's four
 * events to handlers, and Run fills the dialog with a report built from the exception, then blocks
 * in the modal dialog. The handlers toggle the detail pane, open the newest entry in the logs
 * folder, offer to launch a debugger and rethrow, or mail the report and end the process. The only
 * mutable state is the detail-visibility flag, which the link toggles and Run applies at startup.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using QuataTix.ExceptionHandler.Components;
using QuataTix.ExceptionHandler.Interfaces;

namespace QuataTix.ExceptionHandler.Controllers
{
    public class ErrorHandlerController
    {
        private readonly Exception _exception;
        private readonly IErrorHandlerForm _view;
        /// <summary>
        /// Starts false, so Run opens the dialog at the collapsed height with the report box
        /// hidden.
        /// </summary>
        private bool _isDetailShow;

        public ErrorHandlerController(Exception exception, IErrorHandlerForm errorHandlerForm)
        {
            _view = errorHandlerForm;
            _exception = exception;
            SubscribeEvents();
        }

        private void SubscribeEvents()
        {
            _view.SendButtonClick += SendButtonClick;
            _view.ShowErrorLinkClick += ShowErrorLink;
            _view.LogFileLinkClick += LogFileLinkClick;
            _view.DebugButtonClick += DebugButtonClick;
        }

        /// <summary>
        /// Mails the user's extra text, the generated report and the reply address to the
        /// programmer address. Either outcome shows a message box and exits with code 0 when it
        /// returns OK.
        /// </summary>
        private void SendButtonClick()
        {
            try
            {
                var text = $"Additional information: {_view.ExceptionDetailText} \n " +
                           $"Error: {_view.ExceptionInfoText} \n " +
                           $"Reply Email: {_view.ReplyEmail}";

                MailSender.SendEmail(Settings.ProgrammerEmail, null, Settings.ProgrammerEmail, text,
                    Settings.ExceptionSubject);

                if (_view.ShowInfoMessageBox("Error information was sent.\nThe application will be closed.", "Done") ==
                    MessageBoxResult.OK)
                    Environment.Exit(0);
            }
            catch
            {
                if (_view.ShowErrorMessageBox(
                        "Failed to send error information to the developer.\nThe application will be closed.",
                        "Error") == MessageBoxResult.OK)
                    Environment.Exit(0);
            }
        }

        private void ShowErrorLink()
        {
            _isDetailShow = !_isDetailShow;
            ShowDetailInfoException(_isDetailShow);
        }

        private void DebugButtonClick()
        {
            if (_view.ShowQuestionDialog("Attach debugger?", "Debug"))
            {
                // Debugger.Launch returns true when a debugger is attached or launched; only then
                // is the original exception rethrown out of the click handler so the debugger
                // breaks on it.
                if (Debugger.Launch()) throw _exception;
            }
        }

        private void LogFileLinkClick()
        {
            // Resolved against the current working directory, which need not be the executable's
            // folder.
            var logsPath = Environment.CurrentDirectory + "/logs";
            var filePath = GetCurrentLogPath(logsPath);

            if (string.IsNullOrEmpty(filePath))
            {
                _view.ShowErrorMessageBox("Current log not found in:\n" + logsPath, "Log not found");
                return;
            }

            // UseShellExecute opens the file with the program the shell associates with its
            // extension.
            Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
        }

        private void ShowDetailInfoException(bool isShow)
        {
            // 515 leaves room for the report box; 256 is the collapsed size.
            _view.SetHeight(isShow ? 515 : 256);
            _view.ShowExceptionInfoTextBox(isShow);
        }

        public void Run()
        {
            ShowDetailInfoException(_isDetailShow);

            // Report order: message, local time, the full exception ToString, then the inner
            // exception and its stack trace; with no inner exception those two headers are
            // followed by empty text.
            var text = $"An unexpected error occurred: {_exception.Message}" + Environment.NewLine +
                       $"Time: {DateTime.Now} " + Environment.NewLine +
                       _exception + Environment.NewLine +
                       $"InnerException: " + "\n " + _exception.InnerException + Environment.NewLine +
                       $"InnerException StackTrace: " + "\n  " +
                       (_exception.InnerException != null ? _exception.InnerException.StackTrace : string.Empty) +
                       Environment.NewLine;
            _view.ExceptionInfoText = text;
            // Appends the programmer address to the form's message label.
            _view.UpdateContactEmail(Settings.ProgrammerEmail);
            _view.ShowViewDialog();
        }

        /// <summary>
        /// Returns the full path of the entry with the latest creation time, or an empty string
        /// when the folder is missing or empty. GetFileSystemInfos also returns subdirectories, so
        /// a folder can be picked. An entry must be newer than 1 Jan 1990 to replace the empty
        /// default, and ties keep the first one enumerated.
        /// </summary>
        private static string GetCurrentLogPath(string logsDir)
        {
            if (!Directory.Exists(logsDir))
                return string.Empty;

            var filesInfo = new DirectoryInfo(logsDir).GetFileSystemInfos();
            var lastDateTime = new DateTime(1990, 1, 1);
            var lastFilePath = string.Empty;

            if (filesInfo.Length == 0)
                return string.Empty;

            foreach (var fileInfo in filesInfo)
                if (lastDateTime < fileInfo.CreationTime)
                {
                    lastDateTime = fileInfo.CreationTime;
                    lastFilePath = fileInfo.FullName;
                }

            return lastFilePath;
        }
    }
}
