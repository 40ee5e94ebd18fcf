/*
 * Gives the import code a ForEach over its items and over its cancellation sources. Each overload
 * runs the action on every element in turn, and an exception from the action ends the loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Modules.UI.Importing.ViewModels;

namespace Modules.UI.Importing
{
    /// <summary>The import queue's loops over its items and over its cancellation sources.</summary>
    internal static class EnumerableExtensions
    {
        public static void ForEach(this IEnumerable<ImportItem> items, Action<ImportItem> action)
        {
            foreach (var item in items)
                action(item);
        }

        public static void ForEach(this ConcurrentBag<CancellationTokenSource> sources, Action<CancellationTokenSource> action)
        {
            foreach (var source in sources)
                action(source);
        }
    }
}
