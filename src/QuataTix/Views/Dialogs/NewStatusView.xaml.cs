using System.Windows;
using QuataTix.ViewModels.Dialogs;

namespace QuataTix.Views.Dialogs
{

	public partial class NewStatusView
	{
		/// <summary>
		/// Loads the matching XAML; the root dialog is built here.
		/// </summary>
		public NewStatusView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Adds the status through the view model, which closes the dialog unless adding fails.
		/// </summary>
		private void OnAddClick(object sender, RoutedEventArgs e)
		{
			((NewStatusViewModel)DataContext).Add();
		}

		/// <summary>
		/// Closes the dialog without adding.
		/// </summary>
		private void OnCancelClick(object sender, RoutedEventArgs e)
		{
			((NewStatusViewModel)DataContext).Cancel();
		}
	}
	
}
