/*
 * A profile stored in MongoDB with an id, serial number, group names and extra configurations. It
 * is rebuilt from a request's "parameters" JSON, with the Id entry cut out before deserializing.
 */
using System;
using Mirorel.NoSql;
using MongoDB.Bson;
using Mirorel.Enterprise;
using System.Collections.Specialized;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.NoSql
{
    public class Profile : Config, IMongoModel
    {
        public ObjectId Id { get; set; }

        /// <summary>
        /// serial number
        /// </summary>
        public string SerialNo { get; set; }

        public string[] Groups { get; set; }

        public Config[] ExtraConfigs { get; set; }

        public static Profile FromNameValueCollection(NameValueCollection data)
        {
            var json = data["parameters"];
            if (!string.IsNullOrEmpty(json))
            {
                #region 2015-12-03
                //为了解决Release模式下json串解析出错，当profile有ExtraConfigs和ProductRange参数的时候会出现问题
                //进过对第三方库分析，解析Id为的时候会将含有父类ExtraConfigs值赋为null,此处解决方案，在html端中去得_id的值，显式的传到后台来解决
                int idIndex = json.IndexOf("\"Id\":");
                // Without an "Id" key, the text is deserialized unchanged.
                if (idIndex < 0)
                    return HelperRoutines.DeserializeFromJSONEx<Profile>(json);
                // The key and its value up to the next comma are cut out, so
                // {"Id":"a1","Name":"p"} becomes {"Name":"p"}.
                int commaIndex = json.IndexOf(',', idIndex);
                // With Id last no comma follows it, so the object is closed after the key before it.
                return HelperRoutines.DeserializeFromJSONEx<Profile>(json.Substring(0, idIndex) + (commaIndex < 0 ? "}" : json.Substring(commaIndex + 1)));
                #endregion
            }
            // A missing or empty parameters entry yields null.
            return null;
        }
    }
}
