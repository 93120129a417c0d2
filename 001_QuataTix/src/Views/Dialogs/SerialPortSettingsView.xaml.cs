using Abt.Controls.SciChart.Drawing.Common;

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
    }
}
