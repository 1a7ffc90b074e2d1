/*
 * In-memory TimeoutCacheProvider that keeps TimeoutCacheItem wrappers in a HybridDictionary keyed
 * by the caller's key, with every member locking the dictionary's SyncRoot. Add and the
 * four-argument Update stamp FreeTime as now plus the policy's Interval; Get and the two-argument
 * Update push it forward only for sliding policies. Expiry is not checked here: GetRange hands
 * random samples to the caller to test, and Remove and Clear invoke each item's RemovedCallback
 * with exceptions swallowed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Mirorel.Enterprise.Caching
{
    /// <summary>
    /// 基于内存的可过期缓存提供者
    /// </summary>
    public class MemoryTimeoutCacheProvider : TimeoutCacheProvider
    {
        #region fields
        /// <summary>
        /// 缓存项字典
        /// </summary>
        private HybridDictionary innerItems;
        #endregion

        #region functions
        /// <summary>
        /// 构造函数
        /// </summary>
        public MemoryTimeoutCacheProvider()
        {
            innerItems = new HybridDictionary();
        }

        /// <summary>
        /// 缓存项计数
        /// </summary>
        public override long Count
        {
            get
            {
                lock (innerItems.SyncRoot)
                {
                    return innerItems.Count;
                }
            }
        }

        /// <summary>
        /// 缓存Add操作
        /// </summary>
        public override bool Add(object key, object value, TimeoutCacheItemPolicy policy, TimeoutCacheItemRemovedCallback callback)
        {
            lock (innerItems.SyncRoot)
            {
                // A duplicate key or a null policy returns false and leaves any existing item
                // untouched.
                if (innerItems.Contains(key) || policy == null)
                {
                    return false;
                }
                // Expiry starts at now plus Interval, whatever the refresh policy.
                TimeoutCacheItem item = new TimeoutCacheItem()
                {
                    FreeTime = DateTime.Now.Add(policy.Interval),
                    Key = key,
                    Value = value,
                    Policy = policy,
                    RemovedCallback = callback
                };
                innerItems.Add(key, item);
                return true;
            }
        }

        /// <summary>
        /// 获取缓存键对象对应的缓存值对象（滑动策略时刷新过期时间）
        /// </summary>
        public override object Get(object key)
        {
            lock (innerItems.SyncRoot)
            {
                // A missing key gives null, the same result as a stored null value.
                if (!innerItems.Contains(key))
                {
                    return null;
                }
                TimeoutCacheItem item = innerItems[key] as TimeoutCacheItem;
                // Sliding items get a fresh Interval on every read, while absolute ones keep their
                // FreeTime. An item past its FreeTime is still returned until a sweep removes it.
                if (item.Policy.Refresh == TimeoutCacheItemRefreshPolicy.Sliding)
                {
                    item.FreeTime = DateTime.Now.Add(item.Policy.Interval);
                }
                return item.Value;
            }
        }

        /// <summary>
        /// 缓存更新操作，没有键对象也执行Add的动作
        /// </summary>
        public override bool Update(object key, object value, TimeoutCacheItemPolicy policy, TimeoutCacheItemRemovedCallback callback)
        {
            // A null policy fails before the lock is taken, even when the key exists.
            if (policy == null)
            {
                return false;
            }
            lock (innerItems.SyncRoot)
            {
                // An existing item has its value, policy and callback replaced and its expiry
                // restarted, whatever its refresh type.
                if (innerItems.Contains(key))
                {
                    TimeoutCacheItem item = innerItems[key] as TimeoutCacheItem;
                    item.Value = value;
                    item.Policy = policy;
                    item.RemovedCallback = callback;
                    item.FreeTime = DateTime.Now.Add(policy.Interval);
                    return true;
                }
            }
            // Runs after the lock is released; Add locks again and returns false if another thread
            // added the key in between.
            return Add(key, value, policy, callback);
        }

        /// <summary>
        /// 缓存更新操作
        /// </summary>
        public override bool Update(object key, object value)
        {
            bool result = false;
            lock (innerItems.SyncRoot)
            {
                if (innerItems.Contains(key))
                {
                    TimeoutCacheItem item = innerItems[key] as TimeoutCacheItem;
                    result = true;
                    item.Value = value;
                    // A value-only update keeps the policy and callback; like Get, it extends only
                    // sliding items.
                    if (item.Policy.Refresh == TimeoutCacheItemRefreshPolicy.Sliding)
                    {
                        item.FreeTime = DateTime.Now.Add(item.Policy.Interval);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 从提供者中删掉指定的对象
        /// </summary>
        public override TimeoutCacheItem Remove(object key)
        {
            TimeoutCacheItem item = null;
            lock (innerItems.SyncRoot)
            {
                if (innerItems.Contains(key))
                {
                    item = innerItems[key] as TimeoutCacheItem;
                    innerItems.Remove(key);
                }
            }
            // A missing key returns null without any callback.
            if (item == null)
            {
                return null;
            }

            //通知释放回调
            if (item.RemovedCallback != null)
            {
                // The callback runs outside the lock and any exception it throws is swallowed, so
                // the removed item is still returned.
                try
                {
                    item.RemovedCallback.Invoke(item);
                }
                catch { }
            }
            return item;
        }

        /// <summary>
        /// 从提供者中清除所有缓存项
        /// </summary>
        public override long Clear()
        {
            return Clear(null, null);
        }

        /// <summary>
        /// 从提供者中清除所有缓存项
        /// </summary>
        public override long Clear(Action<TimeoutCacheItem> beforeRemove, Action<TimeoutCacheItem> afterRemove)
        {
            TimeoutCacheItem item = null;
            long count = 0;
            lock (innerItems.SyncRoot)
            {
                // The count is captured first and returned as the number removed.
                count = innerItems.Count;
                // Iterates a copy of the keys because removing entries while enumerating the live
                // key collection throws.
                foreach (object key in new ArrayList(innerItems.Keys))
                {
                    item = innerItems[key] as TimeoutCacheItem;
                    // For each item the order is beforeRemove, removal, RemovedCallback, then
                    // afterRemove. Each is guarded separately so one failure does not stop the
                    // rest or the loop, and all of them run with the lock held.
                    if (beforeRemove != null)
                    {
                        try
                        {
                            beforeRemove(item);
                        }
                        catch { }
                    }

                    innerItems.Remove(key);

                    if (item.RemovedCallback != null)
                    {
                        try
                        {
                            item.RemovedCallback.Invoke(item);
                        }
                        catch { }
                    }

                    if (afterRemove != null)
                    {
                        try
                        {
                            afterRemove(item);
                        }
                        catch { }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// 从提供者中查询是否含有指定的键对象
        /// </summary>
        public override bool Contains(object key)
        {
            lock (innerItems.SyncRoot)
            {
                return innerItems.Contains(key);
            }
        }

        /// <summary>
        /// 从提供者中随机获取指定数量的元素
        /// </summary>
        public override TimeoutCacheItem[] GetRange(int maxNum)
        {
            List<TimeoutCacheItem> result = new List<TimeoutCacheItem>();
            lock (innerItems.SyncRoot)
            {
                if (innerItems.Count > 0)
                {
                    // Seeded from the hash of the current tick count's text.
                    Random random = new Random(DateTime.Now.Ticks.ToString().GetHashCode());
                    IEnumerable<TimeoutCacheItem> items = innerItems.Values.Cast<TimeoutCacheItem>();
                    // Capping at Count guarantees enough distinct items for the retry loop to
                    // finish; a maxNum of zero or less gives an empty array. For Count 3 and
                    // maxNum 5, all three items come back in random order.
                    int num = Math.Min(maxNum, innerItems.Count);
                    for (int i = 0; i < num; i++)
                    {
                        // ElementAt walks the values from the start on each pick.
                        TimeoutCacheItem item = items.ElementAt(random.Next(0, innerItems.Count));
                        if (result.Contains(item))
                        {
                            //重复的元素需要重新选取
                            i--;
                        }
                        else
                        {
                            result.Add(item);
                        }
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// 释放非托管资源
        /// </summary>
        protected override void DisposeNonManagedResource()
        {
        }

        /// <summary>
        /// 释放托管资源
        /// </summary>
        protected override void DisposeManagedResource()
        {
            // Clear runs first so each item's callback fires; the dictionary is then dropped and
            // the provider cannot be used again.
            Clear();
            lock (innerItems.SyncRoot)
            {
                innerItems.Clear();
                innerItems = null;
            }
        }

        /// <summary>
        /// 从提供者中按条件筛选结果
        /// </summary>
        public override T[] Filte<T>(Func<TimeoutCacheItem, bool> where, Func<TimeoutCacheItem, T> expr)
        {
            // If either delegate is null the result is null rather than an empty array.
            if (where == null || expr == null)
            {
                return null;
            }
            T[] result = null;
            lock (innerItems.SyncRoot)
            {
                // ToArray runs inside the lock, so both delegates execute under it and the caller
                // gets a detached array.
                result = innerItems.Values.Cast<TimeoutCacheItem>().Where(where).Select(expr).ToArray();
            }
            return result;
        }
        #endregion
    }
}
