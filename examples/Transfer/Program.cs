using System;
using System.IO;
using System.Threading;
using Aliyun.OSS;
using Mirorel.Transfer;

namespace Mirorel.Transfer.Example
{
    /// <summary>
    /// Queues one upload to OSS (the local stand-in in stubs/Aliyun.OSS) and shows the stored object.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            string work = Path.Combine(Path.GetTempPath(), "mirorel-transfer-example");
            Directory.CreateDirectory(work);
            // LocalRoot is set before any client call, since every bucket and object path is built
            // from it.
            OssClient.LocalRoot = Path.Combine(work, "oss");
            new OssClient("oss-cn-shanghai.aliyuncs.com", "id", "secret").CreateBucket("example");
            string local = Path.Combine(work, "hello.txt");
            File.WriteAllText(local, "hello from Mirorel.Transfer");

            using (var qm = new FileQueueManager(Path.Combine(work, "queue.txt")))
            {
                qm.QueueItemStateChanged += (s, e) => Console.WriteLine("{0} {1} {2}%", e.Item.ID, e.Item.State, e.Item.Progress);
                // The remote path names bucket "example" and key "docs/hello.txt", the same pair
                // that GetObjectPath reads back below.
                qm.Add(new QueueItem { ID = "hello", LocalPath = local, RemotePath = "oss://oss-cn-shanghai.aliyuncs.com/secret@id/example/docs/hello.txt" }, true);
                // The polling runs inside the using block, so the queue manager is disposed only
                // after the item reports completion.
                while (!qm.Get("hello").CheckCompleted())
                {
                    Thread.Sleep(100);
                }
            }
            string stored = OssClient.GetObjectPath("example", "docs/hello.txt");
            Console.WriteLine("stored: {0}", stored);
            Console.WriteLine(File.ReadAllText(stored));
        }
    }
}
