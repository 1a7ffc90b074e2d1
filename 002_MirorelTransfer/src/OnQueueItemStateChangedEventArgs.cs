/*
 * Event data for QueueManager's state-change event, which it raises after each successful queue
 * update.
 */
using System;

namespace Mirorel.Transfer
{
    /// <summary>
    /// Define QueueItem for OnQueueItemStateChangedEventHandler
    /// </summary>
    public class OnQueueItemStateChangedEventArgs : EventArgs
    {
        public QueueItem Item { get; private set; }

        public OnQueueItemStateChangedEventArgs(QueueItem item)
        {
            Item = item;
        }
    }
}
