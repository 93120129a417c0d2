// Stand-in for MahApps.Metro (not served): the buttons of a message dialog.
namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// Which buttons a message dialog shows.
    /// </summary>
    public enum MessageDialogStyle
    {
        /// <summary>
        /// The affirmative button only.
        /// </summary>
        Affirmative
    }
}
