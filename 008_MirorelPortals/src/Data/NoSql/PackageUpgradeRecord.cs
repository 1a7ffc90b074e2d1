/*
 * Describes one upgrade of a package on a device as a MongoDB document, with nullable times,
 * status and partial flag so that unset values can be told apart from real ones. Four static
 * helpers build one record or an array from the JSON string in the "parameters" entry of a
 * NameValueCollection. The two NameValueCollection variants stop any incoming Id from binding,
 * while the two Http variants keep it. ToUpdateParameters turns the fields that are set into
 * name/value pairs for a partial $set.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using MongoDB.Bson;
using Mirorel.NoSql;
using Mirorel.Enterprise;

namespace Mirorel.Portals.Data.NoSql
{
    public class PackageUpgradeRecord : IMongoModel
    {
        public ObjectId Id { get; set; }

        public string SerialNo { get; set; }

        public string DeviceModel { get; set; }

        public string AppVersion { get; set; }

        public string UiVersion { get; set; }

        public string PackageCode { get; set; }

        public string LanguageCode { get; set; }

        public string OriginVersion { get; set; }

        public string DestVersion { get; set; }

        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        public int? Status { get; set; }

        public int? PartialUpgrade { get; set; }

        public string Remark { get; set; }

        public DateTime? CreateTime { get; set; }

        public static PackageUpgradeRecord FromNameValueCollection(NameValueCollection data)
        {
            // Renaming each "Id": key to "Ignored": keeps a client-supplied id from binding, so Id
            // keeps its default value; a missing "parameters" entry makes Replace throw.
            return HelperRoutines.DeserializeFromJSONEx<PackageUpgradeRecord>(data["parameters"].Replace("\"Id\":", "\"Ignored\":"));
        }

        public static PackageUpgradeRecord[] ArrayFromNameValueCollection(NameValueCollection data)
        {
            // Replace acts on the whole string, so every element's Id key in the array is renamed.
            return HelperRoutines.DeserializeFromJSONEx<PackageUpgradeRecord[]>(data["parameters"].Replace("\"Id\":", "\"Ignored\":"));
        }

        public static PackageUpgradeRecord FromHttp(NameValueCollection data)
        {
            // Unlike FromNameValueCollection, the Id in the JSON is kept, so the result can
            // address an existing document.
            return HelperRoutines.DeserializeFromJSONEx<PackageUpgradeRecord>(data["parameters"]);
        }

        public static PackageUpgradeRecord[] ArrayFromHttp(NameValueCollection data)
        {
            return HelperRoutines.DeserializeFromJSONEx<PackageUpgradeRecord[]>(data["parameters"]);
        }

        /// <summary>
        /// Only non-null fields become pairs, in declaration order. A record with just Status = 1
        /// and Remark "ok" yields two pairs and leaves every other stored field alone when applied;
        /// Id and CreateTime are never emitted.
        /// </summary>
        public List<NameValueObject<object>> ToUpdateParameters()
        {
            List<NameValueObject<object>> ret = new List<NameValueObject<object>>();

            if (this.SerialNo != null)
            {
                ret.Add(new NameValueObject<object> { name = "SerialNo", value = this.SerialNo });
            }
            if (this.DeviceModel != null)
            {
                ret.Add(new NameValueObject<object> { name = "DeviceModel", value = this.DeviceModel });
            }
            if (this.AppVersion != null)
            {
                ret.Add(new NameValueObject<object> { name = "AppVersion", value = this.AppVersion });
            }
            if (this.UiVersion != null)
            {
                ret.Add(new NameValueObject<object> { name = "UiVersion", value = this.UiVersion });
            }
            if (this.PackageCode != null)
            {
                ret.Add(new NameValueObject<object> { name = "PackageCode", value = this.PackageCode });
            }
            if (this.LanguageCode != null)
            {
                ret.Add(new NameValueObject<object> { name = "LanguageCode", value = this.LanguageCode });
            }
            if (this.OriginVersion != null)
            {
                ret.Add(new NameValueObject<object> { name = "OriginVersion", value = this.OriginVersion });
            }
            if (this.DestVersion != null)
            {
                ret.Add(new NameValueObject<object> { name = "DestVersion", value = this.DestVersion });
            }
            // A nullable that has a value is boxed as its plain DateTime or int, so the update
            // receives the underlying value.
            if (this.StartTime.HasValue)
            {
                ret.Add(new NameValueObject<object> { name = "StartTime", value = this.StartTime });
            }
            if (this.EndTime.HasValue)
            {
                ret.Add(new NameValueObject<object> { name = "EndTime", value = this.EndTime });
            }
            if (this.Status.HasValue)
            {
                ret.Add(new NameValueObject<object> { name = "Status", value = this.Status });
            }
            if (this.PartialUpgrade.HasValue)
            {
                ret.Add(new NameValueObject<object> { name = "PartialUpgrade", value = this.PartialUpgrade });
            }
            if (this.Remark != null)
            {
                ret.Add(new NameValueObject<object> { name = "Remark", value = this.Remark });
            }

            // The list can be empty; passed as an array to the maintainer's Update(ObjectId, ...),
            // an empty list makes that call return false.
            return ret;
        }
    }
}
