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
	}
}
