/*
 * Runs a transfer as a loop of steps on a thread-pool thread. Progress and completion events go
 * back through the AsyncOperation created when Transport was called, so handlers run on the
 * caller's synchronization context when one exists. Subclasses supply DoTransportStep, which
 * returns a percentage. The loop posts a progress event for each change and finishes when the step
 * returns 100 or more, throws, or Cancel sets the cancel flag. Transport and Cancel share one
 * lock, and isBusy stays true from Transport until the worker ends, so a second Transport while
 * running is ignored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace Mirorel.Transfer
{
    public abstract class Transporter : ITransporter
    {
        public SortedDictionary<string, object> Properties { get; private set; }

        public object UserState { get; set; }

        /// <summary>
        /// Set under syncroot by Transport and cleared by the worker without the lock; volatile so
        /// that readers see the worker's write.
        /// </summary>
        private volatile bool isBusy;
        public bool IsBusy
        {
            get
            {
                lock (syncroot)
                {
                    return isBusy;
                }
            }
        }

        private object syncroot;
        /// <summary>
        /// Read by the worker only at the top of each loop pass, so a cancel takes effect between
        /// steps, not during one.
        /// </summary>
        private volatile bool isCanceled;

        /// <summary>
        /// Last percentage posted. It is reset to 0 on each Transport, so a step that returns 0
        /// counts as no change and is never posted.
        /// </summary>
        private int lastPercentage;

        /// <summary>
        /// Created per run in CreateTask and used by the worker to post every event back to the
        /// caller.
        /// </summary>
        private AsyncOperation asyncOperation;

        protected Transporter()
        {
            this.isBusy = false;
            this.isCanceled = false;
            this.syncroot = new object();
            Properties = new System.Collections.Generic.SortedDictionary<string, object>();
        }

        public void Transport()
        {
            lock (this.syncroot)
            {
                if (this.isBusy)
                {
                    return;
                }

                this.isBusy = true;
                this.isCanceled = false;
                this.lastPercentage = 0;
                // Started while the lock is held, so a Cancel cannot slip in between setting
                // isBusy and creating the worker.
                this.CreateTask();
            }
        }

        public void Cancel()
        {
            lock (this.syncroot)
            {
                // Ignored when nothing is running or a cancel is already pending; isCanceled is
                // cleared only by the next Transport.
                if (this.isCanceled || !this.isBusy)
                {
                    return;
                }

                this.CancelTask();
            }
        }

        public event OnTransportProgressChangedEventHandler TransportProgressChanged;

        public event OnTransportCompletedEventHandler TransportCompleted;

        protected virtual void PostTransportProgressChangedEvent(OnTransportProgressChangedEventArgs e)
        {
            if (this.TransportProgressChanged != null)
            {
                try
                {
                    this.TransportProgressChanged(this, e);
                }
                catch { }
            }
        }

        protected virtual void PostTransportCompletedEvent(OnTransportCompletedEventArgs e)
        {
            if (this.TransportCompleted != null)
            {
                try
                {
                    this.TransportCompleted(this, e);
                }
                catch { }
            }
        }

        private void PostTransportProgressChangedEventWrap(object e)
        {
            this.PostTransportProgressChangedEvent(e as OnTransportProgressChangedEventArgs);
        }

        private void PostTransportCompletedEventWrap(object e)
        {
            this.PostTransportCompletedEvent(e as OnTransportCompletedEventArgs);
        }

        private void CreateTask()
        {
            // CreateOperation captures the current SynchronizationContext. PostOperationCompleted
            // ends the operation, so it is always the last call the worker makes on it.
            this.asyncOperation = AsyncOperationManager.CreateOperation(this.UserState);
            TransportDelegate worker = new TransportDelegate(this.DoTransport);
            worker.BeginInvoke(this.asyncOperation, TransportAsyncCallback, null);
        }

        private void CancelTask()
        {
            this.isCanceled = true;
        }

        private void TransportAsyncCallback(IAsyncResult ar)
        {
            // this finalizes handle/registered wait
            if (ar.IsCompleted)
            {
                ar.AsyncWaitHandle.Dispose();
            }
        }

        /// <summary>
        /// Performs one unit of work and returns overall percent done. A value of 100 or more ends
        /// the transfer, and an exception ends it with that error.
        /// </summary>
        protected abstract int DoTransportStep(object userState);

        private void DoTransport(AsyncOperation operation)
        {
            while (true)
            {
                // Cancellation is reported as a completion with Cancelled true and no error.
                if (this.isCanceled)
                {
                    operation.PostOperationCompleted(new SendOrPostCallback(this.PostTransportCompletedEventWrap), new OnTransportCompletedEventArgs(null, true, this.UserState));
                    this.isBusy = false;
                    return;
                }

                try
                {
                    int percentage = DoTransportStep(this.UserState);
                    // Example: steps returning 10, 10, 35 and 100 post progress 10, sleep 100 ms,
                    // post 35, then complete; 100 itself is never posted as progress.
                    if (percentage != lastPercentage)
                    {
                        lastPercentage = percentage;
                        if (percentage >= 100)
                        {
                            operation.PostOperationCompleted(new SendOrPostCallback(this.PostTransportCompletedEventWrap), new OnTransportCompletedEventArgs(null, false, this.UserState));
                            this.isBusy = false;
                            break;
                        }

                        operation.Post(new SendOrPostCallback(this.PostTransportProgressChangedEventWrap), new OnTransportProgressChangedEventArgs(percentage, this.UserState));
                    } else {
                        // An unchanged percentage makes the loop pause 100 ms before calling the
                        // step again.
                        Thread.Sleep(100);
                    }
                }
                catch (Exception ex)
                {
                    // A thrown step ends the run as a completion that carries the exception.
                    operation.PostOperationCompleted(new SendOrPostCallback(this.PostTransportCompletedEventWrap), new OnTransportCompletedEventArgs(ex, false, this.UserState));
                    this.isBusy = false;
                    break;
                }
            }
        }

        private delegate void TransportDelegate(AsyncOperation operation);

    }
}
