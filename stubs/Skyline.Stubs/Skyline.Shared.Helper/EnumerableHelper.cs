// Stand-in for the shared helper library's sequence helpers (NationalInstruments.Skyline.Shared.Helper).
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.Skyline.Shared.Helper
{
    /// <summary>
    /// Sequence helpers for value equality: element-wise comparison and hashing, and a single
    /// item as a sequence.
    /// </summary>
    public static class EnumerableHelper
    {
        /// <summary>
        /// Whether two sequences have equal elements in the same order (by the comparer, default
        /// the elements' Equals). Two null sequences are equal; a null and a non-null one are not.
        /// Where System.Linq is imported too, a two-argument call as extension method binds to
        /// Enumerable.SequenceEqual (the optional comparer makes it the lesser match), which
        /// differs only in throwing for null.
        /// </summary>
        public static bool SequenceEqual<T>(this IEnumerable<T> first, IEnumerable<T> second, IEqualityComparer<T> comparer = null)
        {
            if (ReferenceEquals(first, second))
            {
                return true;
            }

            if (first == null || second == null)
            {
                return false;
            }

            return Enumerable.SequenceEqual(first, second, comparer ?? EqualityComparer<T>.Default);
        }

        /// <summary>
        /// A hash of the elements in order, consistent with <see cref="SequenceEqual{T}"/> with the default comparer; 0 for
        /// null.
        /// </summary>
        public static int GetSequenceHashCode<T>(this IEnumerable<T> sequence)
        {
            if (sequence == null)
            {
                return 0;
            }

            var comparer = EqualityComparer<T>.Default;
            unchecked
            {
                var hashCode = 17;
                foreach (var item in sequence)
                {
                    hashCode = (hashCode * 397) ^ (item == null ? 0 : comparer.GetHashCode(item));
                }

                return hashCode;
            }
        }

        /// <summary>
        /// A sequence holding only the given item.
        /// </summary>
        public static IEnumerable<T> ToEnumerable<T>(this T item)
        {
            return new[] { item };
        }
    }
}
