// In-memory stand-in for the MongoDB legacy driver and server: MongoCollection and MongoCollection<TDefaultDocument>.
// Documents are serialized with MongoDB.Bson's class maps and kept as BsonDocuments in Engine/MemoryServer.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.IdGenerators;
using MongoDB.Driver.Engine;

namespace MongoDB.Driver
{
    public abstract class MongoCollection
    {
        internal readonly MemoryCollection Store;

        protected MongoCollection(MongoDatabase database, string name)
        {
            Database = database;
            Name = name;
            Store = MemoryServer.Get(database.Name, name);
        }

        internal MongoDatabase Database { get; private set; }

        internal string Name { get; private set; }

        public long Count()
        {
            return Count(null);
        }

        public long Count(IMongoQuery query)
        {
            var queryDocument = ToDocument(query);
            lock (Store.Sync)
                return Store.Documents.Count(d => Matcher.Matches(d, queryDocument));
        }

        /// <summary>
        /// The distinct values of a field over the matching documents; array values give their elements.
        /// </summary>
        public IEnumerable<BsonValue> Distinct(string key)
        {
            return Distinct(key, null);
        }

        public IEnumerable<BsonValue> Distinct(string key, IMongoQuery query)
        {
            var values = new List<BsonValue>();
            foreach (var document in Snapshot(query))
                foreach (var value in Matcher.Resolve(document, key))
                {
                    if (value == null)
                        continue;
                    foreach (var item in value.IsBsonArray ? value.AsBsonArray.Values : new[] { value })
                        if (!values.Any(v => Matcher.SameValue(v, item)))
                            values.Add(item);
                }
            return values;
        }

        public IEnumerable<BsonDocument> Aggregate(AggregateArgs args)
        {
            return Pipeline.Aggregate(Snapshot(null), args.Pipeline).ToList();
        }

        /// <summary>
        /// Stores the document; an empty id is replaced by a new ObjectId, written back to the object.
        /// </summary>
        public WriteConcernResult Insert<TNominalType>(TNominalType document)
        {
            var stored = Serialize(document, typeof(TNominalType));
            lock (Store.Sync)
            {
                // This stub reports a repeated _id by throwing InvalidOperationException with the
                // server's E11000 text. The legacy driver instead raises its own write-concern
                // exception type (MongoDuplicateKeyException) under an acknowledged write concern,
                // so a catch block written for that type will not see this failure.
                if (Store.Documents.Any(d => d["_id"].Equals(stored["_id"])))
                    throw new InvalidOperationException("E11000 duplicate key error collection: " + Database.Name + "." + Name + " index: _id_ dup key: " + stored["_id"]);
                Store.Documents.Add(stored);
            }
            return new WriteConcernResult(1);
        }

        public IEnumerable<WriteConcernResult> InsertBatch<TNominalType>(IEnumerable<TNominalType> documents)
        {
            var results = new List<WriteConcernResult>();
            foreach (var document in documents)
                results.Add(Insert<TNominalType>(document));
            return results;
        }

        /// <summary>
        /// Inserts when the id is empty or unknown, else replaces the stored document of that id.
        /// </summary>
        public WriteConcernResult Save<TNominalType>(TNominalType document)
        {
            var stored = Serialize(document, typeof(TNominalType));
            lock (Store.Sync)
            {
                int index = Store.Documents.FindIndex(d => d["_id"].Equals(stored["_id"]));
                if (index < 0)
                    Store.Documents.Add(stored);
                else
                    Store.Documents[index] = stored;
            }
            return new WriteConcernResult(1);
        }

        public WriteConcernResult Update(IMongoQuery query, IMongoUpdate update)
        {
            return Update(query, update, UpdateFlags.None);
        }

        public WriteConcernResult Update(IMongoQuery query, IMongoUpdate update, MongoUpdateOptions options)
        {
            return Update(query, update, options.Flags);
        }

