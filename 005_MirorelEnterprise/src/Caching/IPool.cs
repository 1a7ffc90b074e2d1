namespace Mirorel.Enterprise.Caching
{
    /// <summary>
    /// 池
    /// </summary>
    public interface IPool
    {
        /// <summary>
        /// 获取池中可用的实例的数量
        /// </summary>
        int FreeNumber { get; }
        /// <summary>
        /// 获取池中的线程安全方式
        /// </summary>
        PoolStyle Style { get; }
    }

    /// <summary>
    /// 对象池
    /// </summary>
    public interface IObjectPool<TItem> : IPool
    {
        TItem Get();
        TItem ForceGet();
        void Put(TItem item);
        void Recycle();
    }
}
