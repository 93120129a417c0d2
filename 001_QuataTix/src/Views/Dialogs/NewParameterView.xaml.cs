using Abt.Controls.SciChart.Drawing.Common;

namespace QuataTix.Views.Dialogs
{
	/// <summary>
	/// NewParameterView.xaml 的交互逻辑
	/// </summary>
	public partial class NewParameterView
	{
        /// <summary>
        /// Loads the matching XAML; the root dialog is built here.
        /// </summary>
        public NewParameterView()
		{
			// Must run before any other use of the dialog's content.
			InitializeComponent();
		}
    }
}
