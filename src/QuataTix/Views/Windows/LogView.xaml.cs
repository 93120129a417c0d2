using System.Windows.Controls;

namespace QuataTix.Views.Windows
{
    /// <summary>
    /// Логика взаимодействия для LogView.xaml
    /// </summary>
    public partial class LogView : UserControl
    {
        /// <summary>
        /// Code-behind adds no logic; the XAML declares the log's name above an empty
        /// FlowDocumentScrollViewer.
        /// </summary>
        public LogView()
        {
            // Builds the XAML tree; ScrollViewer field is null until this runs.
            InitializeComponent();
        }
    }
}
