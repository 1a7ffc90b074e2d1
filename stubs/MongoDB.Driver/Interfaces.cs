// In-memory stand-in for the MongoDB legacy driver and server: builder interfaces, QueryDocument, options and results.
using System;
using System.Collections.Generic;
using MongoDB.Bson;

namespace MongoDB.Driver
{
    public interface IMongoQuery : IConvertibleToBsonDocument
    {
    }

    public interface IMongoUpdate : IConvertibleToBsonDocument
    {
    }

    public interface IMongoSortBy : IConvertibleToBsonDocument
    {
    }

    /// <summary>
    /// A query written as a document, e.g. { "Name" : "x", "Age" : { "$gt" : 3 } }.
    /// </summary>
    public class QueryDocument : BsonDocument, IMongoQuery
    {
        public QueryDocument(string name, BsonValue value)
            : base(name, value)
        {
        }
    }

    [Flags]
    public enum UpdateFlags
    {
        None = 0,
        Upsert = 1,
        Multi = 2
    }

    public class MongoUpdateOptions
    {
        public UpdateFlags Flags { get; set; }
    }

    public class AggregateArgs
    {
        public IEnumerable<BsonDocument> Pipeline { get; set; }
    }

    /// <summary>
    /// Outcome of a write. The stand-in throws on a failed write (as the driver does under an acknowledged
    /// write concern), so a returned result never has an error message.
    /// </summary>
    public class WriteConcernResult
    {
        internal WriteConcernResult(long documentsAffected)
        {
            DocumentsAffected = documentsAffected;
        }

        public long DocumentsAffected { get; private set; }

        public bool HasLastErrorMessage
        {
            get { return false; }
        }
    }
}
