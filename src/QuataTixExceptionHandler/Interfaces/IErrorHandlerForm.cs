/*
 * Abstracts the error dialog as parameterless events for user actions, plus members that read and
 * write its texts, resize it and show message boxes, so the controller can drive any
 * implementation.
 */
using System;
using System.Windows;

namespace QuataTix.ExceptionHandler.Interfaces
{
    public interface IErrorHandlerForm
    {
        event Action SendButtonClick;
        event Action ShowErrorLinkClick;
        event Action LogFileLinkClick;
        event Action DebugButtonClick;

        void SetHeight(int height);
        string ExceptionInfoText { get; set; }
        string ExceptionDetailText { get; set; }
        /// <summary>
        /// Read-only, because the controller only reads the address the user typed.
        /// </summary>
        string ReplyEmail { get; }
        void ShowExceptionInfoTextBox(bool isShow);
        MessageBoxResult ShowInfoMessageBox(string text, string caption);
        MessageBoxResult ShowErrorMessageBox(string text, string caption);
        bool ShowQuestionDialog(string text, string caption);
        void ShowViewDialog();
        void UpdateContactEmail(string contactEmail);
    }
}
