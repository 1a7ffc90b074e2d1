/*
 * Checks that MongoDBQueueManager writes each queue item change to the doc_lib_temp store and that
 * a second manager built over the same store takes back the unfinished items. The first manager
 * runs one item to failure, then stores three more items, one of them added twice under the same
 * ID. The test reads the stored records directly and then opens a new manager to see which items
 * it restored and in which state.
 */
using System.Linq;
using System.Threading;
using Mirorel.Portals.Data.NoSql.BaseDocRepo;
using Mirorel.Transfer;
using Xunit;

namespace Mirorel.Tests.Transfer
{
    public class MongoQueueTests
    {
        [Fact]
        public void MongoDBQueueManager_keeps_every_change_and_restores_unfinished_items()
        {
            // other tests leave their own records (without queue IDs) in the shared store
            Mirorel.Tests.Portals.MongoKit.Clear("BaseDocLib", "doc_lib_temp");
            // Disposing this manager before the second one is built leaves only the stored records
            // to carry the items over.
            using (var qm = new MongoDBQueueManager())
            {
                // The state event comes after the change is stored.
                var failed = new ManualResetEventSlim();
                qm.QueueItemStateChanged += (s, e) => { if (e.Item.ID == "mq-failed" && e.Item.State == "E") failed.Set(); };
                // Added with true; its remote path leads to state "E", which the handler above
                // waits for for up to ten seconds.
                Assert.True(qm.Add(new QueueItem { ID = "mq-failed", LocalPath = "/tmp/f.bin", RemotePath = "ftp://x/f.bin" }, true));
                Assert.True(failed.Wait(10000));
                qm.Executor.Close();
                Assert.True(qm.Add(new QueueItem { ID = "mq-pending", LocalPath = "/tmp/p.bin", RemotePath = "demo://x/p.bin" }, false));
                // cut off by a shutdown while it ran
                Assert.True(qm.Add(new QueueItem { ID = "mq-cut", LocalPath = "/tmp/c.bin", RemotePath = "demo://x/c.bin", State = "T", Progress = 26 }, false));
                // A finished item is replaced when added again: removed, then added anew.
                Assert.True(qm.Add(new QueueItem { ID = "mq-done", LocalPath = "/tmp/d.bin", RemotePath = "demo://x/d.bin", State = "C" }, false));
                // Same ID as the finished item; the store must end with one record for it, holding
                // the new path.
                Assert.True(qm.Add(new QueueItem { ID = "mq-done", LocalPath = "/tmp/d2.bin", RemotePath = "demo://x/d2.bin" }, false));
            }

            // Filtering on the "mq-" prefix skips other tests' records; four IDs remain because
            // mq-done is stored once.
            var stored = new DocLibTempMaintainer().Get(new DocLibTempCondition()).Where(r => r.ID.StartsWith("mq-")).ToList();
            Assert.Equal(4, stored.Count);
            Assert.Equal("E", stored.Single(r => r.ID == "mq-failed").State);
            Assert.Equal("/tmp/d2.bin", stored.Single(r => r.ID == "mq-done").LocalPath);

            using (var qm = new MongoDBQueueManager())
            {
                Assert.Equal("demo://x/p.bin", qm.Get("mq-pending").RemotePath);
                Assert.Equal("/tmp/d2.bin", qm.Get("mq-done").LocalPath);
                // The failed item is still stored with "E" but is not restored into the queue.
                Assert.Null(qm.Get("mq-failed"));
                var resumed = new ManualResetEventSlim();
                qm.QueueItemStateChanged += (s, e) => { if (e.Item.ID == "mq-cut" && e.Item.State == "T") resumed.Set(); };
                // An item caught in state "T" comes back as "P".
                Assert.Equal("P", qm.Get("mq-cut").State);
                // Opening the executor runs the restored item, which moves it back to "T".
                qm.Executor.Open();
                Assert.True(resumed.Wait(10000));
            }
        }
    }
}
