using System.Windows;
using QuataTix.ViewModels.Dialogs;

namespace QuataTix.Views.Dialogs
{
	/// <summary>
	/// StressTestSafetyWarningView.xaml 的交互逻辑
	/// </summary>
	public partial class StressTestSafetyWarningView
	{
		/// <summary>
		/// Loads the matching XAML; the root dialog is built here.
		/// </summary>
		public StressTestSafetyWarningView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Closes the dialog with consent to the stress test.
		/// </summary>
		private void OnConfirmClick(object sender, RoutedEventArgs e)
		{
			((StressTestSafetyWarningViewModel)DataContext).Confirm();
		}

		/// <summary>
		/// Closes the dialog without consent.
		/// </summary>
		private void OnCancelClick(object sender, RoutedEventArgs e)
		{
			((StressTestSafetyWarningViewModel)DataContext).Cancel();
		}
	}
}
