/*
 * Picks a random element from any sequence using one shared Random instance. A null sequence
 * throws, and an empty one returns the type's default.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ModelsMobileCore
{
    public static class ListExtensions
    {
        private static Random random = new Random();

        public static T GetRandomElement<T>(this IEnumerable<T> list)
        {
            if (list == null) { throw new System.ArgumentNullException(nameof(list)); }

            int count = list?.Count() ?? 0;
            if (count == 0) { return default(T); }

            // Next(count) yields 0..count-1, so it is always a valid position.
            int index = random.Next(list?.Count() ?? 0);

            // Small lists: walk the enumerator to the chosen element
            if (count <= 100)
            {
                using (var enumerator = list.GetEnumerator())
                {
                    // Moves index+1 times; index 2 stops on the third element.
                    while (index >= 0 && enumerator.MoveNext()) { index--; }
                    return enumerator.Current;
                }
            }
            // Larger lists: fallback to LINQ
            return list.ElementAt(index);
        }
    }
}
