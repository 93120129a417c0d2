using System.Windows.Controls;

namespace QuataTix.Views.Dialogs
{
    public partial class SerialNumberSettingView
    {
        /// <summary>
        /// Loads the matching XAML; the root dialog is built here.
        /// </summary>
        public SerialNumberSettingView()
        {
            InitializeComponent();
        }
    }
}
