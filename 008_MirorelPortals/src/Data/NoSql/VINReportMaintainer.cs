/*
 * Writes VIN reports through the Collection of the MongoDataMaintainer base, which is constructed
 * with Diagnose and vinreport. Add inserts a model as given. AddOrUpdate upserts on vin and
 * changes only the fields that are set. AddRange batch-inserts complete VINReport documents. Each
 * method returns false on null input instead of throwing.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using Mirorel.Enterprise.Data;
using Mirorel.NoSql;

namespace Mirorel.Portals.Data.NoSql
{
    public class VINReportMaintainer : MongoDataMaintainer<VINReport>
    {
        public VINReportMaintainer()
            : base("Diagnose", "vinreport")
        {

        }
        public bool Add(VINReportModel data)
        {
            if (data == null)
            {
                return false;
            }
            var result = Collection.Insert<VINReportModel>(data);
            // Success means the write result carries no last-error message.
            return !result.HasLastErrorMessage;
        }

        public bool AddOrUpdate(VINReportModel data)
        {
            if (data == null)
            {
                return false;
            }
            // A null vin is matched as BSON null, so every report without a vin lands on the same
            // upserted document whose vin is null or missing.
            var vinValue = data.vin != null ? (BsonValue)data.vin : BsonNull.Value;
            var tmpquery = MongoDB.Driver.Builders.Query.EQ("vin", vinValue);
            // Starting the chain with vin means the update is never empty, and an inserted
            // document carries its key.
            var tmpupdate = MongoDB.Driver.Builders.Update.Set("vin", vinValue);
            // Only non-null fields are set, so an upsert never clears a stored value. vinpic is
            // not written by this method.
            if (data.carnameplate != null)
                tmpupdate = tmpupdate.Set("carnameplate", data.carnameplate);
            if (data.carserie != null)
                tmpupdate = tmpupdate.Set("carserie", data.carserie);
            if (data.carmodel != null)
                tmpupdate = tmpupdate.Set("carmodel", data.carmodel);
            if (data.carstyle != null)
                tmpupdate = tmpupdate.Set("carstyle", data.carstyle);
            if (data.caroutput != null)
                tmpupdate = tmpupdate.Set("caroutput", data.caroutput);
            if (data.sno != null)
                tmpupdate = tmpupdate.Set("sno", data.sno);
            if (data.dt.HasValue)
                tmpupdate = tmpupdate.Set("dt", data.dt.Value);
            // Upsert inserts a document when no vin matches. Because Multi is not set, only the
            // first matching document is updated.
            var result = Collection.Update(tmpquery, tmpupdate, new MongoUpdateOptions() { Flags = UpdateFlags.Upsert });
            return !result.HasLastErrorMessage;
        }

        public bool AddRange(VINReport[] data)
        {
            // Rejects an empty array. It also rejects an array holding any null element, and this
            // check runs before anything is written.
            if (data == null || data.Length == 0)
            {
                return false;
            }
            foreach (var d in data)
            {
                if (d == null)
                {
                    return false;
                }
            }
            Collection.InsertBatch(data);
            // Reaching this line returns true; the return value of InsertBatch is not read.
            return true;
        }
    }
}
