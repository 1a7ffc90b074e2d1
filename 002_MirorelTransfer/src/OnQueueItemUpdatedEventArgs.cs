/*
 * Event data carrying the item given to Queue.Update; raised only when that ID already existed.
 */
using System;

namespace Mirorel.Transfer
{
    /// <summary>
    /// Define QueueItem for OnQueueItemUpdatedEventHandler
    /// </summary>
    public class OnQueueItemUpdatedEventArgs : EventArgs
    {
        public QueueItem NewItem { get; private set; }

        public OnQueueItemUpdatedEventArgs(QueueItem item)
        {
            NewItem = item;
        }
    }
}
