/*
 * Storable form of padotastatModel, adding the ObjectId Id of its Mongo document.
 */
using MongoDB.Bson;
using Mirorel.NoSql;

namespace Mirorel.Portals.Data
{
	public class padotastat : padotastatModel, IMongoModel
    {
		public ObjectId Id { get; set; }
    }
}
