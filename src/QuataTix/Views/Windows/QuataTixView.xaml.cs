using System;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using QuataTix.Infrastructure;
using QuataTix.ViewModels.Windows;

namespace QuataTix.Views.Windows
{
    /// <summary>
    /// The main window: the active workspace screen, the menu and the status bar.
    /// </summary>
    public partial class QuataTixView : MetroWindow
    {
        public QuataTixView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A language menu item passes its culture name (Tag) to the view model.
        /// </summary>
        private void OnLanguageClick(object sender, RoutedEventArgs e)
        {
            ((QuataTixViewModel)DataContext).ChangeLanguage((string)((MenuItem)sender).Tag);
        }

        /// <summary>
        /// Saves the window state MetroWindowManager restores at the next start; the size only
        /// for a normal window.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            ApplicationSettings.SetSettingByKey("WindowMaximized", WindowState == WindowState.Maximized);
            if (WindowState == WindowState.Normal)
            {
                ApplicationSettings.SetSettingByKey("WindowHeight", Height);
                ApplicationSettings.SetSettingByKey("WindowWidth", Width);
            }
        }
    }
}
