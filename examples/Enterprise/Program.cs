/*
 * Adds one entry with a one-second sliding policy and prints it as JSON. It then waits two seconds
 * and prints how many entries remain, while the ItemRemoved handler reports any entry the cache
 * drops, with its reason.
 */
using System;
using System.Threading;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Caching;

namespace Mirorel.Examples.Enterprise
{
    /// <summary>
    /// An expiring cache entry, serialized with HelperRoutines, then removed by the cache's sweep.
    /// </summary>
    class Program
    {
        static void Main()
        {
            var cache = new TimeoutCache(new MemoryTimeoutCacheProvider(), 200);
            cache.ItemRemoved += (s, e) => Console.WriteLine("removed " + e.Key + " (" + e.Reason + ")");
            var policy = new TimeoutCacheItemPolicy { Interval = TimeSpan.FromSeconds(1), Refresh = TimeoutCacheItemRefreshPolicy.Sliding };
            cache.Add("user:1", new { Name = "张三", Since = new DateTime(2020, 1, 2) }, policy);
            Console.WriteLine(cache.Get("user:1").SerializeToJSONEx());
            // The two-second wait exceeds the one-second interval even if the Get just after Add
            // restarted it, so by the count the entry has passed its interval.
            Thread.Sleep(2000);
            Console.WriteLine("left in cache: " + cache.Count);
        }
    }
}
