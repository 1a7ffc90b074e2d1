/*
 * Buffers submitted values and hands them to the subclass's OnWork on one long-running task
 * started by the constructor, wrapping each call in HelperRoutines.DoActionSecurity. QueueWork
 * enqueues under a lock and sets a manual-reset event. The worker drains the queue in batches,
 * resets the event only while it sees the queue empty, and then blocks on it. Disposal sets and
 * disposes the event and clears the run flag so the worker leaves its loop.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

#endregion

namespace Mirorel.Enterprise
{
    /// <summary>
    /// 工作队列抽象基类
    /// </summary>
    /// <typeparam name="T">工作队列所处理的数据的类型</typeparam>
    public abstract class WorkerQueue<T>:Disposable
    {
        #region Fields

        /// <summary>
        /// 缓存
        /// </summary>
        Queue<T> innerCache;

        /// <summary>
        /// 操作缓存时的线程同步标记
        /// </summary>
        Object innerSyncroot;

        /// <summary>
        /// 等待辅助线程启动的必要工具
        /// </summary>
        ManualResetEvent innerWaitHandler;

        /// <summary>
        /// 辅助线程继续运行标记
        /// </summary>
        volatile Boolean innerCanRun;

        /// <summary>
        /// 无效值
        /// </summary>
        T innerInvalidValue;

        #endregion

        #region Methods

        /// <summary>
        /// 子类具体的工作实现
        /// </summary>
        /// <param name="data">工作队列所处理的数据</param>
        protected abstract void OnWork(T data);

        /// <summary>
        /// 获取无效值
        /// </summary>
        /// <returns></returns>
        protected abstract T GetInvalidValue();

        /// <summary>
        /// Checked both when a value is submitted and again just before OnWork runs; rejected
        /// values are dropped silently.
        /// </summary>
        protected abstract Boolean IsValid(T data);

        #endregion

        #region Constructors

        /// <summary>
        /// 初始化 WorkerQueue
        /// </summary>
        protected WorkerQueue()
        {
            // GetInvalidValue runs from the base constructor, before any subclass constructor
            // body, so it cannot rely on subclass fields.
            this.innerInvalidValue = this.GetInvalidValue();
            this.innerCanRun = true;
            this.innerSyncroot = new object();
            this.innerWaitHandler = new ManualResetEvent(false);
            this.innerCache = new Queue<T>();

            Task.Factory.StartNew(() => this.Worker(), TaskCreationOptions.LongRunning);
        }

        #endregion

        #region Method of worker queue

        /// <summary>
        /// 提交任务
        /// </summary>
        /// <param name="data">所提交的数据</param>
        public void QueueWork(T data)
        {
            if (!this.IsValid(data))
                return;

            lock (this.innerSyncroot)
            {
                this.innerCache.Enqueue(data);
            }

            // Signals after the lock is released; the event stays set until the worker resets it
            // on seeing an empty queue.
            this.innerWaitHandler.Set();
        }

        /// <summary>
        /// 具体的工作逻辑
        /// </summary>
        private void Worker()
        {
            List<T> datas = new List<T>();
            Int32 count = 0;

            while (this.innerCanRun)
            {
                lock (this.innerSyncroot)
                {
                    if (this.innerCache.Count > 0)
                    {
                        // Count shrinks with each dequeue, so one pass takes about half the queue:
                        // with 4 queued it takes 2 and leaves 2, and the next pass starts without
                        // waiting because the count is nonzero.
                        for (var i = 0; i < this.innerCache.Count; ++i)
                            datas.Add(this.innerCache.Dequeue());
                    }
                }

                //处理工作任务队列中的所有任务
                for (int i = 0; i < datas.Count; i++)
                {
                    if (this.IsValid(datas[i]))
                    {
                        // Runs outside the lock so QueueWork callers are not blocked while work is
                        // in progress.
                        HelperRoutines.DoActionSecurity(
                            () => this.OnWork(datas[i]),
                            null);
                    }
                }

                datas.Clear();
                // After disposal the loop leaves without waiting, even if values remain queued.
                if (this.IsDisposed)
                    break;

                lock (this.innerSyncroot)
                {
                    count = this.innerCache.Count;
                    // Reset while the queue is seen empty, so a QueueWork after this point Sets again.
                    if (count == 0) { this.innerWaitHandler.Reset(); }
                }

                //如果外部没有新提交的工作任务，且此时uDCS处于正常工作状态
                //则通过事件等待来阻止自身占用系统CPU
                if ( count == 0 && this.innerCanRun )
                {
                    try
                    {
                        // The catch covers a handle disposed during shutdown.
                        this.innerWaitHandler.WaitOne();
                    }
                    catch { }                    
                }
            }
        }

        #endregion

        #region Method of disposable

        /// <summary>
        /// 清理非托管资源
        /// </summary>
        protected override void DisposeNonManagedResource()
        {
        }

        /// <summary>
        /// 清理托管资源
        /// </summary>
        protected override void DisposeManagedResource()
        {
            // Setting before disposing wakes a worker blocked in WaitOne so it can reach the
            // disposed check and exit.
            this.innerWaitHandler.Set();
            this.innerWaitHandler.Dispose();

            this.innerCanRun = false;
        }
           
        #endregion
    }
}
