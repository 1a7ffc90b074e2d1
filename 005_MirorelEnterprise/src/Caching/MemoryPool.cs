/*
 * Pools TItem instances created by a subclass's NewItem, holding each in a doubly linked
 * MemoryPoolItem node on one of two chains that start at data-less head nodes: a free chain and a
 * busy chain. Get, under one shared lock, takes the first free node and pushes it onto the busy
 * chain, growing the free chain by Step new nodes when it is empty. Put moves a busy node back to
 * the front of the free chain. Dispose walks both chains, unlinks every node and clears its Data,
 * after which the pool cannot be used.
 */
using System;

namespace Mirorel.Enterprise.Caching
{
    /// <summary>
    /// 内存池
    /// </summary>
    public abstract class MemoryPool<TItem> : IDisposable
    {
        #region fields
        /// <summary>
        /// 默认容量
        /// </summary>
        private const int DEFAULT_CAPACITY = 200;

        /// <summary>
        /// 默认步长
        /// </summary>
        private const int DEFAULT_STEP = 100;

        /// <summary>
        /// 内存池同步块
        /// </summary>
        private object innerSyncroot;

        /// <summary>
        /// 内存池： 空闲链条表头
        /// </summary>
        private MemoryPoolItem<TItem> innerFreeRoot;

        /// <summary>
        /// 内存池：使用中的链条表头
        /// </summary>
        private MemoryPoolItem<TItem> innerBusyRoot;
        #endregion

        #region properties
        /// <summary>
        /// 获取空闲结点链条的表头
        /// </summary>
        protected MemoryPoolItem<TItem> FreeRoot { get { return innerFreeRoot; } }
        /// <summary>
        /// 获取占用结点链条的表头
        /// </summary>
        protected MemoryPoolItem<TItem> BusyRoot { get { return innerBusyRoot; } }
        /// <summary>
        /// 获取内存池容量
        /// </summary>
        public int Capacity { get; private set; }
        /// <summary>
        /// 获取内存池步长
        /// </summary>
        public int Step { get; private set; }
        #endregion

        #region 构造函数
        /// <summary>
        /// MemoryPool构造函数
        /// </summary>
        /// <param name="capacity">容量</param>
        public MemoryPool(int capacity)
        {
            // Zero or negative capacity throws before any chain or lock exists.
            if (capacity <= 0)
            {
                throw new ArgumentException("capacity is invalid.");
            }

            //设置容量和步长
            this.Capacity = capacity;
            // The default step of 100 stays unless the two-argument constructor replaces it after
            // this constructor has run.
            this.Step = DEFAULT_STEP;

            //创建内存池同步块
            this.innerSyncroot = new object();

            //创建内存池
            innerFreeRoot = new MemoryPoolItem<TItem>()
            {
                IsFree = false,
            };
            // Both heads are sentinels that never hold data; every real node sits after one, so
            // unlinking can always write through item.Prev without a null check.
            innerBusyRoot = new MemoryPoolItem<TItem>()
            {
                IsFree = false,
            };
        }

        /// <summary>
        /// MemoryPool构造函数
        /// </summary>
        /// <param name="capacity">容量</param>
        /// <param name="step">步长</param>
        public MemoryPool(int capacity, int step)
            : this(capacity)
        {
            // Checked after the chained constructor has run, so capacity is validated first.
            if (step <= 0)
            {
                throw new ArgumentException("step is invalid.");
            }
            this.Step = step;
        }

        #endregion

