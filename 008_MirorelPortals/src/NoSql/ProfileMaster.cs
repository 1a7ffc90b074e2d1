using Mirorel.NoSql;
using MongoDB.Bson;

namespace Mirorel.Portals.NoSql
{
    /// <summary>
    /// Stored in the ProfileTemplates collection; see ProfileMasterMaintainer.
    /// </summary>
    public class ProfileMaster : Config, IMongoModel
    {
        public ObjectId Id { get; set; }
    }
}
