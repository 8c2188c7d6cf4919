/*
 * Adds a null-safe emptiness test for any sequence, checking at most one element.
 */
using System.Collections.Generic;
using System.Linq;

namespace beltenix.Helpers
{
    public static class Extensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }
    }
}
