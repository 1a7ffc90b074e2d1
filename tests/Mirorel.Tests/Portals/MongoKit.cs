using System;
using System.Configuration;
using Mirorel.NoSql;
using MongoDB.Bson;
using MongoDB.Driver;
using Xunit;

namespace Mirorel.Tests.Portals
{
    /// <summary>
    /// Helpers for the Portals Mongo maintainers on the in-memory MongoDB stand-in.
    /// </summary>
    public static class MongoKit
    {
        /// <summary>Empties the named collections of a database.</summary>
        public static void Clear(string database, params string[] collections)
        {
            foreach (var c in collections)
                Raw(database, c).Remove(null);
        }

        public static MongoCollection<BsonDocument> Raw(string database, string collection)
        {
            return new MongoClient(ConfigurationManager.ConnectionStrings["MongoDB"].ConnectionString).GetServer().GetDatabase(database).GetCollection<BsonDocument>(collection);
        }

        /// <summary>
        /// The id-keyed life of one document: Add (which writes the new id back), Get, Update of a changed copy,
        /// Remove, and Remove of a missing id, which counts as done.
        /// </summary>
        public static void Crud<T>(Func<T, bool> add, Func<string, T> get, Func<T, bool> update, Func<string, bool> remove,
            T item, Action<T> change, Func<T, object> probe) where T : class, IMongoModel
        {
            Assert.True(add(item));
            Assert.NotEqual(ObjectId.Empty, item.Id);
            string id = item.Id.ToString();
            var stored = get(id);
            Assert.Equal(probe(item), probe(stored));
            change(stored);
            var expected = probe(stored);
            if (update != null)
            {
                Assert.True(update(stored));
                Assert.Equal(expected, probe(get(id)));
            }
            Assert.True(remove(id));
            Assert.Null(get(id));
            Assert.True(remove(id));
        }
    }
}
