namespace Mirorel.Enterprise.Caching
{
    /// <summary>
    /// 缓存项被移除时的回调
    /// </summary>
    public delegate void TimeoutCacheItemRemovedCallback(TimeoutCacheItem item);

    /// <summary>
    /// 缓存项被移除的事件处理
    /// </summary>
    public delegate void TimeoutCacheItemRemovedEventHandler(object sender, TimeoutCacheItemRemovedEventArgs e);

    /// <summary>
    /// 缓存项被移除的原因
    /// </summary>
    public enum TimeoutCacheItemRemovedReason
    {
        /// <summary>
        /// 手动移除
        /// </summary>
        Manual,
        /// <summary>
        /// 过期移除
        /// </summary>
        Expire,
        /// <summary>
        /// 超时移除（同Expire）
        /// </summary>
        Timeout = Expire
    }

    /// <summary>
    /// 缓存项的刷新方式
    /// </summary>
    public enum TimeoutCacheItemRefreshPolicy
    {
        /// <summary>
        /// 每次获取时顺延有效期
        /// </summary>
        Sliding,
        /// <summary>
        /// 每次获取时顺延有效期（同Sliding）
        /// </summary>
        OnGet = Sliding
    }
}
