namespace Mirorel.Enterprise.Caching
{
    /// <summary>
    /// 内存池实例
    /// </summary>
    public class MemoryPoolItem<TItem>
    {
        #region properties

        /// <summary>
        /// 获取对前驱实例的引用
        /// </summary>
        internal MemoryPoolItem<TItem> Prev { get; set; }

        /// <summary>
        /// 获取对后续实例的引用
        /// </summary>
        internal MemoryPoolItem<TItem> Next { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public TItem Data { get; set; }

        /// <summary>
        /// 是否空闲
        /// </summary>
        internal bool IsFree { get; set; }

        #endregion

        /// <summary>
        /// 默认初始化
        /// </summary>
        internal MemoryPoolItem()
        {
            // A new node starts unlinked and free; the pool's sentinels override IsFree to false.
            this.Prev = null;
            this.Next = null;
            this.Data = default(TItem);
            this.IsFree = true;
        }
    }
}
