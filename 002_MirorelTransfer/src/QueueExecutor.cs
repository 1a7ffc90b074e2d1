/*
 * Runs queued transfers on a long-running task that starts when the state object opens. Every 200
 * ms it takes up to Capacity minus the running count of pending items, oldest first, builds an
 * uploader from each remote path and starts it. Running transporters are tracked by item ID under
 * syncroot. Progress events set state "T" and completion sets "C" or "E", and the completion also
 * frees the item's slot. Each change goes through Queue.Update, so the manager's handlers can
 * persist it. Close cancels the token, and the loop exits at its next check.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Mirorel.Transfer;
using Mirorel.Enterprise;

namespace Mirorel.Transfer
{
    /// <summary>
    /// build transport env depend on queue.
    /// </summary>
    public class QueueExecutor : StateObject
    {
        private CancellationTokenSource cancelTokenSource = null;

        public Queue Queue { get; private set; }

        /// <summary>
        /// The default is 100; QueueManager.BuildQueue creates its executor with 10.
        /// </summary>
        public int Capacity { get; set; }

        /// <summary>
        /// Holds the transporters now running, keyed by item ID; its count is what limits
        /// concurrency.
        /// </summary>
        private Dictionary<string, ITransporter> innerTransporters = null;
        private object syncroot;

        public int NumberOfExecutingTask
        {
            get
            {
                lock (syncroot)
                {
                    return innerTransporters.Count;
                }
            }
        }

        public QueueExecutor(Queue queue)
        {
            Queue = queue;
            Capacity = 100;
            innerTransporters = new Dictionary<string, ITransporter>();
            syncroot = new object();
        }

        public QueueExecutor(Queue queue, int capacity)
            : this(queue)
        {
            Capacity = capacity;
        }

        protected override bool OnOpen()
        {
            cancelTokenSource = new CancellationTokenSource();
            // The token only stops a task that has not started; the loop itself polls
            // IsCancellationRequested.
            Task.Factory.StartNew(Dispatch, cancelTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);

            return true;
        }

        protected override void OnClose()
        {
            cancelTokenSource.Cancel();
        }

        /// <summary>
        /// Asynchronous message dispatch
        /// </summary>
        private void Dispatch()
        {
            while (!cancelTokenSource.IsCancellationRequested)
            {
                int count = NumberOfExecutingTask;
                // Idle or full: sleep, so the loop does not spin.
                if (Queue.Size == 0 || count >= Capacity)
                {
                    Thread.Sleep(200);
                    continue;
                }

                // Example: with a capacity of 10 and 7 running, at most 3 pending items are
                // requested.
                var items = Queue.GetPendingItems(Capacity - count);
                // GetPendingItems returns null for an empty queue.
                if (items == null || items.Length == 0)
                {
                    Thread.Sleep(200);
                    continue;
                }
                
                foreach (var item in items)
                {
                    // Downloads are marked errored right away and are never given to a
                    // transporter.
                    if (item.IsDownLoad)
                    {
                        item.State = "E";
                        item.Error = new Exception("not support download yet.");
                        Queue.Update(item);
                        continue;
                    }

                    ITransporter trans = TransporterBuilder.CreateUploader(item.RemotePath);
                    if (trans == null)
                    {
                        item.State = "E";
                        item.Error = new Exception("cannot build Transporter.");
                        Queue.Update(item);
                        continue;
                    }

                    trans.TransportCompleted -= trans_TransportCompleted;
                    trans.TransportCompleted += trans_TransportCompleted;
                    trans.TransportProgressChanged -= trans_TransportProgressChanged;
                    trans.TransportProgressChanged += trans_TransportProgressChanged;
                    // OssUploader reads the item back through this property key.
                    trans.Properties.Add(Uploader.PROPERTY_KEY_QUEUE_ITEM, item);
                    // Event args echo UserState, and the handlers cast it back to the item.
                    trans.UserState = item;

                    lock (syncroot)
                    {
                        // Checked again under the lock, because the item may have started or
                        // finished since the snapshot was taken.
                        if (innerTransporters.ContainsKey(item.ID) || item.CheckCompleted())
                        {
                            continue;
                        }

                        innerTransporters.Add(item.ID, trans);
                        // The item is marked "T" before Transport, which keeps GetPendingItems
                        // from offering it again.
                        item.State = "T";
                        item.Progress = 0;
                        Queue.Update(item);
                        trans.Transport();
                    }
                }//end foreach
            }//end while
            // The token source is disposed only after the loop has ended.
            cancelTokenSource.Dispose();
        }

        private void trans_TransportProgressChanged(ITransporter sender, OnTransportProgressChangedEventArgs e)
        {
            QueueItem qitem = e.UserState as QueueItem;
            // The item is mutated in place, then Update raises ItemUpdated for persistence.
            qitem.Progress = e.ProgressPercentage;
            qitem.State = "T";
            Queue.Update(qitem);
        }

        private void trans_TransportCompleted(ITransporter sender, OnTransportCompletedEventArgs e)
        {
            QueueItem qitem = e.UserState as QueueItem;
            if (e.Error != null)
            {
                // The error is kept on the item; with state "E" it counts as completed and is
                // never retried here.
                qitem.State = "E";
                qitem.Error = e.Error;
            }
            else
            {
                qitem.State = "C";
                qitem.Progress = 100;
            }
            lock (syncroot)
            {
                // Removing the entry frees a slot that Dispatch can fill on its next pass.
                innerTransporters.Remove(qitem.ID);
            }
            Queue.Update(qitem);
        }
    }
}
