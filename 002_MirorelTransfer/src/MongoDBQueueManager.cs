/*
 * Mirrors the queue into a document store through DocLibTempMaintainer. Each queue add, update and
 * removal is converted to a DbDocLibTemp record and passed to the maintainer right away.
 * Construction reloads the records that are not finished. A heartbeat provider, reset with a
 * twenty-minute period, prunes finished items, including errored ones, once they are an hour old.
 * Their removal events then delete the matching records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mirorel.Net;
using Mirorel.Portals.Data.NoSql.BaseDocRepo;

namespace Mirorel.Transfer
{
    public class MongoDBQueueManager : QueueManager, IHeartbeatAction
    {
        private HeartbeatProvider hbp;
        private DocLibTempMaintainer maintainer;

        public MongoDBQueueManager()
            : base()
        {
            // 20 × 60 × 1000, which is twenty minutes if the provider counts milliseconds.
            hbp = new HeartbeatProvider(20 * 60 * 1000);
            hbp.Action = this;
            maintainer = new DocLibTempMaintainer();
            // Loading happens before the heartbeat reset, so pruning never runs against a missing
            // queue.
            Load();
            hbp.Reset();

        }

        public void DoHeartbeat()
        {
            // No flush is needed here, because records are already written as each event happens.
            if (Queue == null || Queue.Size == 0)
            {
                return;
            }

            List<QueueItem> shouldRemove = new List<QueueItem>();
            var now = DateTime.Now;
            try
            {
                Queue.EnumerateSafety((item) =>
                    {
                        // CheckCompleted also covers state "E", so errored items are pruned here.
                        if (item.CheckCompleted())
                        {
                            // An item without a CreateTime is removed at once. One created at
                            // 09:00 is kept at 09:59 and removed from 10:00.
                            if (!item.CreateTime.HasValue ||
                                (item.CreateTime.HasValue && now.Subtract(item.CreateTime.Value).TotalSeconds >= 60 * 60))
                            {
                                shouldRemove.Add(item);
                            }
                        }
                    });
            }
            catch
            {
            }

            // RemoveList runs after the enumeration, and its per-item ItemRemoved event reaches
            // OnQueueItemRemoved, which deletes the record.
            if (shouldRemove.Count > 0)
            {
                Queue.RemoveList(shouldRemove);
            }
        }

        /// <summary>
        /// load queueItem from database
        /// </summary>
        /// <returns>true for success</returns>
        protected override bool Load()
        {
            // Refuses to reload into a queue that already holds items.
            if (Queue != null && Queue.Size > 0)
            {
                return false;
            }

            Queue queue = new Queue();
            BuildQueue(queue);

            // Reads every record returned for a new, default condition object.
            foreach (var item in maintainer.Get(new DocLibTempCondition()))
            {
                QueueItem qItem = FromDocLibTemp(item);
                if (qItem != null && !qItem.CheckCompleted())
                {
                    // An interrupted transfer is reset to pending so the executor restarts it.
                    if (qItem.State == "T")
                    {
                        qItem.State = "P";
                    }
                    // Import raises no ItemAdded, so records read from the store are not inserted
                    // again.
                    Queue.Import(qItem);
                }
            }
            return true;
        }

        /// <summary>
        /// Only stored fields are copied; Error and FileStream stay unset.
        /// </summary>
        private QueueItem FromDocLibTemp(DocLibTemp record)
        {
            // A null record yields null, and Load skips it.
            if (record == null)
            {
                return null;
            }
            return new QueueItem
            {
                CreateTime = record.CreateTime,
                FileSize = record.FileSize,
                Hash = record.Hash,
                IsDownLoad = record.IsDownLoad,
                LocalPath = record.LocalPath,
                Progress = record.Progress,
                RemotePath = record.RemotePath,
                State = record.State,
                ID = record.ID
            };
        }

        /// <summary>
        /// Copies the same stored fields; Error, FileStream and UserState are not persisted.
        /// </summary>
        private DbDocLibTemp ToDbDocLibTemp(QueueItem record)
        {
            if (record == null)
            {
                return null;
            }
            return new DbDocLibTemp()
            {
                CreateTime = record.CreateTime,
                FileSize = record.FileSize,
                Hash = record.Hash,
                IsDownLoad = record.IsDownLoad,
                LocalPath = record.LocalPath,
                Progress = record.Progress,
                RemotePath = record.RemotePath,
                State = record.State,
                ID = record.ID
            };
        }

        protected override void OnQueueItemUpdated(Queue sender, OnQueueItemUpdatedEventArgs e)
        {
            // Called from QueueManager.Queue_ItemUpdated before the state-changed event. Queue
            // swallows any exception the store throws.
            maintainer.Update(ToDbDocLibTemp(e.NewItem));
        }

        protected override void OnQueueItemRemoved(Queue sender, OnQueueItemRemovedEventArgs e)
        {
            maintainer.Remove(ToDbDocLibTemp(e.RemovedItem));
        }

        protected override void OnQueueItemAdded(Queue sender, OnQueueItemAddEventArgs e)
        {
            maintainer.Add(ToDbDocLibTemp(e.NewItem));
        }

        /// <summary>
        /// There is no final save here, because every change was already written.
        /// </summary>
        protected override void DisposeManagedResource()
        {
            base.DisposeManagedResource();
            hbp.Stop();
            hbp.Dispose();
        }
    }
}
