// In-memory stand-in for the MongoDB legacy driver and server: the server's storage.
// One list of documents per (database, collection), shared by every client in the process; each list has its own lock.
using System.Collections.Generic;
using MongoDB.Bson;

namespace MongoDB.Driver.Engine
{
    internal class MemoryCollection
    {
        public readonly object Sync = new object();
        public readonly List<BsonDocument> Documents = new List<BsonDocument>();
    }

    internal static class MemoryServer
    {
        private static readonly Dictionary<string, MemoryCollection> collections = new Dictionary<string, MemoryCollection>();

        public static MemoryCollection Get(string database, string collection)
        {
            string key = database + "\u0000" + collection;
            lock (collections)
            {
                MemoryCollection found;
                if (!collections.TryGetValue(key, out found))
                {
                    found = new MemoryCollection();
                    collections.Add(key, found);
                }
                return found;
            }
        }
    }
}
