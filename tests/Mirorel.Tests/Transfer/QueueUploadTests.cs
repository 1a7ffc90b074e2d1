/*
 * Runs FileQueueManager end to end. Items are added with a remote path whose scheme (oss, demo,
 * http or an unknown one) decides how they are sent, and they run in the background. Each change
 * raises QueueItemStateChanged with the item's ID, State and Progress, which the test collects
 * from other threads in a ConcurrentQueue and waits on. The second test shows that items added to
 * one manager are read back from its queue file by a new manager on the same file.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Aliyun.OSS;
using Mirorel.Transfer;
using Xunit;

namespace Mirorel.Tests.Transfer
{
    public class QueueUploadTests
    {
        /// <summary>
        /// Hands out 1000 bytes per read, 150 ms apart, so the upload shows progress between 0 and 100.
        /// </summary>
        private class SlowStream : MemoryStream
        {
            public SlowStream(byte[] data) : base(data) { }

            public override int Read(byte[] buffer, int offset, int count)
            {
                Thread.Sleep(150);
                // Math.Min caps each read even when the caller asks for more; at the end of the
                // data base.Read returns 0.
                return base.Read(buffer, offset, Math.Min(count, 1000));
            }
        }

        [Fact]
        public void Queue_runs_oss_demo_http_and_unknown_scheme_items()
        {
            string dir = TransferTestPaths.NewFolder();
            new OssClient("oss-cn-shanghai.aliyuncs.com", "kid", "secret").CreateBucket("queue-bkt");
            // The cast to byte keeps i mod 256, so the 5000 bytes repeat 0 to 255.
            byte[] data = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
            string local = Path.Combine(dir, "up.bin");
            File.WriteAllBytes(local, data);
            string plain = Path.Combine(dir, "plain.bin");
            File.WriteAllBytes(plain, data);
            string empty = Path.Combine(dir, "empty.bin");
            File.WriteAllBytes(empty, new byte[0]);
            var events = new ConcurrentQueue<Tuple<string, string, float>>();
            // This handle is open for the whole run, so the upload of plain.bin must read it with
            // sharing allowed; the test expects it to complete.
            var reader = File.OpenRead(plain);   // another reader holds the plain file open

            using (var qm = new FileQueueManager(Path.Combine(dir, "queue.txt")))
            {
                qm.QueueItemStateChanged += (s, e) => events.Enqueue(Tuple.Create(e.Item.ID, e.Item.State, e.Item.Progress));
                // This item gets its bytes from FileStream, the slow stream, rather than from
                // LocalPath.
                Assert.True(qm.Add(new QueueItem { ID = "oss", LocalPath = local, FileStream = new SlowStream(data),
                    RemotePath = "oss://oss-cn-shanghai.aliyuncs.com/secret@kid/queue-bkt/docs/up.bin" }, true));
                Assert.True(qm.Add(new QueueItem { ID = "plain", LocalPath = plain, RemotePath = "oss://oss-cn-shanghai.aliyuncs.com/secret@kid/queue-bkt/docs/plain.bin" }, true));
                Assert.True(qm.Add(new QueueItem { ID = "empty", LocalPath = empty, RemotePath = "oss://oss-cn-shanghai.aliyuncs.com/secret@kid/queue-bkt/docs/empty.bin" }, true));
                // The bucket was never created, so this item must end in E.
                Assert.True(qm.Add(new QueueItem { ID = "nobucket", LocalPath = local, RemotePath = "oss://oss-cn-shanghai.aliyuncs.com/secret@kid/no-such-bkt/up.bin" }, true));
                Assert.True(qm.Add(new QueueItem { ID = "demo", LocalPath = local, RemotePath = "demo://any/up.bin" }, true));
                Assert.True(qm.Add(new QueueItem { ID = "http", LocalPath = local, RemotePath = "http://localhost/up.bin" }, true));
                Assert.True(qm.Add(new QueueItem { ID = "ftp", LocalPath = local, RemotePath = "ftp://localhost/up.bin" }, true));

                var sw = Stopwatch.StartNew();
                // Waits up to 30 seconds until each of the seven IDs has an event with state C or
                // E, the two states the test treats as final.
                while (!new[] { "oss", "plain", "empty", "nobucket", "demo", "http", "ftp" }.All(id => events.Any(e => e.Item1 == id && (e.Item2 == "C" || e.Item2 == "E"))) && sw.Elapsed.TotalSeconds < 30)
                {
                    Thread.Sleep(100);
                }

                var oss = qm.Get("oss");
                Assert.Equal("C", oss.State);
                Assert.Equal(100f, oss.Progress);
                Assert.Equal(data, File.ReadAllBytes(OssClient.GetObjectPath("queue-bkt", "docs/up.bin")));
                var ossEvents = events.Where(e => e.Item1 == "oss").ToList();
                // Of the events with state T, at least one must fall strictly between 0 and 100,
                // and they must come in non-decreasing order.
                var running = ossEvents.Where(e => e.Item2 == "T").Select(e => e.Item3).ToList();
                Assert.Contains(running, p => p > 0 && p < 100);
                Assert.Equal(running.OrderBy(p => p), running);
                Assert.Equal(Tuple.Create("oss", "C", 100f), ossEvents.Last());
                Assert.Equal(Tuple.Create("plain", "C", 100f), events.Last(e => e.Item1 == "plain"));
                Assert.Equal(data, File.ReadAllBytes(OssClient.GetObjectPath("queue-bkt", "docs/plain.bin")));
                // A zero-byte file still ends C at 100 and leaves an empty object.
                Assert.Equal(Tuple.Create("C", 100f), Tuple.Create(qm.Get("empty").State, qm.Get("empty").Progress));
                Assert.Empty(File.ReadAllBytes(OssClient.GetObjectPath("queue-bkt", "docs/empty.bin")));
                Assert.Equal("E", qm.Get("nobucket").State);
                // The OSS error is kept on the item's Error, not thrown out of the queue.
                Assert.IsType<Aliyun.OSS.Common.OssException>(qm.Get("nobucket").Error);

                Assert.Equal("C", qm.Get("demo").State);
                // The demo scheme completes without OSS and reports a running event at exactly 13.
                Assert.Contains(events, e => e.Item1 == "demo" && e.Item2 == "T" && e.Item3 == 13f);

                Assert.Equal("E", qm.Get("http").State);
                // An http path is accepted by Add but fails with NotSupportedException.
                Assert.IsType<NotSupportedException>(qm.Get("http").Error);
                Assert.Equal("E", qm.Get("ftp").State);
                // An unknown scheme such as ftp fails with this message.
                Assert.Equal("cannot build Transporter.", qm.Get("ftp").Error.Message);
            }
            // Closed only after the manager, so plain.bin stays open by another reader for the
            // whole run.
            reader.Dispose();
        }

        [Fact]
        public void FileQueueManager_restores_pending_items_from_its_file()
        {
            string queueFile = Path.Combine(TransferTestPaths.NewFolder(), "queue.txt");
            using (var qm = new FileQueueManager(queueFile))
            {
                // Added with false, so the items do not run; they are still P after the reload
                // below.
                Assert.True(qm.Add(new QueueItem { ID = "a", LocalPath = "/tmp/a.bin", RemotePath = "demo://x/a.bin" }, false));
                Assert.True(qm.Add(new QueueItem { ID = "b", LocalPath = "/tmp/b.bin", RemotePath = "demo://x/b.bin" }, false));
            }

            // A second manager on the same queue file reloads both items with their remote paths
            // and creation times.
            using (var qm = new FileQueueManager(queueFile))
            {
                Assert.Equal(2, qm.Count);
                Assert.Equal("P", qm.Get("a").State);
                Assert.Equal("demo://x/b.bin", qm.Get("b").RemotePath);
                Assert.NotNull(qm.Get("b").CreateTime);
            }
        }
    }
}
