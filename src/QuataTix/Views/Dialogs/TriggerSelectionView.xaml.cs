using System.Windows;
using System.Windows.Controls;
using QuataTix.ViewModels.Dialogs;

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

        /// <summary>
        /// Closes the dialog with the trigger as set.
        /// </summary>
        private void OnConfirmClick(object sender, RoutedEventArgs e)
        {
            ((TriggerSelectionViewModel)DataContext).Confirm();
        }

        /// <summary>
        /// Closes the dialog without a trigger.
        /// </summary>
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            ((TriggerSelectionViewModel)DataContext).Cancel();
        }
	}
}
