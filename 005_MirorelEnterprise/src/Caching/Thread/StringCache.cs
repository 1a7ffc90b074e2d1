/*
 * String cache that stores each written string under a fresh Guid key in a HybridDictionary and
 * runs every dictionary access through DoActionInLock on the dictionary's SyncRoot. Write is all
 * or nothing against the Size limit from the base class, and Read returns a window of positions in
 * the dictionary's enumeration order.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;

namespace Mirorel.Enterprise.Caching.Thread
{
    /// <summary>
    /// 日志缓存
    /// </summary>
    public class StringCache : CacheBase<string>
    {
        /// <summary>
        /// Keys only keep entries distinct; callers never see them.
        /// </summary>
        private HybridDictionary innerCache;

        /// <summary>
        /// 构造函数，初始化缓存
        /// </summary>
        /// <param name="name">缓存名称</param>
        /// <param name="size">缓存大小</param>
        public StringCache(string name, int size)
            : base(name, size)
        {
            innerCache = new HybridDictionary();
        }

        #region ICache<LogObject> Members

        /// <summary>
        /// 读操作
        /// </summary>
        /// <param name="index">索引</param>
        /// <param name="length">从索引开始获取的长度</param>
        /// <returns>读取的值</returns>
        public override string[] Read(int index, int length)
        {
            string[] result = null;
            DoActionInLock(() =>
            {
                // A request that reaches past the stored count, starts below zero, or starts at or
                // beyond Size returns null.
                if ((index + length) <= innerCache.Count &&
                index >= 0 && index < Size)
                {
                    IDictionaryEnumerator tor = innerCache.GetEnumerator();
                    // With 10 entries, Read(2, 3) makes a 3-element array filled from enumeration
                    // positions 2, 3 and 4.
                    result = new string[Math.Min(length, innerCache.Count - index)];
                    int j = 0;
                    while (tor.MoveNext())
                    {
                        if (j >= (index + length)) break;
                        if (j >= index)
                            result[j - index] = tor.Value.ToString();
                        j++;
                    }
                }
            });

            return result;

        }

        /// <summary>
        /// 写操作
        /// </summary>
        /// <param name="index">索引</param>
        /// <param name="data">保存的值</param>
        /// <returns>写入数目</returns>
        public override int Write(int index, string[] data)
        {
            int result = 0;
            DoActionInLock(() =>
            {
                int remainingSpace = 0;
                // If the batch does not fit, nothing is written. For example, with Size 100, 95
                // stored and 10 strings, PostCacheSpaceIsLow receives the 5 free slots and 0 is
                // returned.
                if (IsCacheSpaceLow(data.Length, out remainingSpace))
                {
                    PostCacheSpaceIsLow(remainingSpace);
                    result = 0;
                    return;
                }

                foreach (string tmp in data)
                {
                    // The index argument is not used; every string is added under a new key.
                    innerCache.Add(Guid.NewGuid(), tmp);
                }
                result = data.Length;
            });

            return result;
        }

        /// <summary>
        /// 写操作
        /// </summary>
        /// <param name="data">保存的值</param>
        /// <returns>写入数目</returns>
        public override int Write(string[] data)
        {
            // Passes -1 as the index, which Write ignores.
            return Write(-1, data);
        }

        /// <summary>
        /// 清楚缓存数据
        /// </summary>
        public override void Clear()
        {
            DoActionInLock(() =>
            {
                innerCache.Clear();
            });
        }

        /// <summary>
        /// 读取全部数据
        /// </summary>
        /// <returns>日志对象</returns>
        public override string[] ReadAll()
        {
            // Reads everything at the current count; when Size is positive, an empty cache gives
            // an empty array, since 0 + 0 does not exceed 0.
            return Read(0, innerCache.Count);
        }

        #endregion

        #region DisposableObject 成员

        /// <summary>
        /// 释放非托管资源
        /// </summary>
        protected override void DisposeNonManagedResource()
        {
        }

        /// <summary>
        /// 释放托管资源
        /// </summary>
        protected override void DisposeManagedResource()
        {
        }
        #endregion

        #region protected functions

        /// <summary>
        /// 检查缓存空间是否已满
        /// </summary>
        /// <param name="num">插入节点数量</param>
        /// <param name="remainingSpace">剩余空间</param>
        /// <returns>false: 空间未满, true: 空间已满</returns>
        protected override bool IsCacheSpaceLow(int num, out int remainingSpace)
        {
            // True when adding num entries would exceed Size; remainingSpace reports how many more
            // entries fit.
            remainingSpace = Size - innerCache.Count;
            return (innerCache.Count + num) > Size;
        }

        #endregion

        #region private functions

        /// <summary>
        /// 对字典的操作加锁
        /// </summary>
        /// <param name="action"></param>
        private void DoActionInLock(Action action)
        {
            // The lambdas in Read, Write and Clear run inside this lock, so each one is atomic
            // against the others.
            lock (innerCache.SyncRoot)
            {
                action();
            }
        }
        #endregion

    }
}
