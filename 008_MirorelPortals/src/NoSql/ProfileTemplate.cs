/*
 * A Configuration that also carries an ObjectId Id for MongoDB storage.
 */
using Mirorel.NoSql;
using MongoDB.Bson;

namespace Mirorel.Portals.NoSql
{
    public class ProfileTemplate : Configuration, IMongoModel
    {
        public ObjectId Id { get; set; }
    }
}
