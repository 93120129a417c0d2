// Stand-in for MahApps.Metro (not served): the settings of a message or progress dialog.
using System.Windows;

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// Button texts and look of a message or progress dialog. The stand-in does not animate and
    /// draws every colour scheme alike.
    /// </summary>
    public class MetroDialogSettings
    {
        public string AffirmativeButtonText { get; set; } = "OK";

        public string NegativeButtonText { get; set; } = "Cancel";

        public bool AnimateShow { get; set; }

        public bool AnimateHide { get; set; }

        /// <summary>
        /// Merged into the dialog's resources.
        /// </summary>
        public ResourceDictionary CustomResourceDictionary { get; set; }

        public MetroDialogColorScheme ColorScheme { get; set; }

        public MessageDialogResult DefaultButtonFocus { get; set; }
    }
}
