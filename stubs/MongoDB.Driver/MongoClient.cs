// In-memory stand-in for the MongoDB legacy driver and server: MongoClient → MongoServer → MongoDatabase → collections.
// No network is used: every client in the process reaches the same in-memory server, whatever the connection string.
namespace MongoDB.Driver
{
    public class MongoClient
    {
        public MongoClient(string connectionString)
        {
        }

        public MongoServer GetServer()
        {
            return new MongoServer();
        }
    }

    public class MongoServer
    {
        internal MongoServer()
        {
        }

        public MongoDatabase GetDatabase(string databaseName)
        {
            return new MongoDatabase(databaseName);
        }
    }

    public class MongoDatabase
    {
        internal MongoDatabase(string name)
        {
            Name = name;
        }

        internal string Name { get; private set; }

        public MongoCollection<TDefaultDocument> GetCollection<TDefaultDocument>(string collectionName)
        {
            return new MongoCollection<TDefaultDocument>(this, collectionName);
        }
    }
}
