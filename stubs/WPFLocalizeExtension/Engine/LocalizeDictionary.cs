// Replacement for WPFLocalizeExtension (not served): the culture the program's strings are read in.
using System.ComponentModel;
using System.Globalization;

namespace WPFLocalizeExtension.Engine
{
    /// <summary>
    /// Holds the culture the program's strings are read in and tells of its change.
    /// </summary>
    public class LocalizeDictionary : INotifyPropertyChanged
    {
        private CultureInfo _culture = CultureInfo.CurrentUICulture;

        /// <summary>
        /// The one dictionary of the program.
        /// </summary>
        public static LocalizeDictionary Instance { get; } = new LocalizeDictionary();

        /// <summary>
        /// The culture of <see cref="Instance"/>.
        /// </summary>
        public static CultureInfo CurrentCulture => Instance.Culture;

        /// <summary>
        /// The culture strings are read in; never null. Setting it makes it the current thread's
        /// culture and UI culture, then raises <see cref="PropertyChanged"/> on the calling thread.
        /// </summary>
        public CultureInfo Culture
        {
            get => _culture;
            set
            {
                _culture = value;
                CultureInfo.CurrentCulture = value;
                CultureInfo.CurrentUICulture = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Culture)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
