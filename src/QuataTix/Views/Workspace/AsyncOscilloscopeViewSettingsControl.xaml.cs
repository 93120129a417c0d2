using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Media.Animation;
using QuataTix.Models.POCO;
using QuataTix.ViewModels.Workspace;

namespace QuataTix.Views.Workspace
{
    /// <summary>
    /// Логика взаимодействия для AsyncOscilloscopeViewSettingsControl.xaml
    /// </summary>
    public partial class AsyncOscilloscopeViewSettingsControl : InternalControls.LocalizedUserControl
    {
        public AsyncOscilloscopeViewSettingsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shared Click handler for the settings buttons. Clearing only keyboard focus would leave
        /// the logical focus stored in the content's focus scope.
        /// </summary>
        private void RemoveFocus(object sender, RoutedEventArgs e)
        {
            Keyboard.ClearFocus();
            // If Content is not a DependencyObject, the cast yields null and is passed on.
            FocusManager.SetFocusedElement(Content as DependencyObject, null);
        }

        private AsyncOscilloscopeViewModel ViewModel => DataContext as AsyncOscilloscopeViewModel;

        /// <summary>
        /// A signal chosen for a channel (its number in the combo box's tag) goes to the drive.
        /// </summary>
        private void OnChannelUpdated(object sender, DataTransferEventArgs e) =>
            ViewModel?.ChannelSelected(int.Parse((string)((FrameworkElement)sender).Tag));

        /// <summary>
        /// A chosen sampling rate goes to the drive.
        /// </summary>
        private void OnFrequencyUpdated(object sender, DataTransferEventArgs e) => ViewModel?.UpdateFrequency();

        private void OnChangeTriggerClick(object sender, RoutedEventArgs e)
        {
            RemoveFocus(sender, e);
            ViewModel?.ChangeTrigger();
        }

        private void OnSaveOscillogramClick(object sender, RoutedEventArgs e)
        {
            RemoveFocus(sender, e);
            ViewModel?.SaveOscillogram();
        }

        private void OnSelectSignalClick(object sender, RoutedEventArgs e)
        {
            RemoveFocus(sender, e);
            ViewModel?.SelectSignal();
        }

        private void OnAddLogicSignalClick(object sender, RoutedEventArgs e) => ViewModel?.AddLogicSignal();

        private void OnStopSelectSignalClick(object sender, RoutedEventArgs e) => ViewModel?.StopSelectSignal();

        /// <summary>
        /// Removes the logic signal of the list item whose button was clicked.
        /// </summary>
        private void OnLogicSignalRemoveClick(object sender, RoutedEventArgs e) =>
            ViewModel?.OnLogicSignalRequestRemove((LogicOscilloscopeSignal)((FrameworkElement)sender).DataContext);
    }
}
