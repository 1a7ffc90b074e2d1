// In-memory stand-in for the MongoDB legacy driver and server: the Update builder (MongoDB.Driver.Builders.Update, UpdateBuilder).
// The builder collects update operators ($set, $inc, $addToSet, $pull, $pullAll); Engine/Updater.cs applies them.
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;

namespace MongoDB.Driver.Builders
{
    public static class Update
    {
        public static UpdateBuilder Set(string name, BsonValue value)
        {
            return new UpdateBuilder().Set(name, value);
        }

        public static UpdateBuilder SetWrapped<T>(string name, T value)
        {
            return new UpdateBuilder().SetWrapped<T>(name, value);
        }

        public static UpdateBuilder Inc(string name, int value)
        {
            return new UpdateBuilder().Inc(name, value);
        }

        public static UpdateBuilder AddToSet(string name, BsonValue value)
        {
            return new UpdateBuilder().AddToSet(name, value);
        }

        public static UpdateBuilder AddToSetEach(string name, IEnumerable<BsonValue> values)
        {
            return new UpdateBuilder().AddToSetEach(name, values);
        }

        public static UpdateBuilder AddToSetEachWrapped<T>(string name, IEnumerable<T> values)
        {
            return new UpdateBuilder().AddToSetEachWrapped<T>(name, values);
        }

        public static UpdateBuilder Pull(string name, BsonValue value)
        {
            return new UpdateBuilder().Pull(name, value);
        }

        public static UpdateBuilder Pull(string name, IMongoQuery query)
        {
            return new UpdateBuilder().Pull(name, query);
        }

        public static UpdateBuilder PullAll(string name, IEnumerable<BsonValue> values)
        {
            return new UpdateBuilder().PullAll(name, values);
        }
    }

    /// <summary>
    /// Mutable update document; every method adds to it and returns the same builder.
    /// </summary>
    public class UpdateBuilder : IMongoUpdate
    {
        private readonly BsonDocument document = new BsonDocument();

        public UpdateBuilder Set(string name, BsonValue value)
        {
            // A null value becomes BSON null here, and the same holds in AddToSet and Pull, while
            // the legacy driver's UpdateBuilder throws ArgumentNullException for a null value.
            return Add("$set", name, value ?? BsonNull.Value);
        }

        public UpdateBuilder SetWrapped<T>(string name, T value)
        {
            return Add("$set", name, Wrap(value));
        }

        public UpdateBuilder Inc(string name, int value)
        {
            return Add("$inc", name, value);
        }

        public UpdateBuilder AddToSet(string name, BsonValue value)
        {
            return Add("$addToSet", name, value ?? BsonNull.Value);
        }

        public UpdateBuilder AddToSetEach(string name, IEnumerable<BsonValue> values)
        {
            return Add("$addToSet", name, new BsonDocument("$each", new BsonArray(values)));
        }

        public UpdateBuilder AddToSetEachWrapped<T>(string name, IEnumerable<T> values)
        {
            var list = new BsonArray();
            foreach (var value in values)
                list.Add(Wrap(value));
            return Add("$addToSet", name, new BsonDocument("$each", list));
        }

        public UpdateBuilder Pull(string name, BsonValue value)
        {
            return Add("$pull", name, value ?? BsonNull.Value);
        }

        public UpdateBuilder Pull(string name, IMongoQuery query)
        {
            return Add("$pull", name, query.ToBsonDocument());
        }

        public UpdateBuilder PullAll(string name, IEnumerable<BsonValue> values)
        {
            return Add("$pullAll", name, new BsonArray(values));
        }

        public BsonDocument ToBsonDocument()
        {
            return document;
        }

        private UpdateBuilder Add(string op, string name, BsonValue value)
        {
            BsonValue fields;
            if (!document.TryGetValue(op, out fields))
            {
                fields = new BsonDocument();
                document.Add(op, fields);
            }
            fields.AsBsonDocument.Set(name, value);
            return this;
        }

        /// <summary>
        /// Serializes a value with its class map, as the driver does for the *Wrapped methods.
        /// </summary>
        internal static BsonValue Wrap<T>(T value)
        {
            var holder = new BsonDocument();
            using (var writer = new BsonDocumentWriter(holder))
            {
                writer.WriteStartDocument();
                writer.WriteName("v");
                BsonSerializer.Serialize(writer, typeof(T), value);
                writer.WriteEndDocument();
            }
            return holder["v"];
        }
    }
}
