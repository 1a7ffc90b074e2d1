/*
 * Represents one diagnostic trouble code and builds it from a JSON token, as DTCResult does when
 * scan results are parsed.
 */
using Mirorel.NoSql;
using MongoDB.Bson;

namespace Mirorel.Portals.NoSql.Diagnosis
{
    using Newtonsoft.Json.Linq;

    public class TroubleCode
    {
        /// <summary>
        /// 故障代码，如Obd的P0002
        /// </summary>
        public string Code
        {
            set;
            get;
        }

        /// <summary>
        /// 故障状态，如：当前无故障
        /// </summary>
        public string Stat
        {
            set;
            get;
        }

        /// <summary>
        /// 故障文本描述
        /// </summary>
        public string Text
        {
            set;
            get;
        }

        /// <summary>
        /// 故障等级
        /// </summary>
        public string Level
        {
            set;
            get;
        }

        /// <summary>
        /// A null token gives null. Level is read as an integer and stored as its text, so a JSON
        /// Level of 2 becomes "2". Code, Stat and Text are copied as strings.
        /// </summary>
        public static TroubleCode Parse(JToken jToken)
        {
            if (jToken == null)
                return null;

            return new TroubleCode
            {
                Code = jToken.Value<string>("Code"),
                Stat = jToken.Value<string>("Stat"),
                Text = jToken.Value<string>("Text"),
                Level = jToken.Value<int>("Level").ToString()
            };
        }
    }
}
