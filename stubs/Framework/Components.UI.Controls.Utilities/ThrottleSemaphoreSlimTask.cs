// Stand-in for the controls library's throttled parallel loop (outside code).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Components.UI.Controls.Utilities
{
    public static class ThrottleSemaphoreSlimTask
    {
        /// <summary>Runs the body for every item, at most maxConcurrency at a time, until cancelled.</summary>
        public static async Task ForEachAsyncConcurrent<T>(IEnumerable<T> items, Func<T, Task> body, CancellationTokenSource cancellation, int maxConcurrency)
        {
            var token = cancellation?.Token ?? CancellationToken.None;
            using (var throttle = new SemaphoreSlim(Math.Max(1, maxConcurrency)))
            {
                var tasks = items.Select(async item =>
                {
                    await throttle.WaitAsync(token).ConfigureAwait(false);
                    try
                    {
                        token.ThrowIfCancellationRequested();
                        await body(item).ConfigureAwait(false);
                    }
                    finally
                    {
                        throttle.Release();
                    }
                }).ToList();
                await Task.WhenAll(tasks).ConfigureAwait(false);
            }
        }
    }
}
