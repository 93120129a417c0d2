namespace QuataTix.Views.Dialogs
{
    /// <summary>
    /// NewOscilloscopeSignalView.xaml 的交互逻辑
    /// </summary>
    public partial class NewOscilloscopeSignalView
    {
        /// <summary>
        /// Loads the matching XAML; the root dialog is built here.
        /// </summary>
        public NewOscilloscopeSignalView()
        {
            // Must run before any other use of the dialog's content.
            InitializeComponent();
        }
    }
}
