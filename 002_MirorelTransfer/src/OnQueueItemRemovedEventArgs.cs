/*
 * Event data carrying one removed item; Remove and RemoveList raise it once per removed item.
 */
using System;

namespace Mirorel.Transfer
{
    /// <summary>
    /// Define QueueItem for OnQueueItemRemovedEventHandler
    /// </summary>
    public class OnQueueItemRemovedEventArgs : EventArgs
    {
        public QueueItem RemovedItem { get; private set; }

        public OnQueueItemRemovedEventArgs(QueueItem item)
        {
            RemovedItem = item;
        }
    }
}
