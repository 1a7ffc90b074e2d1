/*
 * Defines the policy, item and removal-event types and TimeoutCache, a container that forwards
 * Add, Get, Update, Contains and Filte to a TimeoutCacheProvider and adds timed expiry on top. A
 * Timer calls OnTimeout every ScanInterval ms. Each sweep samples items through the provider's
 * GetRange, removes those past FreeTime with reason Expire and raises ItemRemoved for each one.
 * Manual Remove and Clear raise the same event with reason Manual. OnTimeout and
 * DisposeManagedResource are synchronized on the instance, so a sweep and disposal never overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Mirorel.Enterprise.Caching
{
    /// <summary>
    /// 对象释放回调对象
    /// </summary>
    public class TimeoutCacheItemPolicy
    {
        #region properties
        /// <summary>
        /// 指示回调对象的刷新方式
        /// </summary>
        public TimeoutCacheItemRefreshPolicy Refresh { get; set; }

        /// <summary>
        /// 指示回调对象的有效期
        /// </summary>
        public TimeSpan Interval { get; set; }

        #endregion
    }

    /// <summary>
    /// 缓存键值对实例
    /// </summary>
    public class TimeoutCacheItem
    {
        #region properties
        /// <summary>
        /// The key the item is stored and removed under.
        /// </summary>
        public object Key { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// Interval sets FreeTime when the item is stored; Refresh decides whether reads and value
        /// updates push FreeTime forward.
        /// </summary>
        public TimeoutCacheItemPolicy Policy { get; set; }

        /// <summary>
        /// Invoked by the memory provider with the item whenever the item is removed, with
        /// exceptions swallowed.
        /// </summary>
        public TimeoutCacheItemRemovedCallback RemovedCallback { get; set; }

        /// <summary>
        /// The moment after which the item counts as expired.
        /// </summary>
        public DateTime FreeTime { get; set; }

        /// <summary>
        /// True only once DateTime.Now is strictly later than FreeTime; the sweep applies the same
        /// test with its own timestamp.
        /// </summary>
        public bool IsTimeout { get { return DateTime.Now > this.FreeTime; } }
        #endregion
    }

    /// <summary>
    /// 缓存键值对事件参数
    /// </summary>
    public class TimeoutCacheItemRemovedEventArgs : EventArgs
    {
        #region properties
        /// <summary>
        /// 缓存项
        /// </summary>
        public TimeoutCacheItem Item { get; private set; }

        /// <summary>
        /// 移除缓存项原因
        /// </summary>
        public TimeoutCacheItemRemovedReason Reason { get; private set; }

        /// <summary>
        /// 键对象
        /// </summary>
        public object Key { get; set; }
        #endregion
        #region functions

        /// <summary>
        /// 缓存键值对事件参数构造函数
        /// </summary>
        /// <param name="key">缓存项键对象</param>
        /// <param name="item">缓存项</param>
        /// <param name="reason">移除原因</param>
        public TimeoutCacheItemRemovedEventArgs(object key, TimeoutCacheItem item, TimeoutCacheItemRemovedReason reason)
        {
            this.Key = key;
            this.Item = item;
            this.Reason = reason;
        }

        #endregion
    }

    /// <summary>
    /// 缓存容器
    /// </summary>
    public class TimeoutCache : Disposable
    {
        #region default
        /// <summary>
        /// 自动回收周期
        /// </summary>
        public const int SCAN_INTERVAL_DEFAULT = 5000;

        /// <summary>
        /// Caps how many items one sweep examines, and is also the size up to which the whole cache
        /// is scanned.
        /// </summary>
        public const int SCAN_MAX_DEFAULT = 5000;

        /// <summary>
        /// 每次自动回收时，扫描的比例
        /// </summary>
        public const double SCAN_RANDOM_PER_DEFAULT = 0.1;

        /// <summary>
        /// 每次自动回收时，重新扫描的比例
        /// </summary>
        public const double RESCAN_RANDOM_PER_DEFAULT = 0.2;
        #endregion

        #region fields

        /// <summary>
        /// 缓存提供者
        /// </summary>
        private TimeoutCacheProvider innerProvider;

        /// <summary>
        /// 释放缓存最内存的监控线程
        /// </summary>
        private Timer innerTimer;
        #endregion

        #region events
        /// <summary>
        /// 缓存在被自动释放后，将通知调用者
        /// </summary>
        public event TimeoutCacheItemRemovedEventHandler ItemRemoved;
        #endregion

        #region properties

        /// <summary>
        /// 每两次扫描内存的时间间隔
        /// </summary>
        public int ScanInterval { get; private set; }

        /// <summary>
        /// 每次扫描内存的最大值
        /// </summary>
        public int ScanMaxNum { get; set; }

        /// <summary>
        /// 每次扫描内存的比例
        /// </summary>
        public double ScanRandomPer { get; set; }

        /// <summary>
        /// 检查是否可以再次扫描的比例
        /// </summary>
        public double RescanRandomPer { get; set; }
        #endregion

        #region functions
        /// <summary>
        /// 初始化缓存容器（设置自动缓存默认扫描周期）
        /// </summary>
        /// <param name="provider">缓存提供者</param>
        public TimeoutCache(TimeoutCacheProvider provider)
            : this(provider, SCAN_INTERVAL_DEFAULT)
        {
        }

        /// <summary>
        /// 初始化缓存容器
        /// </summary>
        /// <param name="provider">缓存提供者</param>
        /// <param name="scanInterval">自动扫描内存的时间间隔</param>
        public TimeoutCache(TimeoutCacheProvider provider, int scanInterval)
        {
            // The provider is the only storage; all settings are in place before the timer starts,
            // so the first callback sees them.
            this.innerProvider = provider;
            this.ScanInterval = scanInterval;
            this.ScanMaxNum = SCAN_MAX_DEFAULT;
            this.ScanRandomPer = SCAN_RANDOM_PER_DEFAULT;
            this.RescanRandomPer = RESCAN_RANDOM_PER_DEFAULT;
            // Due time and period are both ScanInterval, so the first sweep comes one interval
            // after construction. The state passed is the field, still null at this point, and
            // OnTimeout does not read it.
            this.innerTimer = new Timer(OnTimeout,
                this.innerTimer,
                ScanInterval,
                ScanInterval);
        }

        /// <summary>
        /// 释放内存计时器回调函数
        /// </summary>
        /// <param name="state"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnTimeout(object state)
        {
            // A sweep queued before Dispose finds the cache already released.
            if (innerTimer == null) return;
            // 停止定时器，再这个扫描过程中不接受其他的操作
            innerTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);


            TimeoutCacheItem[] scanRange = null;
            // One timestamp serves the whole sweep, so every sampled item is judged against the
            // same moment.
            DateTime now = DateTime.Now;

            //修正扫描数量
            if (ScanMaxNum <= 0)
            {
                // A non-positive value set from outside is restored to 5000 before it is used.
                ScanMaxNum = SCAN_MAX_DEFAULT;
            }

            //数量大于0才扫描
            if (this.Count > 0)
            {
                //计算扫描数
                int scanNum = 0;
                // Up to ScanMaxNum items, the whole cache is sampled in one sweep.
                if (this.Count <= ScanMaxNum)
                {
                    scanNum = (int)this.Count;
                }
                else
                {
                    // Larger caches sample a share: 12000 items give 1200, while 80000 give 8000,
                    // which the cap below cuts to 5000.
                    scanNum = (int)Math.Ceiling(this.Count * ScanRandomPer);
                }
                if (scanNum > ScanMaxNum)
                {
                    scanNum = ScanMaxNum;
                }

                //取扫描区域
                scanRange = innerProvider.GetRange(scanNum);
                // Counts removals, which drive the rescan decision.
                int expiredNum = 0;

                //执行过期操作
                if (scanRange != null && scanRange.Length > 0)
                {
                    for (int i = 0; i < scanRange.Length; i++)
                    {
                        TimeoutCacheItem item = scanRange[i];
                        // Same strict comparison as IsTimeout, against the timestamp taken at the
                        // start of the sweep.
                        if (now.CompareTo(item.FreeTime) > 0) //过期
                        {
                            //过期不严格模式要执行一定的操作
                            OnRemove(item.Key, TimeoutCacheItemRemovedReason.Expire);
                            // OnRemove uses the default triggerEvent, so each expired item raises
                            // ItemRemoved with reason Expire after its own callback has run.
                            expiredNum++;
                        }
                    }

                }

                // 确定是否要再次扫描		
                bool canRescan = ((double)expiredNum / (double)scanNum) >= RescanRandomPer;

                // A collection is forced after every sweep of a non-empty cache, while the
                // instance lock is held.
                GC.Collect();
                //如果需要扫描，就扫描，不需要扫描就更新时间间隔
                if (canRescan)
                {
                    // The ratio is expired over scanned: 250 expired out of 1000 gives 0.25, at
                    // least the 0.2 default, so the next sweep comes after 200 ms.
                    innerTimer.Change(200, ScanInterval);
                }
                else
                {
                    // Rearming is required, because the sweep stopped the timer with Infinite at
                    // its start.
                    innerTimer.Change(ScanInterval, ScanInterval);
                }
            }
            else
            {
                // An empty cache skips sampling and just rearms the timer.
                innerTimer.Change(ScanInterval, ScanInterval);
            }

        }

        /// <summary>
        /// 释放项时通知引用者
        /// </summary>
        /// <param name="reason"></param>
        private void PostItemRemoved(object key, TimeoutCacheItem item, TimeoutCacheItemRemovedReason reason)
        {
            if (ItemRemoved != null)
            {
                try
                {
                    // Handlers run synchronously on the calling thread, which is the timer thread
                    // for expiries. An exception from one handler is swallowed and stops the
                    // handlers after it in the invocation list.
                    ItemRemoved.Invoke(this, new TimeoutCacheItemRemovedEventArgs(key, item, reason));
                }
                catch { }
            }
        }

        /// <summary>
        /// 当前缓存中所持有缓存项的数目
        /// </summary>
        public long Count
        {
            get { return innerProvider.Count; }
        }

        /// <summary>
        /// 判断缓存中是否包含键
        /// </summary>
        /// <param name="key">键</param>
        /// <returns>如果缓存中包含了指定的键返回true，否则返回false</returns>
        public bool Contains(object key)
        {
            return innerProvider.Contains(key);
        }

        /// <summary>
        /// 获取一个指定键值的缓存项
        /// </summary>
        /// <param name="key">需要获取的的缓存项的键</param>
        /// <returns>返回指定键的缓存项</returns>
        public object Get(object key)
        {
            // Reads go straight to the provider, which may still return items past their FreeTime
            // until a sweep removes them.
            return innerProvider.Get(key);
        }

        /// <summary>
        /// 通过指定的键、值、策略和移除通知，在缓存中插入一个缓存条目
        /// </summary>
        /// <param name="key">用于引用该项的缓存键</param>
        /// <param name="value">要添加到缓存中的项</param>
        /// <param name="policy">Refresh指定刷新方式，Interval指明缓存时间</param>
        /// <param name="callback">当从缓存中移除插入的缓存项时调用的委托</param>
        /// <returns>如果添加成功返回true，反之返回false</returns>
        public bool Add(object key, object value, TimeoutCacheItemPolicy policy, TimeoutCacheItemRemovedCallback callback = null)
        {
            // The memory provider refuses a duplicate key or a null policy by returning false.
            return innerProvider.Add(key, value, policy, callback);
        }

        /// <summary>
        /// 通过指定的键、值、策略和移除通知，修改缓存中的指定缓存项的属性值
        /// </summary>
        /// <param name="key">用于引用该项的缓存键</param>
        /// <param name="value">要添加到缓存中的项</param>
        /// <param name="policy">Refresh指定刷新方式，Interval指明缓存时间</param>
        /// <param name="callback">当从缓存中移除插入的缓存项时调用的委托</param>
        /// <returns>如果更新成功返回true，反之返回false</returns>
        public bool Update(object key, object value, TimeoutCacheItemPolicy policy, TimeoutCacheItemRemovedCallback callback)
        {
            // This overload adds the item when the key is absent.
            return innerProvider.Update(key, value, policy, callback);
        }

        /// <summary>
        /// 通过指定的键、值，修改缓存中的指定缓存项的值
        /// </summary>
        /// <param name="key">用于引用该项的缓存键</param>
        /// <param name="value">要添加到缓存中的项</param>
        /// <returns>如果更新成功返回true，反之返回false</returns>
        public bool Update(object key, object value)
        {
            return innerProvider.Update(key, value);
        }

        /// <summary>
        /// 将缓存移除
        /// </summary>
        public bool Remove(object key, bool triggerEvent = true)
        {
            // With triggerEvent false, ItemRemoved is not raised, but the provider still runs the
            // item's own RemovedCallback.
            return OnRemove(key, TimeoutCacheItemRemovedReason.Manual, triggerEvent);
        }

        /// <summary>
        /// 根据缓存被移除的方式做相关操作
        /// </summary>
        /// <param name="key"></param>
        /// <param name="reason"></param>
        private bool OnRemove(object key, TimeoutCacheItemRemovedReason reason, bool triggerEvent = true)
        {
            // The provider removes the item and runs its RemovedCallback before the event is
            // raised here.
            TimeoutCacheItem item = innerProvider.Remove(key);
            if (item != null && triggerEvent)
            {
                PostItemRemoved(key, item, reason);
            }
            // False when the key was not present.
            return (item != null);
        }

        /// <summary>
        /// 清除所有缓存项
        /// </summary>
        /// <returns>返回被移除缓存项的数量</returns>
        public long Clear()
        {
            // The event is raised for each item after it is removed and its callback has run, with
            // reason Manual.
            return innerProvider.Clear(null, item =>
            {
                PostItemRemoved(item.Key, item, TimeoutCacheItemRemovedReason.Manual);
            });
        }

        /// <summary>
        /// 清除所有缓存项
        /// </summary>
        /// <returns>返回被移除缓存项的数量</returns>
        public long Clear(Action<TimeoutCacheItem> beforeRemove, Action<TimeoutCacheItem> afterRemove)
        {
            // The caller's afterRemove runs after each item, then the ItemRemoved event.
            return innerProvider.Clear(beforeRemove, item =>
            {
                // An exception from the caller's afterRemove is caught by the provider, which
                // skips the event for that item.
                if (afterRemove != null) afterRemove(item);
                PostItemRemoved(item.Key, item, TimeoutCacheItemRemovedReason.Manual);
            });
        }

        /// <summary>
        /// 释放非托管资源
        /// </summary>
        protected override void DisposeNonManagedResource()
        {
            //do nothing
        }

        /// <summary>
        /// 释放托管资源
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        protected override void DisposeManagedResource()
        {
            // Synchronized with OnTimeout, so a sweep already running ends before the provider and
            // the timer are released.
            innerProvider.Dispose();
            // After disposal every forwarding member would reach the null provider, so the cache
            // must not be used again.
            innerProvider = null;
            innerTimer.Dispose();
            innerTimer = null;
        }
        /// <summary>
        /// 从提供者中按条件筛选结果
        /// </summary>
        /// <typeparam name="T">返回值类型</typeparam>
        /// <param name="where">过滤器</param>
        /// <param name="expr">返回结果规则</param>
        /// <returns>筛选结果</returns>
        public T[] Filte<T>(Func<TimeoutCacheItem, bool> where, Func<TimeoutCacheItem, T> expr)
        {
            // The provider returns null when either delegate is null.
            return innerProvider.Filte(where, expr);
        }
        #endregion
    }
}
