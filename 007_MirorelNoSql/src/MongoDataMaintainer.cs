/*
 * Base class for typed access to one MongoDB collection. The constructor reads the "MongoDB"
 * connection string, opens the named database and keeps the collection name. Collection and
 * BsonCollection both resolve that same name, so typed and raw views see the same documents. Get
 * passes the typed view to the search condition, which performs the query.
 */
using System.Configuration;
using MongoDB.Bson;
using MongoDB.Driver;
using Mirorel.Enterprise.Data;
using Mirorel.NoSql.MongoDB;

namespace Mirorel.NoSql
{
    /// <summary>
    /// MongoDB数据维护基类：一个维护器对应一个数据库中的一个集合。
    /// 连接串取自程序配置 connectionStrings 中名为 "MongoDB" 的项。
    /// </summary>
    /// <typeparam name="T">集合中的文档模型</typeparam>
    public abstract class MongoDataMaintainer<T> where T : IMongoModel, new()
    {
        private readonly MongoDatabase database;
        private readonly string collectionName;

        protected MongoDataMaintainer(string database, string collection)
        {
            // If no "MongoDB" entry is configured, the lookup yields null and this line throws.
            string connectionString = ConfigurationManager.ConnectionStrings["MongoDB"].ConnectionString;
            this.database = new MongoClient(connectionString).GetServer().GetDatabase(database);
            this.collectionName = collection;
        }

        /// <summary>
        /// 模型集合
        /// </summary>
        protected MongoCollection<T> Collection
        {
            // The collection is resolved from the database on every access rather than cached.
            get { return database.GetCollection<T>(collectionName); }
        }

        /// <summary>
        /// 同一集合的原始文档视图
        /// </summary>
        protected MongoCollection<BsonDocument> BsonCollection
        {
            get { return database.GetCollection<BsonDocument>(collectionName); }
        }

        /// <summary>
        /// 按搜索条件分页查询，condition.Total 为分页前的匹配数
        /// </summary>
        public T[] Get(DataSearchCondition condition)
        {
            // Filtering, paging and setting condition.Total are all done by the condition against
            // the typed collection.
            return condition.SearchResult(Collection);
        }
    }
}
