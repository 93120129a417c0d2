// Stand-in for MahApps.Metro (not served): the colours of a dialog.
namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// The colour scheme of a dialog; the stand-in draws every scheme alike.
    /// </summary>
    public enum MetroDialogColorScheme
    {
        Theme,
        Inverted
    }
}
