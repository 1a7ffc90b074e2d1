// In-memory stand-in for the MongoDB legacy driver and server: the SortBy builder (MongoDB.Driver.Builders.SortBy).
using MongoDB.Bson;

namespace MongoDB.Driver.Builders
{
    public static class SortBy
    {
        public static SortByBuilder Ascending(params string[] keys)
        {
            return new SortByBuilder().Ascending(keys);
        }

        public static SortByBuilder Descending(params string[] keys)
        {
            return new SortByBuilder().Descending(keys);
        }
    }

    /// <summary>
    /// Sort document: field → 1 (ascending) or -1 (descending), in the order added.
    /// </summary>
    public class SortByBuilder : IMongoSortBy
    {
        private readonly BsonDocument document = new BsonDocument();

        public SortByBuilder Ascending(params string[] keys)
        {
            foreach (var key in keys)
                document.Set(key, 1);
            return this;
        }

        public SortByBuilder Descending(params string[] keys)
        {
            foreach (var key in keys)
                document.Set(key, -1);
            return this;
        }

        public BsonDocument ToBsonDocument()
        {
            return document;
        }
    }
}
