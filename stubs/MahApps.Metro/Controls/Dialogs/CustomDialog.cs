// Stand-in for MahApps.Metro (not served): the root of the program's dialog views.
namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// A dialog whose content is given by its XAML.
    /// </summary>
    public class CustomDialog : BaseMetroDialog
    {
    }
}
