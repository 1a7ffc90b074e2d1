/*
 * Holds a named profile as a MongoDB document: lists of serial numbers, language codes and
 * function codes, plus an enable flag and creator and modifier audit fields. The static helpers
 * parse the JSON in the "parameters" entry of a NameValueCollection into one profile or an array.
 * The NameValueCollection variants rename any "Id": key so that no id is bound, while the Http
 * variants keep it. ToUpdateParameters lists only the fields that are set, for a partial $set.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using MongoDB.Bson;
using Mirorel.NoSql;
using Mirorel.Enterprise;

namespace Mirorel.Portals.Data.NoSql
{
    public class ProfileFunction : IMongoModel
    {
        public ObjectId Id { get; set; }

        public string Name { get; set; }

        public string[] SerialNos { get; set; }

        public string[] LanguageCodes { get; set; }

        public string[] FunctionCodes { get; set; }

        public string Description { get; set; }

        public int? EnableFlag { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public string Creator { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreatedTime { get; set; }
        /// <summary>
        /// 最后修改人
        /// </summary>
        public string LastModifier { get; set; }
        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime? LastModificationTime { get; set; }

        public static ProfileFunction FromNameValueCollection(NameValueCollection data)
        {
            // Renaming the "Id": key keeps a client-supplied id from binding; Replace hits every
            // occurrence in the string, and a missing "parameters" entry makes it throw.
            return HelperRoutines.DeserializeFromJSONEx<ProfileFunction>(data["parameters"].Replace("\"Id\":", "\"Ignored\":"));
        }

        public static ProfileFunction[] ArrayFromNameValueCollection(NameValueCollection data)
        {
            return HelperRoutines.DeserializeFromJSONEx<ProfileFunction[]>(data["parameters"].Replace("\"Id\":", "\"Ignored\":"));
        }

        public static ProfileFunction FromHttp(NameValueCollection data)
        {
            // The Id in the JSON is bound here, so the profile can address a stored document.
            return HelperRoutines.DeserializeFromJSONEx<ProfileFunction>(data["parameters"]);
        }

        public static ProfileFunction[] ArrayFromHttp(NameValueCollection data)
        {
            return HelperRoutines.DeserializeFromJSONEx<ProfileFunction[]>(data["parameters"]);
        }

        /// <summary>
        /// Null fields are skipped, so applying the pairs changes only what was sent: a profile
        /// with just EnableFlag = 0 yields one pair. Every property except Id can be emitted, audit
        /// fields included.
        /// </summary>
        public List<NameValueObject<object>> ToUpdateParameters()
        {
            List<NameValueObject<object>> ret = new List<NameValueObject<object>>();

            if (this.Name != null)
            {
                ret.Add(new NameValueObject<object> { name = "Name", value = this.Name });
            }
            // Arrays are passed whole, so a non-null array replaces the stored one entirely rather
            // than merging with it; an empty array still counts as set.
            if (this.SerialNos != null)
            {
                ret.Add(new NameValueObject<object> { name = "SerialNos", value = this.SerialNos });
            }
            if (this.LanguageCodes != null)
            {
                ret.Add(new NameValueObject<object> { name = "LanguageCodes", value = this.LanguageCodes });
            }
            if (this.FunctionCodes != null)
            {
                ret.Add(new NameValueObject<object> { name = "FunctionCodes", value = this.FunctionCodes });
            }
            if (this.Description != null)
            {
                ret.Add(new NameValueObject<object> { name = "Description", value = this.Description });
            }
            if (this.EnableFlag.HasValue)
            {
                ret.Add(new NameValueObject<object> { name = "EnableFlag", value = this.EnableFlag });
            }
            if (this.Creator != null)
            {
                ret.Add(new NameValueObject<object> { name = "Creator", value = this.Creator });
            }
            if (this.CreatedTime.HasValue)
            {
                ret.Add(new NameValueObject<object> { name = "CreatedTime", value = this.CreatedTime });
            }
            if (this.LastModifier != null)
            {
                ret.Add(new NameValueObject<object> { name = "LastModifier", value = this.LastModifier });
            }
            if (this.LastModificationTime.HasValue)
            {
                ret.Add(new NameValueObject<object> { name = "LastModificationTime", value = this.LastModificationTime });
            }

            // An empty list means no field was set.
            return ret;
        }
    }
}
