using System.Windows;
using System.Windows.Controls;

namespace QuataTix.Views.Dialogs
{
	/// <summary>
	/// TriggerSelectionView.xaml 的交互逻辑
	/// </summary>
	public partial class TriggerSelectionView
	{
        public TriggerSelectionView()
        {
            // Creates ChannelBox, TriggerLevelBox and TimeSlider; they are null before this call.
            InitializeComponent();
        }
	}
}
