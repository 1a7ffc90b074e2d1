/*
 * Carries a search over DocLibTemp records and converts it to and from a NameValueCollection, with
 * one JSON-encoded FieldCondition per field key. A null property means no condition on that field.
 * FromNameValueCollection fills only the keys that are present and non-empty, and
 * ToNameValueCollection writes only the non-null ones after the inherited base entries.
 */
using System;
using System.Collections.Specialized;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using Mirorel.Portals;
using Mirorel.Portals.Data;

namespace Mirorel.Portals.Data.NoSql.BaseDocRepo
{
    public class DocLibTempCondition : DataSearchCondition
    {
        public FieldCondition<string> ID { get; set; }
        public FieldCondition<string> Hash { get; set; }
        public FieldCondition<long> FileSize { get; set; }
        public FieldCondition<DateTime> CreateTime { get; set; }
        public FieldCondition<string> LocalPath { get; set; }
        public FieldCondition<string> RemotePath { get; set; }
        /// <summary>
        /// IsDownLoad and Progress are matched as bool and float, so their JSON must decode to
        /// those types.
        /// </summary>
        public FieldCondition<bool> IsDownLoad { get; set; }
        public FieldCondition<string> State { get; set; }
        public FieldCondition<float> Progress { get; set; }
        /// <summary>
        /// A missing or empty key leaves its property null; an empty collection gives a condition
        /// with all nine field conditions null and only the inherited part parsed.
        /// </summary>
        public static DocLibTempCondition FromNameValueCollection(NameValueCollection data)
        {
            DocLibTempCondition condi = new DocLibTempCondition();
            // The inherited parser sees the whole collection first; field keys are then looked up
            // by exact property name.
            condi.ParseNameValueCollection(data);
            string tmp;
            
            
            // A key present more than once is returned by the indexer as its values joined with
            // commas, and that text goes to the deserializer unchanged.
            tmp = data["ID"];
            if (string.IsNullOrEmpty(tmp) == false)
            {
                condi.ID = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(tmp);
            }
            tmp = data["Hash"];
            if (string.IsNullOrEmpty(tmp) == false)
            {
                condi.Hash = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(tmp);
            }
            tmp = data["FileSize"];
            if (string.IsNullOrEmpty(tmp) == false)
            {
                condi.FileSize = HelperRoutines.DeserializeFromJSONEx<FieldCondition<long>>(tmp);
            }
            tmp = data["CreateTime"];
            if (string.IsNullOrEmpty(tmp) == false)
            {
                condi.CreateTime = HelperRoutines.DeserializeFromJSONEx<FieldCondition<DateTime>>(tmp);
            }
            tmp = data["LocalPath"];
            if (string.IsNullOrEmpty(tmp) == false)
            {
                condi.LocalPath = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(tmp);
            }
            tmp = data["RemotePath"];
            if (string.IsNullOrEmpty(tmp) == false)
            {
                condi.RemotePath = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(tmp);
            }
            tmp = data["IsDownLoad"];
            if (string.IsNullOrEmpty(tmp) == false)
            {
                condi.IsDownLoad = HelperRoutines.DeserializeFromJSONEx<FieldCondition<bool>>(tmp);
            }
            tmp = data["State"];
            if (string.IsNullOrEmpty(tmp) == false)
            {
                condi.State = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(tmp);
            }
            tmp = data["Progress"];
            if (string.IsNullOrEmpty(tmp) == false)
            {
                condi.Progress = HelperRoutines.DeserializeFromJSONEx<FieldCondition<float>>(tmp);
            }
            return condi;
        }

        /// <summary>
        /// Writes the same key names that FromNameValueCollection reads, so the two methods must be
        /// changed together when a field is added or renamed.
        /// </summary>
        public NameValueCollection ToNameValueCollection()
        {
            // Example: with only ID and State set, the result holds the base entries followed by a
            // State key and then an ID key.
            NameValueCollection data = base.ToNameValueCollectionBase();
            if (Hash != null)
            {
                data.Add("Hash", HelperRoutines.SerializeToJSONEx(Hash));
            }
            if (FileSize != null)
            {
                data.Add("FileSize", HelperRoutines.SerializeToJSONEx(FileSize));
            }
            if (CreateTime != null)
            {
                data.Add("CreateTime", HelperRoutines.SerializeToJSONEx(CreateTime));
            }
            if (LocalPath != null)
            {
                data.Add("LocalPath", HelperRoutines.SerializeToJSONEx(LocalPath));
            }
            if (RemotePath != null)
            {
                data.Add("RemotePath", HelperRoutines.SerializeToJSONEx(RemotePath));
            }
            if (IsDownLoad != null)
            {
                data.Add("IsDownLoad", HelperRoutines.SerializeToJSONEx(IsDownLoad));
            }
            if (State != null)
            {
                data.Add("State", HelperRoutines.SerializeToJSONEx(State));
            }
            if (Progress != null)
            {
                data.Add("Progress", HelperRoutines.SerializeToJSONEx(Progress));
            }
            // ID is written last although it is read first; FromNameValueCollection looks up
            // values by key, so the order does not affect parsing.
            if (ID != null)
            {
                data.Add("ID", HelperRoutines.SerializeToJSONEx(ID));
            }
            return data;
        }
    }
}
