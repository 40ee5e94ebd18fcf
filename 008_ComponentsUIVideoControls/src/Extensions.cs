using System;
using System.Collections.Generic;
using System.Linq;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Sequence helpers the controls use.
    /// </summary>
    internal static class Extensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source.ToList())
            {
                action(item);
            }
        }

        /// <summary>The first item of each key, in order.</summary>
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key)
        {
            var seen = new HashSet<TKey>();
            return source.Where(x => seen.Add(key(x)));
        }
    }
}
