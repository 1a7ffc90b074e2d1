// In-memory stand-in for the MongoDB legacy driver and server: the Query builder (MongoDB.Driver.Builders.Query).
// Each method builds the query document the server would receive; Engine/Matcher.cs evaluates it.
using System.Collections.Generic;
using MongoDB.Bson;

namespace MongoDB.Driver.Builders
{
    /// <summary>
    /// Builds query documents. A null value stands for BSON null, which matches null or missing fields.
    /// </summary>
    public static class Query
    {
        public static IMongoQuery EQ(string name, BsonValue value)
        {
            return new QueryDocument(name, value ?? BsonNull.Value);
        }

        public static IMongoQuery NE(string name, BsonValue value)
        {
            return Op(name, "$ne", value ?? BsonNull.Value);
        }

        public static IMongoQuery GT(string name, BsonValue value)
        {
            return Op(name, "$gt", value);
        }

        public static IMongoQuery GTE(string name, BsonValue value)
        {
            return Op(name, "$gte", value);
        }

        public static IMongoQuery LT(string name, BsonValue value)
        {
            return Op(name, "$lt", value);
        }

        public static IMongoQuery LTE(string name, BsonValue value)
        {
            return Op(name, "$lte", value);
        }

        public static IMongoQuery In(string name, IEnumerable<BsonValue> values)
        {
            return Op(name, "$in", new BsonArray(values));
        }

        public static IMongoQuery NotIn(string name, IEnumerable<BsonValue> values)
        {
            return Op(name, "$nin", new BsonArray(values));
        }

        public static IMongoQuery Matches(string name, BsonRegularExpression regex)
        {
            return new QueryDocument(name, regex);
        }

        public static IMongoQuery Exists(string name)
        {
            return Op(name, "$exists", true);
        }

        public static IMongoQuery NotExists(string name)
        {
            return Op(name, "$exists", false);
        }

        /// <summary>
        /// Negates the whole query (written as $nor, which matches exactly the documents the query does not).
        /// </summary>
        public static IMongoQuery Not(IMongoQuery query)
        {
            return new QueryDocument("$nor", new BsonArray { query.ToBsonDocument() });
        }

        public static IMongoQuery And(params IMongoQuery[] queries)
        {
            return And((IEnumerable<IMongoQuery>)queries);
        }

        public static IMongoQuery And(IEnumerable<IMongoQuery> queries)
        {
            return Combine("$and", queries);
        }

        public static IMongoQuery Or(params IMongoQuery[] queries)
        {
            return Or((IEnumerable<IMongoQuery>)queries);
        }

        public static IMongoQuery Or(IEnumerable<IMongoQuery> queries)
        {
            return Combine("$or", queries);
        }

        private static IMongoQuery Combine(string op, IEnumerable<IMongoQuery> queries)
        {
            var list = new BsonArray();
            foreach (var query in queries)
                list.Add(query.ToBsonDocument());
            return new QueryDocument(op, list);
        }

        private static IMongoQuery Op(string name, string op, BsonValue value)
        {
            return new QueryDocument(name, new BsonDocument(op, value));
        }
    }
}
