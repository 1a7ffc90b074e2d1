using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Mirorel.Enterprise;
using Mirorel.Net;

namespace Mirorel.Transfer
{
    /// <summary>
    /// Abstract class of IQueueManager
    /// </summary>
    public abstract class QueueManager : Disposable, IQueueManager
    {
        // before database/xml/faster manipulate Queue Item, do event forward
        protected abstract void OnQueueItemUpdated(Queue sender, OnQueueItemUpdatedEventArgs e);
        //after remove QueueItem from Queue, remove QueueItem from database/xml/faster.
        protected abstract void OnQueueItemRemoved(Queue sender, OnQueueItemRemovedEventArgs e);
        //after add QueueItem to Queue, insert QueueItem into database/xml/faster.
        protected abstract void OnQueueItemAdded(Queue sender, OnQueueItemAddEventArgs e);

        /// <summary>
        /// Executor for running every queue item.
        /// </summary>
        public QueueExecutor Executor { get; private set; }

        /// <summary>
        /// queue item container.
        /// </summary>
        protected Queue Queue { get; private set; }

        /// <summary>
        /// construct method.
        /// </summary>
        protected QueueManager()
            : base()
        {
            Executor = null;
        }

        /// <summary>
        /// Subscribes to events and creates a new executor with 10 slots. Any earlier executor is
        /// disposed first.
        /// </summary>
        protected void BuildQueue(Queue queue)
        {
            Queue = queue;
            // Each handler is removed before it is added, so calling this again does not attach it
            // twice.
            Queue.ItemAdded -= OnQueueItemAdded;
            Queue.ItemAdded += OnQueueItemAdded;

            Queue.ItemRemoved -= OnQueueItemRemoved;
            Queue.ItemRemoved += OnQueueItemRemoved;

            Queue.ItemUpdated -= Queue_ItemUpdated;
            Queue.ItemUpdated += Queue_ItemUpdated;

            if (Executor != null)
            {
                Executor.Dispose();
                Executor = null;
            }
            Executor = new QueueExecutor(queue, 10);
        }

        /// <summary>
        /// Persists the change first and then notifies outside listeners, so they see the saved
        /// state.
        /// </summary>
        protected virtual void Queue_ItemUpdated(Queue sender, OnQueueItemUpdatedEventArgs e)
        {
            OnQueueItemUpdated(sender, e);
            PostQueueItemStateChangedEvent(new OnQueueItemStateChangedEventArgs(e.NewItem));
        }

        /// <summary>
        /// the queueItem size from queue.
        /// </summary>
        public int Count
        {
            get
            {
                if (Queue == null)
                {
                    return 0;
                }
                return Queue.Size;
            }
            
        }

        /// <summary>
        /// get queueItem from queue by id.
        /// </summary>
        /// <param name="id">queueItem.ID</param>
        /// <returns>queueItem</returns>
        public QueueItem Get(string id)
        {
            if (Queue == null)
            {
                return null;
            }
            return Queue.Get(id);
        }

        public bool Add(QueueItem item, bool autoOpen)
        {
            if (Queue == null)
            {
                return false;
            }
            // Without an ID a new one is made: a Guid with no dashes, 32 hex characters.
            if (string.IsNullOrEmpty(item.ID))
            {
                item.ID = Guid.NewGuid().ToString().Replace("-", "");
            }
            if (!item.CreateTime.HasValue)
            {
                item.CreateTime = DateTime.Now;
            }
            QueueItem old = Queue.Get(item.ID);
            // A finished item with the same ID is replaced. An active one makes the add fail.
            if (old != null && old.CheckCompleted())
            {
                Queue.Remove(old);
            }
            else if (old != null)
            {
                return false;
            }

            bool succeed = Queue.Add(item);
            // The state is set after Add, so persistence handlers see a missing state for a new
            // item.
            if (succeed && string.IsNullOrEmpty(item.State))
            {
                item.State = "P";
            }
            // Open starts dispatching on the first add when autoOpen is set.
            if (autoOpen && Executor != null)
            {
                Executor.Open();
            }
            return succeed;
        }

        /// <summary>
        /// Indicate QueueItem State Changed.
        /// </summary>
        public event OnQueueItemStateChangedEventHandler QueueItemStateChanged;
        /// <summary>
        /// post event when queueItem state changed, if the event had never been subscribed, do nothing. 
        /// </summary>
        /// <param name="e"></param>
        protected  void PostQueueItemStateChangedEvent(OnQueueItemStateChangedEventArgs e)
        {
            if (QueueItemStateChanged != null)
            {
                try
                {
                    QueueItemStateChanged(this, e);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// load queueItem from outside by manual.
        /// </summary>
        /// <returns>true for success</returns>
        protected abstract bool Load();

        protected override void DisposeNonManagedResource()
        {

        }

        protected override void DisposeManagedResource()
        {
            // Disposing the executor stops its dispatch loop.
            if (Executor != null)
            {
                Executor.Dispose();
            }
        }
    }
}
