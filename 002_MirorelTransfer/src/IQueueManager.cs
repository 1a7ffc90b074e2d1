
/*
 * Declares a queue manager contract: item count, executor, lookup of items by id, adding items,
 * and a state-change event.
 */
namespace Mirorel.Transfer
{
    public interface IQueueManager
    {
        event OnQueueItemStateChangedEventHandler QueueItemStateChanged;

        int Count { get; }
        QueueExecutor Executor { get; }

        QueueItem Get(string id);

        bool Add(QueueItem item, bool autoOpen);
    }
}
