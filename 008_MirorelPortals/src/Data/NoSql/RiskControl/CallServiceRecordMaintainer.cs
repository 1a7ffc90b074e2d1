/*
 * Holds three maintainers for the RiskControl database, one per collection: city call records,
 * common call records and control configs. Each passes its database and collection names to the
 * MongoDataMaintainer base and works through the inherited Collection. Here call records are
 * batch-inserted or removed by id, while configs are read, upserted and replaced using Type as the
 * key. A bool true means the driver's write result carried no error message.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System;
using System.Collections.Generic;
using System.Linq;
using Mirorel.NoSql;

namespace Mirorel.Portals.Data.NoSql.RiskControl
{
    /// <summary>
    /// 城市请求服务记录
    /// </summary>
    public class LocationCallServiceRecordMaintainer : MongoDataMaintainer<LocationCallServiceRecord>
    {
        public LocationCallServiceRecordMaintainer()
            : base("RiskControl", "LocationCallServiceRecord") { }

        /// <summary>
        /// An empty id counts as nothing to remove and returns true, and so does an id with no
        /// stored document. A non-empty string that is not a valid ObjectId makes ObjectId.Parse
        /// throw.
        /// </summary>
        public bool Remove(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return true;
            }

            if (Collection.Count(Query.EQ("_id", ObjectId.Parse(id))) == 0)
            {
                return true;
            }

            return !Collection.Remove(Query.EQ("_id", ObjectId.Parse(id))).HasLastErrorMessage;
        }

        /// <summary>
        /// The insert result is not inspected, so true comes back whenever InsertBatch returns
        /// without throwing.
        /// </summary>
        public bool Add(IEnumerable<LocationCallServiceRecord> datas)
        {
            Collection.InsertBatch(datas);

            return true;
        }
    }

    /// <summary>
    /// 公共请求服务记录
    /// </summary>
    public class CallServiceRecordMaintainer : MongoDataMaintainer<CallServiceRecord>
    {
        public CallServiceRecordMaintainer()
            : base("RiskControl", "CallServiceRecord") { }

        /// <summary>
        /// Same rules as the city record Remove: an empty id or an unknown id both return true.
        /// </summary>
        public bool Remove(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return true;
            }

            if (Collection.Count(Query.EQ("_id", ObjectId.Parse(id))) == 0)
            {
                return true;
            }

            return !Collection.Remove(Query.EQ("_id", ObjectId.Parse(id))).HasLastErrorMessage;
        }

        public bool Add(IEnumerable<CallServiceRecord> datas)
        {
            Collection.InsertBatch(datas);

            return true;
        }
    }

    /// <summary>
    /// 控制配置
    /// </summary>
    public class ControlConfigMaintainer : MongoDataMaintainer<ControlConfig>
    {
        public ControlConfigMaintainer()
            : base("RiskControl", "ControlConfig") { }

        /// <summary>
        /// Looks up a config by its Type key, for example
        /// ControlConfig.TYPE_EARLY_WARNING_NOTIFICATION. Returns null for an empty type or when
        /// none is stored, and the first match if several share the Type.
        /// </summary>
        public ControlConfig Get(string type)
        {
            if (string.IsNullOrEmpty(type))
            {
                return null;
            }

            return Collection.Find(Query.EQ("Type", type)).FirstOrDefault();
        }

        /// <summary>
        /// Type acts as the key, so two calls with Type "EarlyWarningAddress" leave one document:
        /// the second call finds the first and replaces it.
        /// </summary>
        public bool AddOrUpdate(ControlConfig data)
        {
            if (data == null || string.IsNullOrEmpty(data.Type))
            {
                return false;
            }

            //验证Type是否重复
            var config = Collection.Find(Query.EQ("Type", data.Type)).FirstOrDefault();
            if (config != null)
            {
                //若存在则更新
                data.CreationTime = config.CreationTime;
                data.Creator = config.Creator;
                data.Id = config.Id;

                return !Collection.Save(data).HasLastErrorMessage;
            }

            // No config with this Type exists yet, so the document is inserted as given.
            return !Collection.Insert(data).HasLastErrorMessage;
        }

        public bool Remove(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return true;
            }

            if (Collection.Count(Query.EQ("_id", ObjectId.Parse(id))) == 0)
            {
                return true;
            }

            return !Collection.Remove(Query.EQ("_id", ObjectId.Parse(id))).HasLastErrorMessage;
        }

        /// <summary>
        /// Replaces a config by Id only and returns false unless a document with data.Id is already
        /// stored, so this method never creates one. Type is not used to find the target.
        /// </summary>
        public bool Update(ControlConfig data)
        {
            if (data == null || (data.Id == ObjectId.Empty && string.IsNullOrEmpty(data.Type)))
            {
                return false;
            }

            if (Collection.Count(Query.EQ("_id", data.Id)) == 0)
            {
                return false;
            }

            return !Collection.Save(data).HasLastErrorMessage;
        }
    }
}
