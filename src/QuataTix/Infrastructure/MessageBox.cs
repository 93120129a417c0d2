/*
 * Shows a message dialog over the main application window from any thread. Each method moves to
 * the UI thread, finds the first open QuataTixView window, builds dialog settings with a localized
 * OK button and a custom button style, and starts a single-button MahApps message dialog.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Linq;
using System.Windows;
using QuataTix.Views.Windows;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.Infrastructure
{
    /// <summary>
    /// Помощник по открытию модального окна-сообщения.
    /// </summary>
    public static class MessageBox
    {
        public static void Show(string message, string title)
        {
            // Invoke runs the lambda synchronously on the UI thread, because window lookup and
            // dialog creation must happen there; the caller is blocked only until the dialog has
            // been started.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var mainWindow = Application.Current.Windows.OfType<QuataTixView>().FirstOrDefault();
                var settings = new MetroDialogSettings()
                {
                    AffirmativeButtonText = LocExtension.GetLocalizedValue<string>("Box_OkButtonText"),
                    AnimateShow = false,
                    AnimateHide = true,
                    CustomResourceDictionary = new ResourceDictionary()
                    {
                        Source = new System.Uri("Views/Styles/MessageBoxButton.xaml",
                            System.UriKind.RelativeOrAbsolute)
                    }
                };
                // The returned task is not awaited, so Show returns before the user presses OK and
                // reports no result.
                mainWindow.ShowMessageAsync(title, message, MessageDialogStyle.Affirmative, settings);
            });
        }

        /// <summary>
        /// Works like Show, but uses inverted colors and the localized "Box_Error" string as the
        /// title instead of a caller-supplied one.
        /// </summary>
        public static void ShowError(string errorMessage)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                var mainWindow = Application.Current.Windows.OfType<QuataTixView>().FirstOrDefault();
                var settings = new MetroDialogSettings()
                {
                    AffirmativeButtonText = LocExtension.GetLocalizedValue<string>("Box_OkButtonText"),
                    ColorScheme = MetroDialogColorScheme.Inverted,
                    AnimateShow = false,
                    AnimateHide = true,
                    CustomResourceDictionary = new ResourceDictionary()
                    {
                        Source = new System.Uri("Views/Styles/MessageBoxButton.xaml",
                            System.UriKind.RelativeOrAbsolute)
                    }
                };
                mainWindow.ShowMessageAsync(LocExtension.GetLocalizedValue<string>("Box_Error"), errorMessage, MessageDialogStyle.Affirmative,
                    settings);
            });
        }
    }
}
