/*
 * Storable form of padotaperdayModel, adding the ObjectId Id that the Mongo document uses.
 */
using MongoDB.Bson;
using Mirorel.NoSql;

namespace Mirorel.Portals.Data
{
	public class padotaperday : padotaperdayModel, IMongoModel
    {
		public ObjectId Id { get; set; }
    }
}
