/*
 * Manages white-list entries in RiskControl.WhiteList, where an entry is unique by its pair of
 * Type and Code rather than by Code alone. Entries are fetched and removed by ObjectId string and
 * replaced whole through Update after a check that the Id exists.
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
    public class WhiteListMaintainer : MongoDataMaintainer<WhiteList>
    {
        public WhiteListMaintainer()
            : base("RiskControl", "WhiteList") { }

        public WhiteList Get(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            return Collection.Find(Query.EQ("_id", ObjectId.Parse(id))).FirstOrDefault();
        }

        /// <summary>
        /// Both Code and Type are required. Code "A1" can exist once under WhiteList.TYPE_DEVICE
        /// and once under TYPE_ADDRESS_POSITION, but a second Device "A1" returns false.
        /// </summary>
        public bool Add(WhiteList data)
        {
            if (data == null || string.IsNullOrEmpty(data.Code) || string.IsNullOrEmpty(data.Type))
            {
                return false;
            }

            //验证Code是否重复
            if (Collection.Find(Query.And(Query.EQ("Code", data.Code), Query.EQ("Type", data.Type))).Count() > 0)
            {
                return false;
            }

            return !Collection.Insert(data).HasLastErrorMessage;
        }

        /// <summary>
        /// An empty id returns false; an id with no stored entry returns true.
        /// </summary>
        public bool Remove(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }

            if (Collection.Count(Query.EQ("_id", ObjectId.Parse(id))) == 0)
            {
                return true;
            }

            return !Collection.Remove(Query.EQ("_id", ObjectId.Parse(id))).HasLastErrorMessage;
        }

        /// <summary>
        /// Replaces by Id only and returns false when no entry with data.Id is stored.
        /// </summary>
        public bool Update(WhiteList data)
        {
            if (data == null || (data.Id == ObjectId.Empty && string.IsNullOrEmpty(data.Code)))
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
