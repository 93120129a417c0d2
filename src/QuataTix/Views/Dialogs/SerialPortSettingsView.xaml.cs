using Abt.Controls.SciChart.Drawing.Common;
using System.Windows;
using QuataTix.ViewModels.Dialogs;

namespace QuataTix.Views.Dialogs
{
	/// <summary>
	/// SerialPortSettingsView.xaml 的交互逻辑
	/// </summary>
	public partial class SerialPortSettingsView
	{
		/// <summary>
		/// Loads the matching XAML; the root dialog is built here.
		/// </summary>
		public SerialPortSettingsView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Probes the port with the chosen settings; the view model closes the dialog either way.
		/// </summary>
		private void OnOpenClick(object sender, RoutedEventArgs e)
		{
			((SerialPortSettingsViewModel)DataContext).Open();
		}

		/// <summary>
		/// Closes the dialog without settings.
		/// </summary>
		private void OnCancelClick(object sender, RoutedEventArgs e)
		{
			((SerialPortSettingsViewModel)DataContext).Cancel();
		}
    }
}
