// In-memory stand-in for the MongoDB legacy driver and server: MongoCursor<TDocument>.
// The query runs when the cursor is enumerated: match, sort, skip, limit, field selection, then deserialization.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver.Engine;

namespace MongoDB.Driver
{
    public class MongoCursor<TDocument> : IEnumerable<TDocument>
    {
        private readonly MongoCollection collection;
        private readonly IMongoQuery query;
        private IMongoSortBy sortBy;
        private int skip;
        private int limit;
        private string[] fields;

        internal MongoCursor(MongoCollection collection, IMongoQuery query)
        {
            this.collection = collection;
            this.query = query;
        }

        /// <summary>
        /// Number of matching documents, ignoring skip and limit.
        /// </summary>
        public long Count()
        {
            return collection.Count(query);
        }

        public MongoCursor<TDocument> SetSortOrder(IMongoSortBy sortBy)
        {
            this.sortBy = sortBy;
            return this;
        }

        public MongoCursor<TDocument> SetSkip(int skip)
        {
            this.skip = skip;
            return this;
        }

        /// <summary>
        /// 0 means no limit; a negative limit returns at most its absolute value.
        /// </summary>
        public MongoCursor<TDocument> SetLimit(int limit)
        {
            this.limit = limit;
            return this;
        }

        public MongoCursor<TDocument> SetFields(params string[] fields)
        {
            this.fields = fields;
            return this;
        }

        public IEnumerator<TDocument> GetEnumerator()
        {
            IEnumerable<BsonDocument> documents = Pipeline.Sort(collection.Snapshot(query), sortBy == null ? null : sortBy.ToBsonDocument());
            if (skip > 0)
                documents = documents.Skip(skip);
            if (limit != 0)
                documents = documents.Take(System.Math.Abs(limit));
            if (fields != null)
                documents = documents.Select(d => Pipeline.SelectFields(d, fields));
            return documents.Select(d => BsonSerializer.Deserialize<TDocument>(d)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
