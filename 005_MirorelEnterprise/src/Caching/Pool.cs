namespace Mirorel.Enterprise.Caching
{
    /// <summary>
    /// Fixed never grows past what AddNewObjects created and can block in ForceGet; Dynamic grows
    /// by a batch when empty.
    /// </summary>
    public enum PoolStyle
    {
        /// <summary>
        /// Fixed线程安全型
        /// </summary>
        Fixed,

        /// <summary>
        /// Dynamic线程安全型
        /// </summary>
        Dynamic
    }

    /// <summary>
    /// 池
    /// </summary>
    public abstract class Pool : Disposable, IPool
    {
        #region IPool Members
        /// <summary>
        /// 获取池中可用的实例的数量
        /// </summary>
        public int FreeNumber { get; protected set; }
        /// <summary>
        /// 获取池中的线程安全方式
        /// </summary>
        public PoolStyle Style { get; protected set; }
        #endregion
    }
}
