/*
 * Base for caches kept in memory: each instance builds its own MemoryTimeoutCacheProvider and a
 * TimeoutCache over it. It exposes the container to subclasses and turns the container's
 * ItemRemoved event into a call to the subclass's OnItemRemoved.
 */
namespace Mirorel.Enterprise.Caching
{
    /// <summary>
    /// 基于内存的可过期缓存基类
    /// </summary>
    public abstract class MemoryTimeoutCache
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
        #endregion

        #region properties
        /// <summary>
        /// 获取缓存容器
        /// </summary>
        protected TimeoutCache Container { get { return container; } }
        #endregion

        #region functions
        /// <summary>
        /// 构造函数（使用默认扫描周期）
        /// </summary>
        protected MemoryTimeoutCache()
        {
            // Without a scan interval the container sweeps every 5000 ms, its default.
            provider = new MemoryTimeoutCacheProvider();
            container = new TimeoutCache(provider);
            container.ItemRemoved += new TimeoutCacheItemRemovedEventHandler(container_ItemRemoved);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="scanInterval">自动扫描内存的时间间隔</param>
        protected MemoryTimeoutCache(int scanInterval)
        {
            // scanInterval reaches the container's timer as milliseconds, used for both the first
            // delay and the period.
            provider = new MemoryTimeoutCacheProvider();
            container = new TimeoutCache(provider, scanInterval);
            container.ItemRemoved += new TimeoutCacheItemRemovedEventHandler(container_ItemRemoved);
        }

        /// <summary>
        /// 缓存项被移除时调用
        /// </summary>
        /// <param name="args">移除事件参数</param>
        protected abstract void OnItemRemoved(TimeoutCacheItemRemovedEventArgs args);

        /// <summary>
        /// 缓存项移除事件处理
        /// </summary>
        private void container_ItemRemoved(object sender, TimeoutCacheItemRemovedEventArgs args)
        {
            // Exceptions from the subclass handler are swallowed, so they never reach the
            // container's event raising or its sweep.
            try
            {
                OnItemRemoved(args);
            }
            catch { }
        }
        #endregion
    }
}
