using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using QuataTix.ViewModels.Dialogs;
using QuataTix.Views.Windows;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.Infrastructure
{
    /// <summary>
    /// Класс для отбражения диалоговых окон.
    /// </summary>
    public class DialogManager : IDialogManager
    {
        /// <summary>
        /// Shared by every progress dialog; showing a new one replaces the controller the close
        /// methods act on.
        /// </summary>
        private Task<ProgressDialogController> _controllerTask;

        /// <summary>
        /// Асинхронно отображает модальное окно.
        /// </summary>
        /// <param name="viewModel">Окно</param>
        /// <returns></returns>
        public async Task ShowDialog(DialogViewModel viewModel)
        {
            // The view is found by Caliburn naming convention and must derive from
            // BaseMetroDialog.
            Type dialogType = ViewLocator.LocateTypeForModelType(viewModel.GetType(), null, null);
            BaseMetroDialog dialog = Activator.CreateInstance(dialogType) as BaseMetroDialog;
            if (dialog == null)
                throw new InvalidOperationException($"The view {dialogType} belonging to view model {viewModel.GetType()} " +
                                                    $"does not inherit from {typeof(BaseMetroDialog)}");

            dialog.DataContext = viewModel;
            // Uses the first open MetroWindow, which may not be the main view.
            MetroWindow mainWindow = Application.Current.Windows.OfType<MetroWindow>().First();

            await mainWindow.ShowMetroDialogAsync(dialog);
            // The dialog stays open until the view model completes its task.
            await viewModel.Task;
            await mainWindow.HideMetroDialogAsync(dialog);
        }
        
        /// <summary>
        /// Асинхронно отображает модальное окно и возвращает некоторый результат в качестве ответа.
        /// </summary>
        /// <returns></returns>
        public async Task<TResult> ShowDialog<TResult>(DialogViewModel<TResult> viewModel)
        {
            var dialogType = ViewLocator.LocateTypeForModelType(viewModel.GetType(), null, null);
            if (!(Activator.CreateInstance(dialogType) is BaseMetroDialog dialog))
            {
                throw new InvalidOperationException(
                    $"The view {dialogType} belonging to view model {viewModel.GetType()} " +
                    $"does not inherit from {typeof(BaseMetroDialog)}");
            }

            dialog.DataContext = viewModel;
            // This overload and the progress dialogs look only for the main view type; First
            // throws if it is not open.
            var mainWindow = Application.Current.Windows.OfType<QuataTixView>().First();
            await mainWindow.ShowMetroDialogAsync(dialog);
            var result = await viewModel.Task;
            await mainWindow.HideMetroDialogAsync(dialog);
            return result;
        }

        /// <summary>
        /// Отображает модальное окно.
        /// </summary>
        /// <param name="header">Заголовок диалогового окна</param>
        /// <param name="message">Сообжение в диалоговом окне</param>
        public async Task ShowProgressDialog(string header, string message)
        {
            MetroDialogSettings settings = new MetroDialogSettings()
            {
                NegativeButtonText = LocExtension.GetLocalizedValue<string>("Box_OkButtonText"),
                AnimateShow = true,
                AnimateHide = false,
                DefaultButtonFocus = MessageDialogResult.Negative
            };

            _controllerTask =
                Application.Current.Windows.OfType<QuataTixView>().First().ShowProgressAsync(header, message,
                    false, settings);
            var controller = await _controllerTask;
            // No percentage is reported; the bar runs indeterminate.
            controller.SetIndeterminate();
        }

        /// <summary>
        /// Отображает модальное окно.
        /// </summary>
        /// <param name="header">Заголовок диалогового окна</param>
        /// <param name="message">Сообжение в диалоговом окне</param>
        /// <param name="cancelHandler">Событие при нажатии на негативную кнопку</param>
        public async Task ShowProgressDialog(string header, string message, EventHandler cancelHandler,
            string cancelMessage)
        {
            MetroDialogSettings settings = new MetroDialogSettings()
            {
                NegativeButtonText = LocExtension.GetLocalizedValue<string>("Progress_NegativeButtonText"),
                AnimateShow = true,
                AnimateHide = false,
                DefaultButtonFocus = MessageDialogResult.Negative,
            };

            _controllerTask =
                Application.Current.Windows.OfType<QuataTixView>().First().ShowProgressAsync(header, message,
                    true, settings);
            var controller = await _controllerTask;
            // The first handler replaces the text with the cancel message; the dialog stays open
            // until closed by a call here.
            controller.Canceled += (sender, args) => controller.SetMessage(cancelMessage);
            controller.Canceled += cancelHandler;
            controller.SetIndeterminate();
        }

        /// <summary>
        /// Закрывает модальное окно с сообщением в качестве уведомления.
        /// </summary>
        /// <param name="header">Заголовок диалогового окна</param>
        /// <param name="message">Сообжение в диалоговом окне</param>
        public async void CloseProgressDialog(string header, string message)
        {
            // Async void: waits for the dialog to have opened before closing it, then shows the
            // notice.
            var controller = await _controllerTask;
            await controller.CloseAsync();
            MessageBox.Show(message, header);
        }

        /// <summary>
        /// Закрывает модальное окно без сообщения
        /// </summary>
        public async Task CloseProgressDialogImmediately()
        {
            // Waits, without blocking the calling thread, until the dialog has opened; throws if no
            // progress dialog was ever shown.
            var controller = await _controllerTask;
            if (controller != null) await controller.CloseAsync();
        }
    }
}
