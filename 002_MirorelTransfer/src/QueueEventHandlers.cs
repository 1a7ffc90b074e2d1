/*
 * Declares delegate signatures for queue item add, update, removal and state-change events. The
 * first three take a Queue as sender, the last an IQueueManager.
 */
using System.Collections.Generic;

namespace Mirorel.Transfer
{
    public delegate void OnQueueItemAddEventHandler(Queue sender, OnQueueItemAddEventArgs e);
    public delegate void OnQueueItemUpdatedEventHandler(Queue sender, OnQueueItemUpdatedEventArgs e);
    public delegate void OnQueueItemRemovedEventHandler(Queue sender, OnQueueItemRemovedEventArgs e);
    public delegate void OnQueueItemStateChangedEventHandler(IQueueManager sender, OnQueueItemStateChangedEventArgs e);
}
