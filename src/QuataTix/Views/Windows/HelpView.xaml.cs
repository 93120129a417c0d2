using System;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using QuataTix.Help;
using WPFLocalizeExtension.Engine;

namespace QuataTix.Views.Windows
{
    /// <summary>
    /// The help window's content: the help server's pages in the current language.
    /// </summary>
    public partial class HelpView : UserControl
    {
        public HelpView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The server was started by ShowHelp before the window opened.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Browser.Navigate(new Uri(IoC.Get<IHelpServer>().Address + LocalizeDictionary.CurrentCulture.Name + "/"));
        }
    }
}
