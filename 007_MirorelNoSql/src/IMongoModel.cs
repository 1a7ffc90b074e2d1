/*
 * Requires every searchable model to expose a MongoDB ObjectId identifier.
 */
using MongoDB.Bson;

namespace Mirorel.NoSql
{
    public interface IMongoModel
    {
        ObjectId Id { get; set; }
    }
}
