using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace QuataTix.Models.BusinessLogic.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The values become the real parts, with zero imaginary parts.
        /// </summary>
        public static Complex[] ToComplex(this IEnumerable<double> values) => values.Select(v => new Complex(v, 0)).ToArray();

        /// <summary>
        /// The first half of the elements: the positive frequencies of a spectrum.
        /// </summary>
        public static IEnumerable<T> TakeHalf<T>(this IEnumerable<T> source)
        {
            var list = source as IReadOnlyCollection<T> ?? source.ToList();
            return list.Take(list.Count / 2);
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }
    }
}
