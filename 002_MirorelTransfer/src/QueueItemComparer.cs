using System;
using System.Collections.Generic;

namespace Mirorel.Transfer
{
    /// <summary>
    /// Orders queue items by CreateTime with nulls first. A null item sorts before any item, and an
    /// item without a CreateTime sorts before one that has it. Two nulls, or two missing times,
    /// compare equal. For example, an item from 09:00 compared with one from 10:00 gives a negative
    /// result.
    /// </summary>
    class QueueItemComparer : IComparer<QueueItem>
    {
        public int Compare(QueueItem x, QueueItem y)
        {
            if (x == null && y != null)
            {
                return -1;
            }
            if (x == null && y == null)
            {
                return 0;
            }
            if (x != null && y == null)
            {
                return 1;
            }

            if (!x.CreateTime.HasValue && y.CreateTime.HasValue)
            {
                return -1;
            }
            if (!x.CreateTime.HasValue && !y.CreateTime.HasValue)
            {
                return 0;
            }
            if (x.CreateTime.HasValue && !y.CreateTime.HasValue)
            {
                return 1;
            }
            return x.CreateTime.Value.CompareTo(y.CreateTime);
        }
    }
}
