using System;

namespace Mirorel.Enterprise.Caching
{
    /// <summary>
    /// 可过期缓存提供者抽象类
    /// </summary>
    public abstract class TimeoutCacheProvider : Disposable
    {
        #region abstract functions
        /// <summary>
        /// 缓存项计数
        /// </summary>
        public abstract long Count { get; }

        /// <summary>
        /// 缓存Add操作
        /// </summary>
        /// <param name="key">缓存键对象</param>
        /// <param name="value">缓存值对象</param>
        /// <param name="policy">回收策略</param>
        /// <param name="callback">释放回调委托</param>
        /// <returns>成功true失败false</returns>
        public abstract bool Add(object key, object value, TimeoutCacheItemPolicy policy, TimeoutCacheItemRemovedCallback callback);

        /// <summary>
        /// 获取缓存键对象对应的缓存值对象
        /// </summary>
        /// <param name="key">缓存键对象</param>
        /// <returns>成功返回缓存值对象，失败返回null</returns>
        public abstract object Get(object key);

        /// <summary>
        /// 缓存更新操作，没有键对象也执行Add的动作
        /// </summary>
        /// <param name="key">缓存键对象</param>
        /// <param name="value">缓存值对象</param>
        /// <param name="policy">回收策略</param>
        /// <param name="callback">释放回调委托</param>
        /// <returns>成功true失败false</returns>
        public abstract bool Update(object key, object value, TimeoutCacheItemPolicy policy, TimeoutCacheItemRemovedCallback callback);

        /// <summary>
        /// 缓存更新操作
        /// </summary>
        /// <param name="key">缓存键对象</param>
        /// <param name="value">缓存值对象</param>
        /// <returns>成功true失败false</returns>
        public abstract bool Update(object key, object value);

        /// <summary>
        /// 从提供者中删掉指定的对象
        /// </summary>
        /// <param name="key">删除对象的键</param>
        /// <returns>缓存项对象，如果指定的键不存在，则为 null</returns>
        public abstract TimeoutCacheItem Remove(object key);

        /// <summary>
        /// 从提供者中清楚所有缓存项
        /// </summary>
        /// <returns>清除的数量</returns>
        public abstract long Clear();

        /// <summary>
        /// 从提供者中清楚所有缓存项
        /// </summary>
        /// <returns>清除的数量</returns>
        public abstract long Clear(Action<TimeoutCacheItem> beforeRemove, Action<TimeoutCacheItem> afterRemove);

        /// <summary>
        /// 从提供者中查询是否含有指定的键对象
        /// </summary>
        /// <param name="key">要查询的健对象</param>
        /// <returns>若提供者中有指定的键对象返回true，反之返回false</returns>
        public abstract bool Contains(object key);

        /// <summary>
        /// 从提供者中获取指定数量的元素
        /// </summary>
        /// <param name="maxNum">要获取的元素数量</param>
        /// <returns>包含指定数量的元素数组，若maxNum大于缓存项个数则获取所有</returns>
        public abstract TimeoutCacheItem[] GetRange(int maxNum);

        /// <summary>
        /// 从提供者中按条件筛选结果
        /// </summary>
        /// <typeparam name="T">返回值类型</typeparam>
        /// <param name="where">过滤器</param>
        /// <param name="expr">返回结果规则</param>
        /// <returns>筛选结果</returns>
        public abstract T[] Filte<T>(Func<TimeoutCacheItem, bool> where, Func<TimeoutCacheItem, T> expr);

        #endregion
    }
}
