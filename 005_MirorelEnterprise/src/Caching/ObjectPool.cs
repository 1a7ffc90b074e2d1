/*
 * Generic object pool over a HybridDictionary that maps increasing int keys to ObjectPoolItem
 * wrappers, each carrying an object from the subclass's NewObject and an idle flag. Get marks the
 * first idle item busy under Pool.SyncRoot. When none is idle, a Dynamic pool adds a batch of
 * innerStep new objects, while a Fixed pool returns null and ForceGet blocks on a ManualResetEvent
 * that Put signals. FreeNumber and Count follow every change, and Recycle removes idle items
 * beyond innerStep. A Fixed pool only gains objects through the protected AddNewObjects methods,
 * so a subclass has to fill it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;

namespace Mirorel.Enterprise.Caching
{
    /// <summary>
    /// 资源池实例
    /// </summary>
    /// <typeparam name="T">类型</typeparam> 
    public class ObjectPoolItem<T>
    {
        #region properties
        /// <summary>
        /// 获取或设置实例键
        /// </summary>
        internal int Key { get; set; }

        /// <summary>
        /// 获取或设置实例状态是否为闲状态
        /// </summary>
        internal bool IsIdle { get; set; }

        /// <summary>
        /// 获取池中对象
        /// </summary>
        public T PoolObject { get; internal set; }

        #endregion
    }

    /// <summary>
    /// 对象池
    /// </summary>
    public abstract class ObjectPool<T> : Pool, IObjectPool<ObjectPoolItem<T>>
    {
        #region fields
        /// <summary>
        /// 当前使用索引
        /// </summary>
        private int innerIndex;

        /// <summary>
        /// 步长
        /// </summary>
        private int innerStep;

        /// <summary>
        /// 控制线程对象
        /// </summary>
        private ManualResetEvent innerEvent;

        /// <summary>
        /// 控制线程使用的同步块对象
        /// </summary>
        private object innerEventSyncRoot;

        /// <summary>
        /// 创建池中对象
        /// </summary>
        /// <returns></returns>
        protected abstract T NewObject();
        #endregion

        #region properties
        /// <summary>
        /// 获取池
        /// </summary>
        protected HybridDictionary Pool { get; private set; }

        /// <summary>
        /// 获取池中元素的数量
        /// </summary>
        public int Count { get; protected set; }

        #endregion

        #region functions
        /// <summary>
        /// 构造函数（默认使用Dynamic模式）
        /// </summary>
        /// <param name="capacity">容量</param>
        protected ObjectPool(int capacity)
            : this(capacity, PoolStyle.Dynamic)
        {

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="capacity">容量</param>
        /// <param name="style">线程安全式的对象池创建方式</param>
        protected ObjectPool(int capacity, PoolStyle style)
        {
            this.Style = style;
            if (style == PoolStyle.Fixed)
            {
                // Fixed pools get capacity as the dictionary's initial size, plus a signalled
                // event and a lock object used by ForceGet. Dynamic pools leave both null, which
                // is why ForceGet and Put touch the event only for Fixed.
                Pool = new HybridDictionary(capacity);
                innerEvent = new ManualResetEvent(true);
                innerEventSyncRoot = new object();
            }
            else
            {
                Pool = new HybridDictionary();
                innerEvent = null;
                innerEventSyncRoot = null;
            }
            this.Count = 0;
            innerIndex = 0;
            this.FreeNumber = 0;
            // The batch size is a tenth of capacity, falling back to the whole capacity when that
            // rounds to zero: capacity 25 gives 2, capacity 7 gives 7. It is both the growth batch
            // and the idle count that Recycle keeps.
            innerStep = capacity / 10;
            if (innerStep == 0)
            {
                innerStep = capacity;
            }
        }
        #endregion

        #region DisposableObject managed and non-managed functions
        /// <summary>
        /// 释放非托管资源
        /// </summary>
        protected override void DisposeNonManagedResource()
        {
            //必须重写abstract函数，但不需要具体内容
        }

        /// <summary>
        /// 释放托管资源
        /// </summary>
        protected override void DisposeManagedResource()
        {
            //释放dictionary
            if (this.Pool != null)
            {
                lock (this.Pool.SyncRoot)
                {
                    this.Pool.Clear();
                    this.Pool = null;
                    innerIndex = 0;
                    innerStep = 0;
                    this.Count = 0;
                    this.FreeNumber = 0;
                    GC.Collect();
                }
            }

            //释放手动事件
            if (innerEvent != null)
            {
                // The event exists only for Fixed pools, hence the null check.
                innerEvent.Dispose();
                innerEvent = null;
            }

        }
        #endregion

        #region IShareableResourcePool<T> Members
        /// <summary>
        /// 从池获取资源
        /// </summary>
        /// <returns>获取的资源</returns>
        public ObjectPoolItem<T> Get()
        {
            ObjectPoolItem<T> freeObject;
            lock (this.Pool.SyncRoot)
            {
                // Selection, the busy flag and the counter change happen under one lock, so two
                // callers cannot receive the same item.
                freeObject = GetFreeObject();
                if (freeObject != null)
                {
                    freeObject.IsIdle = false;
                    this.FreeNumber--;
                }
                else
                {
                    // Null means no idle item could be found or created.
                    return null;
                }
            }
            return freeObject;
        }

        /// <summary>
        /// 从池获取资源（如果当前线程安全方式为fixed,若获取不到实例对象将阻塞线程直至获取到，不会返回空值）
        /// </summary>
        /// <returns>获取的资源</returns>
        public ObjectPoolItem<T> ForceGet()
        {
            if (Style == PoolStyle.Fixed)
            {
                // This lock lets one ForceGet caller at a time wait on the event; the others queue
                // on the lock.
                lock (this.innerEventSyncRoot)
                {
                    // Resetting before the first attempt discards a signal left by earlier Puts,
                    // so a wait only ends on a Put that follows the failed Get.
                    innerEvent.Reset();
                    ObjectPoolItem<T> item = Get();
                    while (item == null)
                    {
                        // Resetting before each Get means a Put after that Get leaves the event
                        // set, so the wait returns.
                        innerEvent.WaitOne();
                        innerEvent.Reset();
                        item = Get();
                    }
                    return item;
                }
            }
            else
            {
                // Dynamic pools grow inside Get, so there is no waiting.
                return Get();
            }
        }

        /// <summary>
        /// 将资源放回池中
        /// </summary>
        /// <param name="item">资源对象</param>
        public void Put(ObjectPoolItem<T> item)
        {
            // Null items and items already idle are ignored, so a second Put does not inflate
            // FreeNumber.
            if (item != null && !item.IsIdle)
            {
                lock (this.Pool.SyncRoot)
                {
                    item.IsIdle = true;
                    this.FreeNumber++;
                    item = null;//如果不释放引用，就会导致成员变量里面的值虽然变成null了，局部变量仍然保留了先前对应的值，
                                    //导致GC.Collect()不起作用
                }
                //控制线程事件
                if (Style == PoolStyle.Fixed)
                {
                    // Signalled after the pool lock is released, waking a ForceGet waiter to retry
                    // Get.
                    innerEvent.Set();
                }
            }
        }

        /// <summary>
        /// 添加新的界定数量的对象
        /// </summary>
        /// <param name="num">要添加对象的数量</param>
        protected void AddNewObjects(int num)
        {
            // Takes no lock itself: Get's lock covers the call from GetFreeObject, and
            // AddNewObjectsThreadSecurity wraps it in the same lock.
            for (int i = 0; i < num; i++)
            {
                T obj = NewObject();
                // The key is innerIndex before the increment, and keys are never reused: with
                // innerIndex 5 and num 3, keys 5, 6 and 7 are added and innerIndex ends at 8.
                this.Pool.Add(innerIndex,
                    new ObjectPoolItem<T>()
                    {
                        IsIdle = true,
                        Key = innerIndex++,
                        PoolObject = obj
                    });

                this.FreeNumber++;
                this.Count++;

                obj = default(T); //如果不释放引用，就会导致成员变量里面的值虽然变成null了，局部变量仍然保留了先前对应的值，
                                  //导致GC.Collect()不起作用
            }
        }

        /// <summary>
        /// 添加新的界定数量的对象(线程安全函数)
        /// </summary>
        /// <param name="num">要添加对象的数量</param>
        protected void AddNewObjectsThreadSecurity(int num)
        {
            lock (this.Pool.SyncRoot)
            {
                AddNewObjects(num);
            }
        }

        /// <summary>
        /// 从池中得到一个空闲资源
        /// </summary>
        /// <returns>得到的资源对象</returns>
        private ObjectPoolItem<T> GetFreeObject()
        {
            ObjectPoolItem<T> freeObject = null;

            //得到一个空闲资源
            foreach (ObjectPoolItem<T> item in Pool.Values)
            {
                // A linear scan that returns the first idle item in the dictionary's enumeration
                // order.
                if (item.IsIdle)
                {
                    freeObject = item;
                    break;
                }
            }

            //考虑到没有空闲资源情况，创建新对象
            if (freeObject == null && Style == PoolStyle.Dynamic)
            {
                // Grows by one batch and hands out the last object added, whose key is innerIndex
                // - 1; the rest of the batch stays idle.
                AddNewObjects(innerStep);
                if (Pool[innerIndex - 1] as ObjectPoolItem<T> != null &&
                    (Pool[innerIndex - 1] as ObjectPoolItem<T>).IsIdle)
                {
                    return Pool[innerIndex - 1] as ObjectPoolItem<T>;
                }
                return null;
            }
            return freeObject;
        }

        /// <summary>
        /// 批量回收对象
        /// </summary>
        public void Recycle()
        {
            lock (this.Pool.SyncRoot)
            {
                //保证空闲资源不少于batchSize个
                if (this.FreeNumber > this.innerStep)
                {
                    // Keeps innerStep idle objects: FreeNumber 12 with innerStep 2 removes 10.
                    int num = (this.FreeNumber - innerStep);
                    //创建待删除对象数组
                    ObjectPoolItem<T>[] items = new ObjectPoolItem<T>[num];

                    //寻找待删除对象
                    foreach (ObjectPoolItem<T> item in this.Pool.Values)
                    {
                        // Only idle items are picked, so busy objects stay in the pool however
                        // many there are.
                        if (item.IsIdle && num > 0)
                        {
                            // Slots fill from the end of the array; any slot left unfilled stays
                            // null and is skipped below.
                            items[--num] = item;
                            if (num <= 0)
                            {
                                break;
                            }
                        }
                    }

                    //删除资源对象
                    for (int i = 0; i < items.Length; i++)
                    {
                        if (items[i] == null)
                        {
                            continue;
                        }
                        // Each removal also decrements FreeNumber and Count, keeping them in step
                        // with the dictionary.
                        this.Pool[items[i].Key] = null;
                        this.Pool.Remove(items[i].Key);
                        items[i] = null;
                        this.FreeNumber--;
                        this.Count--;
                    }

                    //强制垃圾回收
                    items = null;
                    // Forces a collection while the pool lock is still held.
                    GC.Collect();
                }
            }
        }
        #endregion
    }
}
