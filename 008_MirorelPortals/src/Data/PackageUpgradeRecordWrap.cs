/*
 * Maps package upgrade records between their stored form, keyed by a MongoDB ObjectId, and a
 * transfer object whose Id is plain text. Wrap and Unwrap copy fourteen fields both ways without
 * Id. WrapWithId and UnwrapWithId call them and then convert Id. FromHttp and ArrayFromHttp read
 * one object or an array from the "parameters" entry of a request collection.
 */
using System;
using System.Collections.Specialized;
using MongoDB.Bson;

using Mirorel.Enterprise;
using Mirorel.Portals.Data.NoSql;


namespace Mirorel.Portals.Data
{
    public class PackageUpgradeRecordWrap
    {
        /// <summary>
        /// Text form of the record's ObjectId. It is null for an ObjectId.Empty record or after
        /// plain Wrap.
        /// </summary>
        public string Id { get; set; }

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

        /// <summary>
        /// Status and PartialUpgrade are nullable ints, so null can be carried separately from 0.
        /// </summary>
        public int? Status { get; set; }

        public int? PartialUpgrade { get; set; }

        public string Remark { get; set; }

        public DateTime? CreateTime { get; set; }

        /// <summary>
        /// Returns null for a null record. The result's Id is always null here.
        /// </summary>
        public static PackageUpgradeRecordWrap Wrap(PackageUpgradeRecord record)
        {
            if (record == null)
            {
                return null;
            }

            return new PackageUpgradeRecordWrap
            {
                SerialNo = record.SerialNo,
                DeviceModel = record.DeviceModel,
                AppVersion = record.AppVersion,
                UiVersion = record.UiVersion,
                PackageCode = record.PackageCode,
                LanguageCode = record.LanguageCode,
                OriginVersion = record.OriginVersion,
                DestVersion = record.DestVersion,
                StartTime = record.StartTime,
                EndTime = record.EndTime,
                Status = record.Status,
                PartialUpgrade = record.PartialUpgrade,
                Remark = record.Remark,
                CreateTime = record.CreateTime
            };
        }

        public static PackageUpgradeRecordWrap WrapWithId(PackageUpgradeRecord record)
        {
            var dto = Wrap(record);
            if (dto == null)
            {
                return null;
            }

            // A record saved with an ObjectId gets that id's hex text. One still holding
            // ObjectId.Empty gets null.
            dto.Id = record.Id == ObjectId.Empty ? null : record.Id.ToString();
            return dto;
        }

        public static PackageUpgradeRecordWrap FromHttp(NameValueCollection data)
        {
            return HelperRoutines.DeserializeFromJSONEx<PackageUpgradeRecordWrap>(data["parameters"]);
        }

       /// <summary>
       /// Expects "parameters" to hold an array; a single object goes through FromHttp instead.
       /// </summary>
       public static PackageUpgradeRecordWrap[] ArrayFromHttp(NameValueCollection data)
        {
            return HelperRoutines.DeserializeFromJSONEx<PackageUpgradeRecordWrap[]>(data["parameters"]);
        }

        /// <summary>
        /// Writes this object's values, nulls included, onto an existing record. record.Id stays as
        /// it was, so the stored identity is kept.
        /// </summary>
        public void Unwrap(PackageUpgradeRecord record)
        {
            record.SerialNo = this.SerialNo;

            record.DeviceModel = this.DeviceModel;

            record.AppVersion = this.AppVersion;

            record.UiVersion = this.UiVersion;

            record.PackageCode = this.PackageCode;

            record.LanguageCode = this.LanguageCode;

            record.OriginVersion = this.OriginVersion;

            record.DestVersion = this.DestVersion;

            record.StartTime = this.StartTime;

            record.EndTime = this.EndTime;

            record.Status = this.Status;

            record.PartialUpgrade = this.PartialUpgrade;

            record.Remark = this.Remark;

            record.CreateTime = this.CreateTime;
            
        }

        public PackageUpgradeRecord UnwrapWithId()
        {
            PackageUpgradeRecord record = new PackageUpgradeRecord();
            this.Unwrap(record);
            // An empty or null Id leaves the new record's Id at its default. A non-empty one must
            // parse as an ObjectId, or ObjectId.Parse throws.
            if (!string.IsNullOrEmpty(this.Id))
            {
                record.Id = ObjectId.Parse(this.Id);
            }

            return record;
        }
    }
}
