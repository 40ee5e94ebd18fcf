// Stand-in for the framework's sequence helpers (outside code).
using System;
using System.Collections.Generic;

namespace Framework.UI
{
    public static class EnumerableExtensions
    {
        /// <summary>Runs the action on every item, in order.</summary>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
                action(item);
        }
    }
}
