using MongoDB.Bson;

namespace Mirorel.NoSql
{
    /// <summary>
    /// Base of the models kept in MongoDB; Id is the stored "_id".
    /// </summary>
    public abstract class MongoModel : IMongoModel
    {
        public ObjectId Id { get; set; }
    }
}
