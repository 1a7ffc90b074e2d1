/*
 * Tests the timeout cache, the timeout buffer, the object pools and the byte-array memory pools
 * through their public behaviour only. Timing tests never rely on one exact sleep: they poll with
 * WaitFor or block on reset events, each with a 5 s ceiling. The number passed to a cache
 * constructor is 100 in the timing tests and 60000 where no timed removal may interfere. Some pool
 * state is static (ByteArrayMemoryPoolManager), so a test that borrows from it hands the item back
 * before it ends.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Mirorel.Enterprise.Caching;
using Xunit;

namespace Mirorel.Tests.Enterprise
{
    public class CachingTests
    {
        /// <summary>
        /// Subclasses MemoryTimeoutCache to expose the protected Container as Cache and to record
        /// every removal it is told of. The list is locked here and in the test because removals
        /// arrive off the test thread while WaitFor reads the count.
        /// </summary>
        private class RecordingCache : MemoryTimeoutCache
        {
            public readonly List<TimeoutCacheItemRemovedEventArgs> Removed = new List<TimeoutCacheItemRemovedEventArgs>();
            public RecordingCache() : base(100) { }
            public TimeoutCache Cache { get { return Container; } }
            protected override void OnItemRemoved(TimeoutCacheItemRemovedEventArgs args) { lock (Removed) Removed.Add(args); }
        }

        /// <summary>
        /// Polls cond every 50 ms, at most ms / 50 times (100 polls for the default 5000), then
        /// evaluates it once more so a condition that turns true during the last sleep still
        /// counts.
        /// </summary>
        private static bool WaitFor(Func<bool> cond, int ms = 5000)
        {
            for (int i = 0; i < ms / 50 && !cond(); i++) Thread.Sleep(50);
            return cond();
        }

        [Fact]
        public void ExpiredItemRunsCallbackAndRaisesItemRemovedWithTimeoutReason()
        {
            var cache = new RecordingCache();
            TimeoutCacheItem called = null;
            // A sliding 200 ms interval with no read after the next line means the item expires
            // about 200 ms later; the callback stores the removed item so its key can be checked.
            Assert.True(cache.Cache.Add("k", "v", new TimeoutCacheItemPolicy { Interval = TimeSpan.FromMilliseconds(200), Refresh = TimeoutCacheItemRefreshPolicy.Sliding }, item => called = item));
            Assert.Equal("v", cache.Cache.Get("k"));

            // Reads the count under the same lock OnItemRemoved takes.
            Assert.True(WaitFor(() => { lock (cache.Removed) return cache.Removed.Count > 0; }));
            Assert.Equal("k", called.Key);
            Assert.Equal(TimeoutCacheItemRemovedReason.Timeout, cache.Removed[0].Reason);
            Assert.Equal(TimeoutCacheItemRemovedReason.Expire, cache.Removed[0].Reason);
            Assert.False(cache.Cache.Contains("k"));
        }

        [Fact]
        public void OnGetPolicyKeepsAnItemAliveWhileItIsRead()
        {
            var cache = new TimeoutCache(new MemoryTimeoutCacheProvider(), 100);
            // Ten reads 150 ms apart span 1500 ms, more than twice the 700 ms interval, so the
            // item is still there only if each Get restarts its timeout.
            cache.Add("s", 1, new TimeoutCacheItemPolicy { Interval = TimeSpan.FromMilliseconds(700), Refresh = TimeoutCacheItemRefreshPolicy.OnGet });
            for (int i = 0; i < 10; i++)
            {
                Thread.Sleep(150);
                Assert.Equal(1, cache.Get("s"));
            }
        }

        [Fact]
        public void ClearRunsAfterRemoveAndRaisesManualRemoval()
        {
            var cache = new TimeoutCache(new MemoryTimeoutCacheProvider(), 60000);
            var reasons = new List<TimeoutCacheItemRemovedReason>();
            cache.ItemRemoved += (s, e) => reasons.Add(e.Reason);
            // A one-minute interval with the 60000 setting means neither item can expire during
            // the test, so every removal counted below comes from Clear.
            var policy = new TimeoutCacheItemPolicy { Interval = TimeSpan.FromMinutes(1), Refresh = TimeoutCacheItemRefreshPolicy.Sliding };
            cache.Add("a", 1, policy);
            cache.Add("b", 2, policy);
            var after = new List<object>();

            // Clear returns the number removed, runs the callback once per item and raises
            // ItemRemoved once per item with the Manual reason.
            Assert.Equal(2, cache.Clear(null, item => after.Add(item.Key)));
            Assert.Equal(2, after.Count);
            Assert.Equal(2, reasons.Count);
            Assert.All(reasons, r => Assert.Equal(TimeoutCacheItemRemovedReason.Manual, r));
            Assert.Equal(0, cache.Count);
        }

        [Fact]
        public void DisposeWaitsForASweepThatIsRunning()
        {
            var cache = new TimeoutCache(new MemoryTimeoutCacheProvider(), 100);
            var inSweep = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            // The handler holds the removal inside the cache: it signals that it has been entered,
            // then blocks until release is set (at most 5 s).
            cache.ItemRemoved += (s, e) => { inSweep.Set(); release.Wait(5000); };
            var policy = new TimeoutCacheItemPolicy { Interval = TimeSpan.FromMilliseconds(50), Refresh = TimeoutCacheItemRefreshPolicy.Sliding };
            cache.Add("a", 1, policy);
            cache.Add("b", 2, policy);
            // Ensures a removal is under way inside the handler before Dispose starts.
            Assert.True(inSweep.Wait(5000));
            var disposing = new Thread(cache.Dispose);
            disposing.Start();
            // Gives the Dispose thread time to reach the point where it meets the blocked removal.
            Thread.Sleep(200);
            release.Set();
            // Dispose must return within 5 s once the handler is released; if it hung on the
            // blocked removal the join would time out.
            Assert.True(disposing.Join(5000));
        }

        [Fact]
        public void TimeoutBufferLoadsOnceThenServesFromCache()
        {
            var buffer = new TimeoutBuffer(60);
            int loads = 0;
            // The loader counts its calls, so the final assert shows how many Fetch calls reached
            // it.
            Func<object, object> loader = k => { loads++; return "v" + k; };
            Assert.Equal("v1", buffer.Fetch(1, loader));
            Assert.Equal("v1", buffer.Fetch(1, loader));
            // Refresh puts a new value in place, so the next Fetch returns it without calling the
            // loader.
            buffer.Refresh(1, "new");
            Assert.Equal("new", buffer.Fetch(1, loader));
            Assert.Equal(1, loads);
        }

        private class Counter { public int N; }

        private class CounterPool : ObjectPool<Counter>
        {
            /// <summary>
            /// A Fixed pool is filled with capacity objects up front; a Dynamic pool adds none here
            /// and creates objects on Get.
            /// </summary>
            public CounterPool(int capacity, PoolStyle style) : base(capacity, style) { if (style == PoolStyle.Fixed) AddNewObjectsThreadSecurity(capacity); }
            protected override Counter NewObject() { return new Counter(); }
        }

        [Fact]
        public void FixedObjectPoolGetForceGetPutRecycle()
        {
            var pool = new CounterPool(2, PoolStyle.Fixed);
            var a = pool.Get();
            var b = pool.Get();
            Assert.NotSame(a.PoolObject, b.PoolObject);
            // With both objects lent, Get returns null instead of making a third.
            Assert.Null(pool.Get());
            Assert.Equal(0, pool.FreeNumber);

            var t = new Thread(() => { Thread.Sleep(300); pool.Put(a); });
            t.Start();
            // ForceGet waits until the other thread puts a back about 300 ms later, then hands out
            // that same object.
            var c = pool.ForceGet();
            Assert.Same(a.PoolObject, c.PoolObject);
            t.Join();

            pool.Put(b);
            pool.Put(b);
            pool.Put(c);
            // b put twice and c (which wraps a's object) give two free, not three: the second Put
            // of b is not counted again.
            Assert.Equal(2, pool.FreeNumber);
            pool.Recycle();
            // Recycle keeps every object of a Fixed pool.
            Assert.Equal(2, pool.FreeNumber);
        }

        [Fact]
        public void DynamicObjectPoolGrowsAndRecycleKeepsOneStep()
        {
            var pool = new CounterPool(20, PoolStyle.Dynamic);
            var items = new List<ObjectPoolItem<Counter>>();
            // Six Gets from an empty Dynamic pool all succeed, each making a new object, so Count
            // is 6.
            for (int i = 0; i < 6; i++) items.Add(pool.Get());
            Assert.DoesNotContain(null, items);
            Assert.Equal(6, pool.Count);
            items.ForEach(pool.Put);
            // With all six back, Recycle shrinks the pool to two objects, both free.
            pool.Recycle();
            Assert.Equal(2, pool.FreeNumber);
            Assert.Equal(2, pool.Count);
        }

        [Fact]
        public void ByteArrayPoolHandsOutSizedArraysAndTakesThemBack()
        {
            var item = ByteArrayMemoryPoolManager.Alloc(64);
            Assert.Equal(64, item.Data.Length);
            ByteArrayMemoryPoolManager.Dealloc(item);
            // After Dealloc the next Alloc of the same size hands back the very same item; it is
            // dealt back again so the static manager keeps it free for other tests.
            Assert.Same(item, ByteArrayMemoryPoolManager.Alloc(64));
            ByteArrayMemoryPoolManager.Dealloc(item);
            int seen = 0;
            // Using lends a buffer of the asked length for the length of the action.
            ByteArrayMemoryPoolManager.Using(32, buf => seen = buf.Length);
            Assert.Equal(32, seen);
        }

        [Fact]
        public void MemoryPoolPutOfAnInnerBusyItemKeepsTheOthersTracked()
        {
            // Three Gets leave three items busy, in the order a, b, c.
            var pool = new ByteArrayMemoryPool(4, 2, 8);
            var a = pool.Get();
            var b = pool.Get();
            var c = pool.Get();
            pool.Put(b); // b is in the middle of the busy list
            pool.Dispose();
            // Dispose releases the data of every busy item; a lost link leaves it behind
            Assert.Null(a.Data);
            Assert.Null(c.Data);
        }
    }
}
