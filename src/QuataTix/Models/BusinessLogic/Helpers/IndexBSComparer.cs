using System;
using System.Collections.Generic;

namespace QuataTix.Models.BusinessLogic.Helpers
{
    /// <summary>
    /// Orders IndexBS strings such as "p2" and "p10" by their number, so p2 comes before p10.
    /// Strings without a number after the letter are ordered as plain text after the numbered ones.
    /// </summary>
    public class IndexBSComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            var xIsNumber = TryGetNumber(x, out var xNumber);
            var yIsNumber = TryGetNumber(y, out var yNumber);
            if (xIsNumber && yIsNumber)
                return xNumber.CompareTo(yNumber);
            if (xIsNumber != yIsNumber)
                return xIsNumber ? -1 : 1;
            return string.CompareOrdinal(x, y);
        }

        private static bool TryGetNumber(string indexBS, out int number)
        {
            number = 0;
            return indexBS != null && int.TryParse(indexBS.TrimStart('p', 'P'), out number);
        }
    }
}
