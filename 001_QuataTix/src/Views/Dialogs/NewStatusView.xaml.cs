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
	}
	
}
