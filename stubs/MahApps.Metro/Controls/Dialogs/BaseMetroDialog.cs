// Stand-in for MahApps.Metro (not served): the base of the dialogs shown inside a MetroWindow.
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// Content of a dialog shown over a <see cref="MetroWindow"/>'s content.
    /// </summary>
    public abstract class BaseMetroDialog : ContentControl
    {
    }
}
