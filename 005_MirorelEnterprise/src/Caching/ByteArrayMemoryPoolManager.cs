/*
 * Keeps one byte-array pool per requested size in a static dictionary, guarded by a single lock.
 * Alloc creates a pool of capacity 500 the first time a size is asked for, then takes an item from
 * it. Dealloc finds the pool by the length of the item's array and puts the item back. Using wraps
 * Alloc, the caller's action and Dealloc in one call.
 */
using System;
using System.Collections.Generic;

namespace Mirorel.Enterprise.Caching
{
    /// <summary>
    /// 字节数组内存池的管理器。
    /// </summary>
    public static class ByteArrayMemoryPoolManager
    {
        /// <summary>
        /// Keyed by array length in bytes; the initial capacity of 20 is only a sizing hint, and
        /// more sizes can be added.
        /// </summary>
        private static Dictionary<int, ByteArrayMemoryPool> innerPools;
        private static object innerSyncroot;

        // 静态初始化
        static ByteArrayMemoryPoolManager()
        {
            innerPools = new Dictionary<int, ByteArrayMemoryPool>(20);
            innerSyncroot = new object();
        }

        /// <summary>
        /// 申请尺寸为指定数值的内存块。
        /// </summary>
        /// <param name="size">所需内存块的字节数</param>
        /// <returns>字节数组内存池项</returns>
        public static MemoryPoolItem<byte[]> Alloc(int size)
        {
            MemoryPoolItem<byte[]> retValue;
            // The lock covers both the check-and-add and the Get, so two threads cannot both add
            // the same size, which would make Add throw on the duplicate key.
            lock (innerSyncroot)
            {
                // 判断是否已有指定大小的内存池，如果没有则创建
                if (!innerPools.ContainsKey(size))
                {
                    innerPools.Add(size, new ByteArrayMemoryPool(500, size));
                }

                // 从相应内存池中尝试取出
                retValue = innerPools[size].Get();
            }

            return retValue;
        }

        /// <summary>
        /// 归还以字节数组为值的内存池项。
        /// </summary>
        /// <param name="poolItem">字节数组内存池项</param>
        public static void Dealloc(MemoryPoolItem<byte[]> poolItem)
        {
            // The pool is chosen by Data.Length, so an item whose length matches no pool is
            // dropped. A null poolItem throws NullReferenceException.
            lock (innerSyncroot)
            {
                // 将内存归还到相应尺寸的内存池中
                if (innerPools.ContainsKey(poolItem.Data.Length))
                {
                    innerPools[poolItem.Data.Length].Put(poolItem);
                }
            }
        }

        /// <summary>
        /// 尝试申请尺寸为指定数值的内存块并执行指定操作，最后释放所申请的内存置池中，
        /// 即相当于using (MemoryPool...)的功能。建议尽量使用该方法，因为其可以自动
        /// 归还申请到的内存块，如果一时忘记归还将会产生内存泄漏。
        /// </summary>
        /// <param name="size">申请的内存块大小</param>
        /// <param name="action">使用申请的内存块缓冲数据的方法</param>
        public static void Using(int size, Action<byte[]> action)
        {
            var memoryPoolItem = Alloc(size);
            try
            {
                // With a null action the block is still allocated and returned.
                if (action != null)
                {
                    action(memoryPoolItem.Data);
                }
            }
            catch { }
            // This runs after the empty catch, so the block goes back to its pool even when the
            // action throws, and that exception never reaches the caller.
            Dealloc(memoryPoolItem);
        }
    }
}
