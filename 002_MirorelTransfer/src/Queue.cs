using System;
using System.Collections.Generic;
using System.Linq;

namespace Mirorel.Transfer
{
    /// <summary>
    /// A simpling queue implementation.
    /// </summary>
    public class Queue : IEnumerable<QueueItem>
    {
        /// <summary>
        /// Items are kept keyed and sorted by ID, so one ID can appear only once.
        /// </summary>
        private SortedList<string, QueueItem> container = null;

        private object containerSyncroot;

        public Queue()
        {
            containerSyncroot = new object();
            container = new SortedList<string, QueueItem>();
        }

        /// <summary>
        /// Add QueueItem to Queue with PostQueueItemAddEvent.
        /// </summary>
        /// <param name="qitem">QueueItem</param>
        /// <returns>true for success</returns>
        public bool Add(QueueItem qitem)
        {
            // Events are raised outside the lock, so a handler that calls back into the queue does
            // not deadlock.
            bool succeed = false;
            lock (containerSyncroot)
            {
                if (!container.ContainsKey(qitem.ID))
                {
                    container.Add(qitem.ID, qitem);
                    succeed = true;
                }
            }

            if (succeed)
            {
                PostQueueItemAddEvent(new OnQueueItemAddEventArgs(qitem));
            }

            return succeed;
        }

        /// <summary>
        /// Import QueueItem to Queue, but hadnot PostQueueItemAddEvent.
        /// </summary>
        /// <param name="qitem">QueueItem</param>
        /// <returns></returns>
        public bool Import(QueueItem qitem)
        {
            lock (containerSyncroot)
            {
                if (!container.ContainsKey(qitem.ID))
                {
                    container.Add(qitem.ID, qitem);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Update QueueItem  with PostQueueItemUpdatedEvent.
        /// </summary>
        /// <param name="qitem">QueueItem</param>
        /// <returns>true for success</returns>
        public bool Update(QueueItem qitem)
        {
            bool succeed = false;
            lock (containerSyncroot)
            {
                if (container.ContainsKey(qitem.ID))
                {
                    // Replaces the stored item with the given instance when the ID is already
                    // present.
                    container[qitem.ID] = qitem;
                    succeed = true;
                }
            }
            if (succeed)
            {
                PostQueueItemUpdatedEvent(new OnQueueItemUpdatedEventArgs(qitem));
            }
            return succeed;
        }

        /// <summary>
        /// Remove QueueItem from Queue with PostQueueItemRemovedEvent.
        /// </summary>
        /// <param name="qitem">QueueItem</param>
        /// <returns>true for success</returns>
        public bool Remove(QueueItem qitem)
        {
            bool succeed = false;
            lock (containerSyncroot)
            {
                if (container.ContainsKey(qitem.ID))
                {
                    container.Remove(qitem.ID);
                    succeed = true;
                }
            }

            if (succeed)
            {
                PostQueueItemRemovedEvent(new OnQueueItemRemovedEventArgs(qitem));
            }

            return succeed;
        }

        /// <summary>
        /// Remove QueueItem List from Queue with PostQueueItemRemovedEvent for each one.
        /// </summary>
        /// <param name="qitems">QueueItem List</param>
        /// <returns>true for success</returns>
        public bool RemoveList(List<QueueItem> qitems)
        {
            // Only IDs that were found are collected. Missing items raise no event, and the method
            // still returns true.
            List<QueueItem> items = new List<QueueItem>();
            lock (containerSyncroot)
            {
                foreach (var item in qitems)
                {
                    if (container.ContainsKey(item.ID))
                    {
                        container.Remove(item.ID);
                        items.Add(item);
                    }
                }
            }
            foreach (var item in items)
            {
                PostQueueItemRemovedEvent(new OnQueueItemRemovedEventArgs(item));
            }
            return true;
        }

        /// <summary>
        /// Get QueueItem by ID.
        /// </summary>
        /// <param name="id">QueueItem.ID (Guid string)</param>
        /// <returns>QueueItem instance.</returns>
        public QueueItem Get(string id)
        {
            lock (containerSyncroot)
            {
                if (container.ContainsKey(id))
                {
                    return container[id];
                }
            }
            return null;
        }

        /// <summary>
        /// total size of queueItem from queue.
        /// </summary>
        public int Size
        {
            get
            {
                lock (containerSyncroot)
                {
                    return container.Count();
                }
            }
        }

        /// <summary>
        /// Indicate QueueItem Added
        /// </summary>
        public event OnQueueItemAddEventHandler ItemAdded;
        /// <summary>
        /// post event when queueItem added, if the event had never been subscribed, do nothing. 
        /// </summary>
        /// <param name="args"></param>
        private void PostQueueItemAddEvent(OnQueueItemAddEventArgs args)
        {
            // Handler exceptions are swallowed, so a failing subscriber cannot undo or block a
            // queue change.
            if (ItemAdded != null)
            {
                try
                {
                    ItemAdded(this, args);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Indicate QueueItem Removed
        /// </summary>
        public event OnQueueItemRemovedEventHandler ItemRemoved;
        /// <summary>
        /// post event when queueItem removed, if the event had never been subscribed, do nothing. 
        /// </summary>
        /// <param name="args"></param>
        private void PostQueueItemRemovedEvent(OnQueueItemRemovedEventArgs args)
        {
            if (ItemRemoved != null)
            {
                try
                {
                    ItemRemoved(this, args);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Indicate QueueItem Updated.
        /// </summary>
        public event OnQueueItemUpdatedEventHandler ItemUpdated;
        /// <summary>
        /// post event when queueItem updated, if the event had never been subscribed, do nothing. 
        /// </summary>
        /// <param name="args"></param>
        private void PostQueueItemUpdatedEvent(OnQueueItemUpdatedEventArgs args)
        {
            if (ItemUpdated != null)
            {
                try
                {
                    ItemUpdated(this, args);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Return an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>enumerator</returns>
        public IEnumerator<QueueItem> GetEnumerator()
        {
            // This enumerator takes no lock; use EnumerateSafety while other threads are changing
            // the queue.
            return container.Values.GetEnumerator();
        }

        /// <summary>
        /// Return an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>enumerator</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return container.Values.GetEnumerator();
        }

        public QueueItem[] GetPendingItems(int count)
        {
            lock (containerSyncroot)
            {
                if (container.Count == 0)
                {
                    // Returns null, not an empty array, when the queue is empty.
                    return null;
                }
                // An item with no state counts as pending. Oldest items come first, and every
                // pending item must have a CreateTime, or .Value throws.
                return container.Values
                    .Where(item => string.IsNullOrEmpty(item.State) || item.State == "P")
                    .OrderBy(item => item.CreateTime.Value)
                    .Take(count)
                    .ToArray();
            }
        }

        public int NumberOfItems(string state)
        {
            lock (containerSyncroot)
            {
                if (container.Count == 0)
                {
                    return 0;
                }
                // A null or empty state matches items that have no state.
                return container.Values
                    .Count(item => (string.IsNullOrEmpty(state) && string.IsNullOrEmpty(item.State)) || (item.State == state));
            }
        }

        /// <summary>
        /// Runs the action on each item while holding the lock. A failing action is skipped and the
        /// loop continues.
        /// </summary>
        public void EnumerateSafety(Action<QueueItem> action)
        {
            lock (containerSyncroot)
            {
                if (container.Count == 0 || action == null)
                {
                    return;
                }

                foreach (var item in container.Values)
                {
                    try
                    {
                        action(item);
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
