using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.Infrastructure
{
    /// <summary>
    /// Класс-помощник для запуска приложения с определённой локализацией.
    /// </summary>
    public static class LocalizationHelper
    {
        /// <summary>
        /// Метод, возвращающий локализацию свойств.
        /// </summary>
        /// <returns>Определённая локализация.</returns>
        public static string GetLocalizedProperty(this object obj, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // With no property name or object, an empty string is returned.
            if (propertyName == null || obj == null)
                return string.Empty;
            // Any culture other than ru-RU and zh-CN falls back to the English variant.
            string lang = LocalizeDictionary.CurrentCulture.Name switch
            {
                "ru-RU" => "Rus",
                "zh-CN" => "Zho",
                _ => "Eng"
            };
            // Reads a sibling property named with the language suffix, for example Name gives
            // NameRus; a missing property or null value gives an empty string.
            return obj.GetType().GetProperty(propertyName + lang)?.GetValue(obj)?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Returns the string of the key in the current culture, from the program's string table.
        /// </summary>
        /// <returns>The localized string, or null when the table lacks the key.</returns>
        public static string Localize(this string key)
        {
            return LocExtension.GetLocalizedValue<string>(key);
        }
    }
}
