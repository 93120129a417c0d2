// Replacement for WPFLocalizeExtension (not served): reads the program's string table.
using System.Globalization;
using System.Reflection;
using System.Resources;
using WPFLocalizeExtension.Engine;

namespace WPFLocalizeExtension.Extensions
{
    /// <summary>
    /// Reads a localized value by its key from the program's string table: the resources
    /// <c>QuataTix.Resources.Strings</c> (the file <c>Resources/Strings.resx</c>) of the assembly
    /// <c>QuataTix</c>, found by that fixed name both in the program and in its tests. The table
    /// is neutral (English); a culture with no table of its own reads it too.
    /// </summary>
    public static class LocExtension
    {
        private static readonly ResourceManager Strings =
            new ResourceManager("QuataTix.Resources.Strings", Assembly.Load("QuataTix"));

        /// <summary>
        /// The value of <paramref name="key"/> in the current culture of
        /// <see cref="LocalizeDictionary"/>; the default of <typeparamref name="T"/> when the table
        /// lacks the key.
        /// </summary>
        public static T GetLocalizedValue<T>(this string key)
        {
            return GetLocalizedValue<T>(key, null);
        }

        /// <summary>
        /// The value of <paramref name="key"/> in <paramref name="culture"/>, or in the current
        /// culture of <see cref="LocalizeDictionary"/> when it is null; the default of
        /// <typeparamref name="T"/> when the table lacks the key. The callers pass no target.
        /// </summary>
        public static T GetLocalizedValue<T>(string key, CultureInfo culture, object target = null)
        {
            return Strings.GetObject(key, culture ?? LocalizeDictionary.Instance.Culture) is T value ? value : default;
        }

        /// <summary>
        /// The value of <paramref name="key"/> in the current culture of
        /// <see cref="LocalizeDictionary"/>. The callers pass no converter (a WPF
        /// <c>IValueConverter</c>, typed <c>object</c> here so that this replacement holds no WPF
        /// type) and no converter parameter.
        /// </summary>
        public static T GetLocalizedValue<T>(string key, object converter, object converterParameter)
        {
            return GetLocalizedValue<T>(key, null);
        }
    }
}
