/*
 * Adds a MongoDB ObjectId key to the VINReportModel fields so a report can be stored as a
 * document.
 */
namespace Mirorel.Portals.Data.NoSql
{
    public class VINReport : VINReportModel, Mirorel.NoSql.IMongoModel
    {
        public MongoDB.Bson.ObjectId Id { get; set; }
    }
}
