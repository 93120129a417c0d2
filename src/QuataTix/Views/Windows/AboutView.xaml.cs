/*
 * Code-behind for the About user control; its constructor only loads the markup-defined layout
 * through InitializeComponent, with no further logic.
 */
using Caliburn.Micro;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using QuataTix.ViewModels.Windows;

namespace QuataTix.Views.Windows
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView : UserControl
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
