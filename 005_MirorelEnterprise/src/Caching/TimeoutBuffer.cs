/*
 * Read-through cache over its own in-memory TimeoutCache. Fetch returns a cached value or calls
 * the loader and stores the result, while Refresh writes a value directly. Every entry uses a
 * sliding expiry of the configured number of seconds, so each read or refresh restarts its
 * lifetime.
 */
using System;

namespace Mirorel.Enterprise.Caching
{
    /// <summary>
    /// 带加载器的超时缓冲区
    /// </summary>
    public class TimeoutBuffer
    {
        #region fields
        /// <summary>
        /// 缓存容器
        /// </summary>
        private TimeoutCache container;

        /// <summary>
        /// 内存缓存提供者
        /// </summary>
        private MemoryTimeoutCacheProvider provider;

        /// <summary>
        /// 缓存时间（秒）
        /// </summary>
        private int innerCachedTime;
        #endregion

        #region functions
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="cachedTime">缓存时间（秒）</param>
        public TimeoutBuffer(int cachedTime)
        {
            provider = new MemoryTimeoutCacheProvider();
            container = new TimeoutCache(provider);
            container.ItemRemoved += new TimeoutCacheItemRemovedEventHandler(container_ItemRemoved);
            // Seconds become TimeSpan(0, 0, cachedTime); 90 gives one and a half minutes.
            innerCachedTime = cachedTime;
        }

        /// <summary>
        /// 获取缓存值，缓存中不存在时通过加载器加载并缓存
        /// </summary>
        /// <param name="key">键</param>
        /// <param name="loader">加载器</param>
        /// <returns>缓存值，加载失败返回null</returns>
        public object Fetch(object key, Func<object, object> loader)
        {
            if (key == null)
            {
                throw new Exception("key cannot be null");
            }

            if (container.Contains(key))
            {
                // Hits go through Get, which also slides the entry's expiry.
                return container.Get(key);
            }

            // Without a loader, a miss returns null and nothing is stored.
            if (loader == null)
            {
                return null;
            }

            try
            {
                // A null returned by the loader is cached like any other value.
                object value = loader(key);
                // Add's result is ignored: if another caller stored the key first, this call still
                // returns its own loaded value.
                container.Add(key, value, new TimeoutCacheItemPolicy()
                {
                    Interval = new TimeSpan(0, 0, innerCachedTime),
                    Refresh = TimeoutCacheItemRefreshPolicy.Sliding
                }, null);
                return value;
            }
            catch
            {
                // A loader exception is swallowed, nothing is cached and the caller gets null.
                return null;
            }
        }

        /// <summary>
        /// 刷新缓存值，不存在时添加
        /// </summary>
        /// <param name="key">键</param>
        /// <param name="val">值</param>
        public void Refresh(object key, object val)
        {
            if (key == null)
            {
                throw new Exception("key cannot be null");
            }

            if (!container.Contains(key))
            {
                container.Add(key, val, new TimeoutCacheItemPolicy()
                {
                    Interval = new TimeSpan(0, 0, innerCachedTime),
                    Refresh = TimeoutCacheItemRefreshPolicy.Sliding
                }, null);
                return;
            }
            // Existing entries keep their policy; the value-only update also restarts their
            // sliding expiry.
            container.Update(key, val);
        }

        /// <summary>
        /// 缓存项移除事件处理
        /// </summary>
        private void container_ItemRemoved(object sender, TimeoutCacheItemRemovedEventArgs args)
        {
        }
        #endregion
    }
}
