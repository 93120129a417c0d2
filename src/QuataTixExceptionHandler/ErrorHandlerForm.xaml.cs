/*
 * Code-behind for the WPF error dialog that implements IErrorHandlerForm. It forwards button
 * clicks and link-label mouse-ups as parameterless events, and exposes its text boxes, height and
 * message boxes as plain members, so the controller never touches controls. The constructor builds
 * the controls before subscribing, because the handlers attach to named elements.
 */
using System;
using System.Windows;
using QuataTix.ExceptionHandler.Interfaces;

namespace QuataTix.ExceptionHandler
{
    /// <summary>
    ///     Логика взаимодействия для ErrorHandlerForm.xaml
    /// </summary>
    public partial class ErrorHandlerForm : IErrorHandlerForm
    {
        public ErrorHandlerForm()
        {
            InitializeComponent();
            SubscribeEvents();
        }

        private void SubscribeEvents()
        {
            // Null-conditional invoke turns a click with no subscriber into a no-op.
            SendButton.Click += (sender, e) => { SendButtonClick?.Invoke(); };
            DebugButton.Click += (sender, e) => { DebugButtonClick?.Invoke(); };
            // MouseUp fires on release of any mouse button, not only the left one.
            ShowErrorLinkLabel.MouseUp += (sender, e) => ShowErrorLinkClick?.Invoke();
            LogFileLinkLabel.MouseUp += (sender, e) => LogFileLinkClick?.Invoke();
        }

        public event Action SendButtonClick;
        public event Action ShowErrorLinkClick;
        public event Action LogFileLinkClick;
        public event Action DebugButtonClick;

        public string ExceptionInfoText
        {
            get { return ExceptionInfoTextBox.Text; }
            set { ExceptionInfoTextBox.Text = value; }
        }

        public string ExceptionDetailText
        {
            get { return DetailInfoTextBox.Text; }
            set { DetailInfoTextBox.Text = value; }
        }

        public string ReplyEmail
        {
            get { return ReplyEmailTextBox.Text; }
        }

        public void SetHeight(int height)
        {
            Height = height;
        }

        public void ShowExceptionInfoTextBox(bool isShow)
        {
            // Collapsed removes the box from layout rather than just hiding it, which matches the
            // height change the controller makes.
            ExceptionInfoTextBox.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
        }

        public MessageBoxResult ShowInfoMessageBox(string text, string caption)
        {
            return MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public MessageBoxResult ShowErrorMessageBox(string text, string caption)
        {
            // Hand shows the same stop-sign icon as MessageBoxImage.Error.
            return MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        public bool ShowQuestionDialog(string text, string caption)
        {
            var result = MessageBox.Show(text, caption, MessageBoxButton.YesNo, MessageBoxImage.Question);
            // Any result other than Yes, including closing the box, counts as no.
            return result == MessageBoxResult.Yes;
        }

        public void ShowViewDialog()
        {
            // Blocks the caller until the window closes.
            ShowDialog();
        }

        public void UpdateContactEmail(string contactEmail)
        {
            // Appends to the existing label text, so each call adds another copy of the address.
            MessageLabel.Text += contactEmail;
        }
    }
}
