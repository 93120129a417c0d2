/*
 * Code-behind for a settings view whose text boxes take Shift+Return as a line break and whose
 * grid refreshes after each inherited binding update.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using QuataTix.Views.InternalControls;

namespace QuataTix.Views.Workspace.Settings
{
    /// <summary>
    /// Interaction logic for ParameterDetailManagementView.xaml
    /// </summary>
    public partial class ParameterDetailManagementView
    {
        public ParameterDetailManagementView()
        {
            InitializeComponent();
        }

        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Plain Return passes through untouched; Shift must be held, and other modifiers may
            // be held too.
            if (e.Key == Key.Return && ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) > 0))
            {
                TextBox textBox = (TextBox)sender;
                int caretIndex = textBox.CaretIndex;
                // Any selection is kept, not replaced; caret 3 in abcdef gives abc, a line break,
                // def, and the caret is set back to 4 because setting Text moves it.
                textBox.Text = textBox.Text.Insert(caretIndex, "\n");
                textBox.CaretIndex = caretIndex + 1;
                // Stops other handlers from also acting on this Return.
                e.Handled = true;
            }
        }

        protected override void UpdateBindings()
        {
            base.UpdateBindings();
            MainDataGrid.Items.Refresh();
        }
    }
}
