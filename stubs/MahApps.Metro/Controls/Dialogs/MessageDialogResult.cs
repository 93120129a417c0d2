// Stand-in for MahApps.Metro (not served): the button a dialog was closed with.
namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// A dialog button.
    /// </summary>
    public enum MessageDialogResult
    {
        Negative,
        Affirmative
    }
}
