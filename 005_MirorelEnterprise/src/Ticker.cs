/*
 * Holds periodic items keyed by generated numbers and, from a dedicated thread, calls Tick on each
 * item once its Interval has passed since its LastTriggerTime, then drops items whose IsDie
 * reports true. Registration, removal, clearing and each polling pass share one lock, so ticks run
 * while it is held. OnOpen starts the loop, which polls every 100 ms until OnClose clears the
 * flag.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

#endregion

namespace Mirorel.Enterprise
{
    /// <summary>
    /// Triggers registered items periodically on a worker thread
    /// </summary>
    public class Ticker : StateObject
    {
        #region Fields

        private Dictionary<Int32, TickerItem> items;
        private Object syncroot;
        /// <summary>
        /// Written by OnOpen and OnClose on the caller's thread and read by the loop on each pass,
        /// hence volatile.
        /// </summary>
        private volatile Boolean isworking;
        private Thread workThread;
        private int msgNo;
        private object msgnoSyncroot;

        #endregion

        #region Methods

        /// <summary>
        /// 另外一种线程安全方法，看起来比AtomicInterlock 安全一点
        /// </summary>
        /// <returns></returns>
        int NextNo()
        {
            lock (msgnoSyncroot)
            {
                // Wraps from Int32.MaxValue to 0 before incrementing, so numbers run from 1 to
                // MaxValue and are never 0, which RegisterTick uses as its failure value.
                if (msgNo == Int32.MaxValue)
                    msgNo = 0;
                msgNo++;
            }

            return msgNo;
        }

        /// <summary>
        /// Init Ticker
        /// </summary>
        public Ticker()
        {
            this.items = new Dictionary<Int32, TickerItem>();
            this.syncroot = new object();
            this.isworking = false;
            this.msgNo = 0;
            this.msgnoSyncroot = new object();
        }

        // Register an item with ticker
        // Returns a taken number
        /// <summary>
        /// Register an item with ticker
        /// </summary>
        /// <param name="item"></param>
        /// <returns>The number have taken</returns>
        public Int32 RegisterTick(TickerItem item)
        {
            // Only the Hours, Minutes and Seconds components are checked, so a 500 ms interval, or
            // one of exactly one day, returns 0.
            if (item == null 
                || item.Callback == null
                || (item.Interval.Hours == 0 && item.Interval.Minutes == 0 && item.Interval.Seconds ==0) )
                return 0;

            lock (syncroot)
            {
                Int32 no = NextNo();
                // After the counter wraps, a number still held by a live item yields 0 rather than
                // replacing that item.
                if (items.ContainsKey(no))
                    return 0;

                item.ID = no;
                // Starting from now means the first tick comes one interval after registration.
                item.LastTriggerTime = DateTime.Now;
                this.items.Add(no, item);

                return no;
            }
        }

        /// <summary>
        /// Un-register an item
        /// </summary>
        /// <param name="id">The id of the item</param>
        /// <remarks>Invalid id doesnt make an exception</remarks>
        public void UnregisterTick(Int32 id)
        {
            if (id <= 0)
                return;

            lock (syncroot)
            {
                if (!items.ContainsKey(id))
                    return;

                items.Remove(id);
            }
        }

        /// <summary>
        /// Remove all items
        /// </summary>
        public void Clear()
        {
            lock (this.syncroot)
            {
                this.items.Clear();
            }
        }

        /// <summary>
        /// Thread work
        /// </summary>
        private void DoWork()
        {
            while (isworking)
            {
                lock (this.syncroot)
                {
                    if (this.items.Count > 0)
                    {
                        DateTime now = DateTime.Now;
                        var IDsToRemove = new List<Int32>();
                        // Iterating a copy of the keys lets a tick on this thread register or
                        // unregister items without breaking enumeration, because the lock is
                        // reentrant; TryGetValue skips keys removed meanwhile.
                        foreach (Int32 key in this.items.Keys.ToList())
                        {
                            TickerItem item;
                            if (!this.items.TryGetValue(key, out item))
                                continue;

                            // The comparison is strict and is only checked every 100 ms, so a tick
                            // can come up to about one poll late.
                            if (item.LastTriggerTime.Add(item.Interval) < now)
                            {
                                item.Tick();

                                if (item.IsDie())
                                {
                                    IDsToRemove.Add(key);
                                }
                            }
                        }

                        if (IDsToRemove.Count > 0)
                        {
                            foreach (var id in IDsToRemove)
                            {
                                this.items.Remove(id);
                            }
                        }
                    }
                }

                // Sleeping outside the lock gives other threads a window to register or remove
                // items.
                Thread.Sleep(100); // Wait a movement
            }
        }
        #endregion

        #region Methods of InitRun

        /// <summary>
        /// Work thread start
        /// </summary>
        /// <returns></returns>
        protected override bool OnOpen()
        {
            this.isworking = true;

            this.workThread = new Thread(new ThreadStart(this.DoWork));
            this.workThread.Start();

            return true;
        }
        
        /// <summary>
        /// Work thread close
        /// </summary>
        protected override void OnClose()
        {
            this.isworking = false;
            // The flag is only checked between passes, so a slow tick can outlast the 10 second
            // wait; any exception from Abort is then swallowed.
            if (!this.workThread.Join(10 * 1000))
            {
                try
                {
                    this.workThread.Abort();
                }
                catch
                {

                }
            }
        }

        #endregion
    }
}
