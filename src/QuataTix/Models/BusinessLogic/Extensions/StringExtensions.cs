namespace QuataTix.Models.BusinessLogic.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// "time" gives "Time"; an empty string comes back unchanged.
        /// </summary>
        public static string WithUpperFirstChar(this string value) =>
            string.IsNullOrEmpty(value) ? value : char.ToUpperInvariant(value[0]) + value.Substring(1);
    }
}
