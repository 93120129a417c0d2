using System.Windows;
using System.Windows.Data;
using QuataTix.ViewModels.Workspace;
using QuataTix.Views.Behaviors;

namespace QuataTix.Views.Workspace
{
    /// <summary>
    /// Interaction logic for FunctionalGeneratorSettingsView.xaml
    /// </summary>
    public partial class FunctionalGeneratorSettingsView
    {
        public FunctionalGeneratorSettingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Focus is moved from Surface to FocusDefault, which keeps this behaviour out of the view
        /// model.
        /// </summary>
        private void RemoveFocus(object sender, RoutedEventArgs e) =>
            DependencyObjectExtension.RemoveFocus(Surface, FocusDefault, e);

        /// <summary>
        /// A changed setting redraws the preview.
        /// </summary>
        private void OnSettingsUpdated(object sender, DataTransferEventArgs e) =>
            (DataContext as FunctionalGeneratorSettingsViewModel)?.ScheduleRedrawOperation();

        /// <summary>
        /// A chosen unit goes into the unit parameters, which redraws the preview.
        /// </summary>
        private void OnUnitsUpdated(object sender, DataTransferEventArgs e)
        {
            e.Handled = true;
            (DataContext as FunctionalGeneratorSettingsViewModel)?.UpdateInternalInstructionParameterUnits();
        }

        /// <summary>
        /// The edited value is committed, then the settings are written to the drive.
        /// </summary>
        private void SaveSettings(object sender, RoutedEventArgs e)
        {
            RemoveFocus(sender, e);
            (DataContext as FunctionalGeneratorSettingsViewModel)?.SaveFunctionalGeneratorSettings();
        }
    }
}