        #region IDisposable 成员

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // A second call finds the lock object already null and does nothing.
            if (innerSyncroot != null)
            {
                lock (innerSyncroot)
                {
                    //释放所有链条空闲结点的资源（从链条的头部开始释放）
                    MemoryPoolItem<TItem> p = innerFreeRoot;
                    MemoryPoolItem<TItem> next;
                    // Each step cuts the link between p and its successor and drops the
                    // successor's Data, so nodes still held by callers no longer keep pooled items
                    // reachable.
                    while (p.Next != null)
                    {
                        next = p.Next;
                        next.Prev = null;  //第一个链条表头的跳转指针Prev应该被先设置为空
                        next.Data = default(TItem);
                        p.Next = null;
                        p = next;
                    }

                    //释放所有链条占用结点的资源（从链条的头部开始释放）
                    p = innerBusyRoot;
                    while (p.Next != null)
                    {
                        next = p.Next;
                        next.Prev = null;  //第一个链条表头的跳转指针Prev应该被先设置为空
                        next.Data = default(TItem);
                        p.Next = null;
                        p = next;
                    }
                    // With the heads and the lock object gone, a later Get or Put fails at its
                    // lock statement.
                    innerBusyRoot = null;
                    innerFreeRoot = null;
                }

                //释放同步块
                innerSyncroot = null;
                // Forces a full collection and waits for pending finalizers to finish.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }
        #endregion

        #region public函数
        /// <summary>
        /// 得到资源结点
        /// </summary>
        /// <returns>底层内存池资源结点</returns>
        public MemoryPoolItem<TItem> Get()
        {
            MemoryPoolItem<TItem> target = null;
            // Both chains are edited only under this lock, which keeps the free and busy links
            // consistent with each other.
            lock (innerSyncroot)
            {
                //处理空闲链条上的第一个空结点
                if (innerFreeRoot.Next == null)
                {
                    // This is the only place the pool grows: an empty free chain receives Step new
                    // nodes, e.g. 100 NewItem calls on the first Get with the default step.
                    AppendPoolItemChain(innerFreeRoot, this.Step);
                }
                MemoryPoolItem<TItem> freeItem = innerFreeRoot.Next;

                // Unlinks the first free node; only the successor's Prev needs repointing to the
                // head.
                innerFreeRoot.Next = freeItem.Next;
                if (freeItem.Next != null) // next如果不为空，就把next前一个指针指向root
                {
                    freeItem.Next.Prev = innerFreeRoot;
                }
                // The node's old links are cleared before it is spliced into the busy chain.
                freeItem.IsFree = false;
                freeItem.Next = null;
                freeItem.Prev = null;

                //让实例放在忙碌链条的头部
                freeItem.Next = innerBusyRoot.Next;
                if (freeItem.Next != null)
                {
                    freeItem.Next.Prev = freeItem;
                }
                // The node is spliced in right after the busy head, so the busy chain runs newest
                // first.
                freeItem.Prev = innerBusyRoot;
                innerBusyRoot.Next = freeItem;

                target = freeItem;
            }
            return target;
        }

        /// <summary>
        /// 返回资源池中
        /// </summary>
        /// <param name="item">底层内存池资源结点</param>
        public void Put(MemoryPoolItem<TItem> item)
        {
            lock (innerSyncroot)
            {
                // The flag makes Put of a node that is already free a no-op, so a double Put
                // cannot splice the same node in twice.
                if (!item.IsFree)
                {
                    #region //将忙碌链条上的实例移动到空闲链条,忙碌上的相应实例为item
                    // Unlinks item from wherever it stands in the busy list.
                    item.Prev.Next = item.Next;
                    if (item.Next != null)
                    {
                        item.Next.Prev = item.Prev;
                    }
                    item.IsFree = true;
                    item.Next = null;
                    item.Prev = null;

                    //让实例放在空闲链条的头部
                    item.Next = innerFreeRoot.Next;
                    if (item.Next != null)
                    {
                        item.Next.Prev = item;
                    }
                    // Pushed to the front, so the next Get reuses the most recently returned node
                    // first.
                    item.Prev = innerFreeRoot;
                    innerFreeRoot.Next = item;
                    item = null;//如果不释放引用，就会导致成员变量里面的值虽然变成null了，局部变量仍然保留了先前对应的值，
                                //导致GC.Collect()不起作用
                    #endregion
                }
            }
        }
        #endregion

        #region protected函数
        /// <summary>
        /// Called once per new node, while the growing Get holds the pool lock.
        /// </summary>
        protected abstract TItem NewItem();
        /// <summary>
        /// 为相应的链条扩容
        /// </summary>
        /// <param name="root">表头</param>
        /// <param name="count">扩容数量</param>
        protected void AppendPoolItemChain(MemoryPoolItem<TItem> root, int count)
        {
            // A null root adds nothing.
            if (root != null)
            {
                MemoryPoolItem<TItem> item = root;
                for (int i = 0; i < count; i++)
                {
                    // Overwrites root.Next, so it must only be called when nothing follows root,
                    // as Get ensures; each new node takes the previous one as its Prev.
                    item.Next = new MemoryPoolItem<TItem>()
                    {
                        //在此创建实例
                        Data = NewItem(),

                        IsFree = true,
                        Next = null,
                        Prev = item
                    };
                    item = item.Next;
                }
            }
        }
        #endregion

    }
}
