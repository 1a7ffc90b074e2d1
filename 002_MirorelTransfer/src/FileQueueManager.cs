/*
 * Keeps the queue in a UTF-8 text file and restores it when the manager is built. Each line holds
 * one item, written with QueueItem.ToString and read back with QueueItem.FromString. The
 * constructor loads unfinished items first and then resets a heartbeat provider that has this
 * object as its action. Each heartbeat rewrites the file with the items still worth keeping and
 * prunes finished items older than an hour. The add, update and remove handlers do nothing, so the
 * file changes only on a heartbeat and on the last heartbeat during disposal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Mirorel.Net;

namespace Mirorel.Transfer
{
    /// <summary>
    /// Base on File Implementation of IQueueManager
    /// </summary>
    public class FileQueueManager : QueueManager, IHeartbeatAction
    {
        private HeartbeatProvider hbp;
        /// <summary>
        /// queue file path.
        /// </summary>
        public string QueueFile { get; private set; }

        /// <summary>
        /// construct method.
        /// </summary>
        /// <param name="queueFile">uploaded queue file for restoring</param>
        public FileQueueManager(string queueFile)
            : base()
        {
            // Period of 15 × 60 × 1000, which is fifteen minutes if the provider counts
            // milliseconds.
            hbp = new HeartbeatProvider(15 * 60 * 1000);
            hbp.Action = this;
            QueueFile = queueFile;
            // Load must come before the heartbeat is reset, because a heartbeat that finds no
            // queue deletes the queue file.
            Load();
            hbp.Reset();
        }

        public void DoHeartbeat()
        {
            // With nothing queued there is nothing to restore, so the stale file is removed.
            if (Queue == null || Queue.Size == 0)
            {
                if (File.Exists(QueueFile))
                {
                    File.Delete(QueueFile);
                }
                return;
            }

            List<QueueItem> shouldRemove = new List<QueueItem>();
            var now = DateTime.Now;
            // The false flag truncates the file, so every heartbeat writes the whole surviving
            // queue again.
            using (var sw = new StreamWriter(QueueFile, false, Encoding.UTF8))
            {
                try
                {
                    Queue.EnumerateSafety((item) =>
                        {
                            // This condition matches QueueItem.CheckCompleted: a transfer at 100,
                            // a completed item or an errored one.
                            if ((item.State == "T" && item.Progress >= 100.00f)
                                || item.State == "C" || item.State == "E")
                            {
                                // A finished item younger than an hour is neither written nor
                                // removed, so it stays in memory but is left out of the file. For
                                // example, an item created at 10:00 and checked at 10:45 is
                                // skipped, and at 11:00 it qualifies.
                                if (!item.CreateTime.HasValue ||
                                    (item.CreateTime.HasValue && now.Subtract(item.CreateTime.Value).TotalSeconds >= 60 * 60))
                                {
                                    // Errored items past the hour stay in the queue and are still
                                    // written, although Load skips state "E".
                                    if (item.State != "E")
                                    {
                                        shouldRemove.Add(item);
                                    }
                                    else
                                    {
                                        sw.WriteLine(item.ToString());
                                    }
                                }
                            }
                            else
                            {
                                sw.WriteLine(item.ToString());
                            }
                        });
                }
                catch
                {
                }
                sw.Close();
                sw.Dispose();
            }
            // Items are removed after the enumeration ends because changing the sorted list
            // mid-loop would throw. RemoveList raises ItemRemoved for each item, and this class
            // ignores those events.
            if (shouldRemove.Count > 0)
            {
                Queue.RemoveList(shouldRemove);
            }
        }

        /// <summary>
        /// load queueItem from queue file
        /// </summary>
        /// <returns>true for success</returns>
        protected override bool Load()
        {
            // Without a path, no queue is built, so Count reports 0 and Add returns false.
            if (string.IsNullOrEmpty(QueueFile))
            {
                return false;
            }
            // An already populated queue is never replaced or merged.
            if (Queue != null && Queue.Size > 0)
            {
                return false;
            }
            // The queue and a new executor are installed before the file check, so a missing file
            // still leaves an empty working queue even though the method returns false.
            Queue queue = new Queue();
            BuildQueue(queue);
            if (!File.Exists(QueueFile))
            {
                return false;
            }

            using (var sr = new StreamReader(QueueFile, Encoding.UTF8))
            {
                string line = null;
                while ((line = sr.ReadLine()) != null)
                {
                    // Empty lines and lines with fewer than nine comma-separated fields come back
                    // null and are skipped.
                    QueueItem item = QueueItem.FromString(line);
                    if (item != null)
                    {
                        if (item.State == "T" && item.Progress >= 100)
                        {
                            continue;
                        }
                        if (item.State == "C" || item.State == "E")
                        {
                            continue;
                        }
                        // An interrupted transfer (state "T" below 100) goes back to pending, so
                        // the executor picks it up again.
                        if (item.State == "T" || item.State == "E")
                        {
                            item.State = "P";
                        }
                        // Add raises ItemAdded, which is harmless here because the handler is
                        // empty.
                        Queue.Add(item);
                    }
                }
                sr.Close();
                sr.Dispose();
            }
            return true;
        }

        protected override void OnQueueItemUpdated(Queue sender, OnQueueItemUpdatedEventArgs e)
        {
        }

        protected override void OnQueueItemRemoved(Queue sender, OnQueueItemRemovedEventArgs e)
        {
        }

        protected override void OnQueueItemAdded(Queue sender, OnQueueItemAddEventArgs e)
        {
        }

        /// <summary>
        /// The executor is disposed first, the heartbeat is then stopped, and one final heartbeat
        /// saves the queue state that remains.
        /// </summary>
        protected override void DisposeManagedResource()
        {
            base.DisposeManagedResource();
            hbp.Stop();
            hbp.Dispose();
            DoHeartbeat();
        }
    }
}
