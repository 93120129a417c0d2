// Stand-in for MahApps.Metro (not served): showing and hiding dialogs over a MetroWindow.
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// Shows dialogs over a window's content until they are hidden. Called on the window's
    /// thread, once the window is shown.
    /// </summary>
    public static class MetroWindowDialogExtensions
    {
        /// <summary>
        /// Lays the dialog over the window's content; the task completes once it is shown.
        /// </summary>
        public static Task ShowMetroDialogAsync(this MetroWindow window, BaseMetroDialog dialog)
        {
            var content = (UIElement) window.Content;
            AdornerLayer.GetAdornerLayer(content).Add(new DialogAdorner(content, dialog));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Takes the dialog away from the window; the task completes once it is hidden.
        /// </summary>
        public static Task HideMetroDialogAsync(this MetroWindow window, BaseMetroDialog dialog)
        {
            var content = (UIElement) window.Content;
            var layer = AdornerLayer.GetAdornerLayer(content);
            var adorners = layer.GetAdorners(content) ?? new Adorner[0];
            foreach (var adorner in adorners.OfType<DialogAdorner>().Where(a => a.Dialog == dialog))
            {
                layer.Remove(adorner);
                adorner.Release();
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Shows the title, the message and the affirmative button; the task completes when the
        /// button is pressed and the dialog is hidden.
        /// </summary>
        public static Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title,
            string message, MessageDialogStyle style = MessageDialogStyle.Affirmative,
            MetroDialogSettings settings = null)
        {
            settings = settings ?? new MetroDialogSettings();
            var result = new TaskCompletionSource<MessageDialogResult>();
            var affirmativeButton = CreateButton(settings.AffirmativeButtonText);
            var dialog = CreateDialog(settings, title, new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap },
                affirmativeButton);
            affirmativeButton.IsDefault = true;
            affirmativeButton.Click += async (sender, args) =>
            {
                await window.HideMetroDialogAsync(dialog);
                result.TrySetResult(MessageDialogResult.Affirmative);
            };
            window.ShowMetroDialogAsync(dialog);
            return result.Task;
        }

        /// <summary>
        /// Shows the title, the message, a progress bar and, when cancelable, a cancel button
        /// with the negative button text. The task is completed when it is returned.
        /// </summary>
        public static Task<ProgressDialogController> ShowProgressAsync(this MetroWindow window, string title,
            string message, bool isCancelable = false, MetroDialogSettings settings = null)
        {
            settings = settings ?? new MetroDialogSettings();
            var messageBlock = new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap };
            var progressBar = new ProgressBar { Height = 6, Margin = new Thickness(0, 10, 0, 0) };
            var cancelButton = CreateButton(settings.NegativeButtonText);
            cancelButton.Visibility = isCancelable ? Visibility.Visible : Visibility.Collapsed;
            var dialog = CreateDialog(settings, title, messageBlock, progressBar, cancelButton);
            window.ShowMetroDialogAsync(dialog);
            return Task.FromResult(new ProgressDialogController(window, dialog, messageBlock, progressBar, cancelButton));
        }

        private static CustomDialog CreateDialog(MetroDialogSettings settings, string title,
            params UIElement[] elements)
        {
            var panel = new StackPanel();
            panel.Children.Add(new TextBlock
            {
                Text = title,
                FontSize = 20,
                Margin = new Thickness(0, 0, 0, 10),
                TextWrapping = TextWrapping.Wrap
            });
            foreach (var element in elements)
            {
                panel.Children.Add(element);
            }

            var dialog = new CustomDialog { Content = panel };
            if (settings.CustomResourceDictionary != null)
            {
                dialog.Resources.MergedDictionaries.Add(settings.CustomResourceDictionary);
            }

            return dialog;
        }

        private static Button CreateButton(string text)
        {
            return new Button
            {
                Content = text,
                MinWidth = 80,
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Right
            };
        }
    }
}
