using System.Globalization;
using System.Windows.Controls;
using System.Windows.Media;
using QuataTix.Views.Behaviors;
using WPFLocalizeExtension.Engine;

namespace QuataTix.Views.InternalControls
{
    /// <summary>
    /// A view whose texts follow the program's language: when the culture changes, or when the
    /// view is attached again after a change, its localized bindings are read anew.
    /// </summary>
    public class LocalizedUserControl : UserControl
    {
        private CultureInfo _culture = LocalizeDictionary.Instance.Culture;

        public LocalizedUserControl()
        {
            LocalizeDictionary.Instance.PropertyChanged += (sender, args) => Dispatcher.Invoke(CheckLocale);
        }

        /// <summary>
        /// Updates the bindings when the culture differs from the one last shown.
        /// </summary>
        public void CheckLocale()
        {
            if (Equals(_culture, LocalizeDictionary.Instance.Culture))
                return;
            _culture = LocalizeDictionary.Instance.Culture;
            UpdateBindings();
        }

        protected virtual void UpdateBindings()
        {
            this.UpdateAllBindings();
        }

        /// <summary>
        /// The first descendant of the given type, depth first, or null.
        /// </summary>
        protected static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = (Visual)VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                    return found;
                found = GetVisualChild<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
