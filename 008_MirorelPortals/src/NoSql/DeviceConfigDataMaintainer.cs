/*
 * Stores name/value configuration entries as MongoDB documents and reads them back.
 * DeviceConfigDataMaintainer looks entries up by their "name" field, one or many at a time, and
 * adds an entry only when that name is not stored yet. DeviceConfig holds the document's ObjectId
 * next to the inherited name and value. It writes only name and value, and it rebuilds itself from
 * a stored document through a JSON round trip.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System;
using System.Collections.Generic;
using System.Linq;
using Mirorel.NoSql;

namespace Mirorel.Portals.NoSql
{
    /// <summary>
    /// 设备端配置数据管理器
    /// </summary>
    [Obsolete]
    public class DeviceConfigDataMaintainer : MongoDataMaintainer<DeviceConfig>
    {
        public DeviceConfigDataMaintainer()
            : base(NoSqlProfile.DB_DEVCONFIG_NAME, NoSqlProfile.COLLECTION_DEVCONFIG_NAME)
        {
        }

        /// <summary>
        /// Returns an empty array for a null or empty name list. Otherwise each matching document
        /// is converted in cursor order, and names with no document are simply absent from the
        /// result.
        /// </summary>
        public DeviceConfig[] GetConfigs(string[] names, bool loadParent = false)
        {
            if (names == null || names.Length == 0)
                return new DeviceConfig[0];

            var enumer = BsonCollection.Find(Query.In("name", MongoDBHelper.ToBsonValueArray(names))).GetEnumerator();
            List<DeviceConfig> cfgList = new List<DeviceConfig>();
            while (enumer.MoveNext())
            {
                cfgList.Add(DeviceConfig.FromBsonDocument(enumer.Current));
            }

            return cfgList.ToArray();
        }

        /// <summary>
        /// Yields null when no document has this name, because FromBsonDocument turns the null from
        /// FirstOrDefault into null.
        /// </summary>
        public DeviceConfig GetConfig(string name, bool loadParent = false)
        {
            return DeviceConfig.FromBsonDocument(
                BsonCollection.Find(Query.EQ("name", name))
                .FirstOrDefault());
        }

        /// <summary>
        /// 添加设备配置属性
        /// </summary>
        public bool AddConfig(DeviceConfig data)
        {
            if (data == null || string.IsNullOrEmpty(data.name))
                return false;

            var coll = BsonCollection;
            // A name that is already stored makes the add fail instead of creating a second
            // document with the same name.
            if (coll.Find(Query.EQ("name", data.name)).Count() > 0)
                return false;

            return !coll.Insert(data.ToBsonDocument()).HasLastErrorMessage;
        }
    }

    // cannot use this, use its base DataMaintainer
    [Obsolete]
    public class DeviceConfig : Property, IMongoModel
    {
        public MongoDB.Bson.ObjectId Id { get; set; }

        #region IDataModel 成员

        public override MongoDB.Bson.BsonDocument ToBsonDocument()
        {
            // only the Objectid is used as other thing is string
            return new Property() { name = name, value = value }.ToBsonDocument();
        }

        /// <summary>
        /// named with "FromBsonDocument" is convinient for reflection.
        /// </summary>
        /// <param name="bsonDoc"></param>
        /// <returns></returns>
        public static DeviceConfig FromBsonDocument(MongoDB.Bson.BsonDocument bsonDoc)
        {
            if (bsonDoc == null)
                return null;
            DeviceConfig cfg = new DeviceConfig();
            cfg.Id = bsonDoc.GetValue("_id").AsObjectId;
            // The document's JSON text shows the _id as ObjectId("..."). The two replacements turn
            // that into a plain quoted string so that Property.BuildFromJson can parse the text.
            var prop = Property.BuildFromJson(bsonDoc.ToJson().Replace("ObjectId(\"","\"").Replace("\"),","\","));
            cfg.name = prop.name;
            cfg.value = prop.value;
            return cfg;
        }

        #endregion
    }
}
