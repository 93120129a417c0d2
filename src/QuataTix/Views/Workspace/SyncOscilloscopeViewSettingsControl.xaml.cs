using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using QuataTix.ViewModels.Workspace;

namespace QuataTix.Views.Workspace
{
    public partial class SyncOscilloscopeViewSettingsControl
    {
        /// <summary>
        /// Loads the XAML; TimeSlider stays null until this runs.
        /// </summary>
        public SyncOscilloscopeViewSettingsControl()
        {
            InitializeComponent();
        }

        private SyncOscilloscopeViewModel ViewModel => DataContext as SyncOscilloscopeViewModel;

        /// <summary>
        /// A signal chosen for channel 1 goes to the drive.
        /// </summary>
        private void OnChannelOneUpdated(object sender, DataTransferEventArgs e) => ViewModel?.ChannelOneSelected();

        /// <summary>
        /// A signal chosen for channel 2 goes to the drive.
        /// </summary>
        private void OnChannelTwoUpdated(object sender, DataTransferEventArgs e) => ViewModel?.ChannelTwoSelected();

        /// <summary>
        /// A chosen monitored frequency goes to the drive.
        /// </summary>
        private void OnFrequencyUpdated(object sender, DataTransferEventArgs e) => ViewModel?.UpdateFrequency();

        private void OnSaveOscillogramClick(object sender, RoutedEventArgs e) => ViewModel?.SaveOscillogram();
    }
}
