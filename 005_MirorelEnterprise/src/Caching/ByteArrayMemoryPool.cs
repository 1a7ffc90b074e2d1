/*
 * Pools byte arrays that all have one fixed length, on top of MemoryPool<byte[]>. Each constructor
 * records the length, then appends capacity items to the free chain. NewItem supplies each new
 * item as a zero-filled array of ArraySize bytes.
 */
namespace Mirorel.Enterprise.Caching
{
    /// <summary>
    /// 字节数组内存池。提供“申请”与“归还”功能。
    /// </summary>
    public class ByteArrayMemoryPool : MemoryPool<byte[]>
    {
        /// <summary>
        /// 池中的每个字节数组的元素长度。
        /// </summary>
        public int ArraySize
        {
            get;
            // Only the constructors set this, so the array length is fixed for the whole life of
            // the pool.
            private set;
        }

        /// <summary>
        /// 构造新实例。
        /// </summary>
        /// <param name="capacity">池容量，即最大能存放的字节数组个数</param>
        /// <param name="step">每次扩容的数量</param>
        /// <param name="arraySize">池中每个字节数组的元素长度</param>
        public ByteArrayMemoryPool(int capacity, int step, int arraySize)
            : base(capacity, step)
        {
            // ArraySize is set before the chain is appended because NewItem reads it; an item made
            // earlier would have length 0.
            ArraySize = arraySize;
            AppendPoolItemChain(FreeRoot, capacity);
        }

        /// <summary>
        /// 构造新实例。
        /// </summary>
        /// <param name="capacity">池容量，即最大能存放的字节数组个数</param>
        /// <param name="arraySize">池中每个字节数组的元素长度</param>
        public ByteArrayMemoryPool(int capacity, int arraySize)
            : base(capacity)
        {
            ArraySize = arraySize;
            AppendPoolItemChain(FreeRoot, capacity);
        }

        protected override byte[] NewItem()
        {
            // A negative ArraySize makes this array creation throw OverflowException.
            return new byte[ArraySize];
        }
    }
}