        /// <summary>
        /// Updates the first match (all of them with Multi); with Upsert and no match, inserts a document
        /// seeded from the query's equalities and then updated.
        /// </summary>
        public WriteConcernResult Update(IMongoQuery query, IMongoUpdate update, UpdateFlags flags)
        {
            var queryDocument = ToDocument(query) ?? new BsonDocument();
            var updateDocument = update.ToBsonDocument();
            lock (Store.Sync)
            {
                var matches = Enumerable.Range(0, Store.Documents.Count).Where(i => Matcher.Matches(Store.Documents[i], queryDocument)).ToList();
                if ((flags & UpdateFlags.Multi) == 0)
                    matches = matches.Take(1).ToList();
                foreach (int index in matches)
                {
                    var changed = Store.Documents[index].DeepClone().AsBsonDocument;
                    Updater.Apply(changed, updateDocument, queryDocument);
                    Store.Documents[index] = changed;
                }
                if (matches.Count == 0 && (flags & UpdateFlags.Upsert) != 0)
                {
                    var created = Updater.Seed(queryDocument);
                    Updater.Apply(created, updateDocument, queryDocument);
                    if (!created.Contains("_id"))
                        created.InsertAt(0, new BsonElement("_id", ObjectId.GenerateNewId()));
                    Store.Documents.Add(created);
                    return new WriteConcernResult(1);
                }
                return new WriteConcernResult(matches.Count);
            }
        }

        public WriteConcernResult Remove(IMongoQuery query)
        {
            var queryDocument = ToDocument(query);
            lock (Store.Sync)
                return new WriteConcernResult(Store.Documents.RemoveAll(d => Matcher.Matches(d, queryDocument)));
        }

        internal List<BsonDocument> Snapshot(IMongoQuery query)
        {
            var queryDocument = ToDocument(query);
            lock (Store.Sync)
                return Store.Documents.Where(d => Matcher.Matches(d, queryDocument)).Select(d => d.DeepClone().AsBsonDocument).ToList();
        }

        private static BsonDocument ToDocument(IMongoQuery query)
        {
            return query == null ? null : query.ToBsonDocument();
        }

        /// <summary>
        /// Gives the object an id first if it has an empty one (as the driver does before sending it),
        /// then turns it into the stored document, _id first.
        /// </summary>
        private static BsonDocument Serialize(object document, Type nominalType)
        {
            var idProvider = BsonSerializer.LookupSerializer(document.GetType()) as IBsonIdProvider;
            object id;
            Type idNominalType;
            IIdGenerator idGenerator;
            if (idProvider != null && idProvider.GetDocumentId(document, out id, out idNominalType, out idGenerator)
                && idGenerator != null && idGenerator.IsEmpty(id))
                idProvider.SetDocumentId(document, idGenerator.GenerateId(null, document));
            var stored = document.ToBsonDocument(nominalType).DeepClone().AsBsonDocument;
            if (!stored.Contains("_id"))
                stored.InsertAt(0, new BsonElement("_id", ObjectId.GenerateNewId()));
            return stored;
        }
    }

    public class MongoCollection<TDefaultDocument> : MongoCollection
    {
        internal MongoCollection(MongoDatabase database, string name)
            : base(database, name)
        {
        }

        public MongoCursor<TDefaultDocument> Find(IMongoQuery query)
        {
            return new MongoCursor<TDefaultDocument>(this, query);
        }

        public MongoCursor<TDefaultDocument> FindAll()
        {
            return Find(null);
        }

        public WriteConcernResult Insert(TDefaultDocument document)
        {
            return Insert<TDefaultDocument>(document);
        }

        public IEnumerable<WriteConcernResult> InsertBatch(IEnumerable<TDefaultDocument> documents)
        {
            return InsertBatch<TDefaultDocument>(documents);
        }

        public WriteConcernResult Save(TDefaultDocument document)
        {
            return Save<TDefaultDocument>(document);
        }
    }
}
