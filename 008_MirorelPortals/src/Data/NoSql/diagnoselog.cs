/*
 * Stores a diagnose log as a MongoDB document and lets callers read or write its properties by
 * name through reflection. The indexer forwards to GetPropertyValue and SetPropertyValue, which
 * look the name up on the diagnoselog type. An unknown name is ignored on set and yields null on
 * get. BsonIgnoreExtraElements lets documents containing fields this class lacks still
 * deserialize.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System;
using System.Reflection;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using Mirorel.NoSql;

namespace Mirorel.Portals.Data.NoSql
{
    [BsonIgnoreExtraElements]
    public class diagnoselog : diagnoselogModel,IMongoModel
    {
        public ObjectId Id { get; set; }

        #region 动态属性访问
        /// <summary>
        /// GetProperty(string) matches only public properties, case-sensitively. The value must
        /// already have the property's type, or SetValue throws.
        /// </summary>
        public void SetPropertyValue(string prop, object value)
        {
            PropertyInfo pi = SelfType.GetProperty(prop);
            if (pi != null)
            {
                pi.SetValue(this, value);
            }
        }

        public object GetPropertyValue(string prop)
        {
            PropertyInfo pi = SelfType.GetProperty(prop);
            if (pi != null)
            {
                // time comes back as local-time text in yyyy-MM-dd HH:mm:ss form; for example,
                // 02:00 UTC shows as 10:00 on a UTC+8 machine. A null time falls through to return
                // null.
                if (prop == "time")
                {
                    object timevalue = pi.GetValue(this);
                    if (timevalue != null)
                    {
                        DateTime dt = (DateTime)timevalue;
                        dt = dt.ToLocalTime();
                        return dt.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                }
                else
                {
                    return pi.GetValue(this);
                }
            }
            return null;
        }

        public object this[string prop]
        {
            get
            {
                return GetPropertyValue(prop);
            }
            set
            {
                SetPropertyValue(prop, value);
            }
        }

        /// <summary>
        /// Every lookup uses this cached typeof(diagnoselog).
        /// </summary>
        static Type SelfType = typeof(diagnoselog);
        #endregion
    }
}
