/*
 * Event data carrying the item just added; Queue raises it from Add, never from Import.
 */
using System;

namespace Mirorel.Transfer
{
    /// <summary>
    /// Define QueueItem for OnQueueItemAddEventHandler
    /// </summary>
    public class OnQueueItemAddEventArgs : EventArgs
    {
        public QueueItem NewItem { get; private set; }

        public OnQueueItemAddEventArgs(QueueItem item)
        {
            NewItem  = item;
        }
    }
}
