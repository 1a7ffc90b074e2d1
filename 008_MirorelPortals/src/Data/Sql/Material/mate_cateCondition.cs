/*
 * Carries paging, sort order and filters on mc_id, mc_name and lvl for searching material category
 * rows, and converts them to and from a NameValueCollection. Paging is sent as integers, while
 * SortFields and each filter are JSON text read and written through HelperRoutines. The reader and
 * writer share the same key names, so renaming a key in one method without the other breaks the
 * round trip.
 */
using System.Collections.Specialized;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data.Sql.Material
{
    /// <summary>
    /// 物料类别条件。
    /// </summary>
    public class mate_cateCondition:DataSearchCondition
    {
        /// <summary>
        /// 类别名
        /// </summary>
        public FieldCondition<string> mc_id
        {
            get;
            set;
        }

        /// <summary>
        /// 类别名称
        /// </summary>
        public FieldCondition<string> mc_name
        {
            get;
            set;
        }

        /// <summary>
        /// 级别
        /// </summary>
        public FieldCondition<string> lvl
        {
            get;
            set;
        }

        /// <summary>
        /// 实例化类。
        /// </summary>
        /// <param name="data">名值对集合。</param>
        /// <returns>类的实例。</returns>
        public static mate_cateCondition FromNameValueCollection(NameValueCollection data)
        {
            // Properties whose key is missing, empty or fails to parse keep the value of this new
            // instance; data must not be null.
            mate_cateCondition condition = new mate_cateCondition();
            int val;
            // Only text that int.TryParse accepts is applied: "2" sets PageIndex to 2, while "" or
            // "two" leaves it unchanged.
            string sval = data["PageIndex"];
            if (!string.IsNullOrEmpty(sval) && int.TryParse(sval, out val))
            {
                condition.PageIndex = val;
            }
            sval = data["PageSize"];
            if (!string.IsNullOrEmpty(sval) && int.TryParse(sval, out val))
            {
                condition.PageSize = val;
            }
            // Any non-empty text, including "null" and "[]" as written by ToNameValueCollection,
            // goes to the JSON deserializer.
            sval = data["SortFields"];
            if (!string.IsNullOrEmpty(sval))
            {
                condition.SortFields = HelperRoutines.DeserializeFromJSONEx<SortField[]>(sval);
            }

            // Each filter is a JSON-encoded FieldCondition<string>; an empty value means no filter
            // and the property stays null.
            sval = data["mc_id"];
            if (!string.IsNullOrEmpty(sval))
            {
                condition.mc_id = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(sval);
            }

            sval = data["mc_name"];
            if (!string.IsNullOrEmpty(sval))
            {
                condition.mc_name = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(sval);
            }

            sval = data["lvl"];
            if (!string.IsNullOrEmpty(sval))
            {
                condition.lvl = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(sval);
            }

            return condition;
        }

        /// <summary>
        /// 转换为 NameValueCollection 对象。
        /// </summary>
        public NameValueCollection ToNameValueCollection()
        {
            NameValueCollection nv = new NameValueCollection();
            // PageIndex and PageSize of zero or below are both written as "0", so a value like -1
            // does not survive a round trip.
            if (PageIndex <= 0)
            {
                nv.Add("PageIndex", "0");
            }
            else
            {
                nv.Add("PageIndex", this.PageIndex.ToString());
            }
            if (PageSize <= 0)
            {
                nv.Add("PageSize", "0");
            }
            else
            {
                nv.Add("PageSize", this.PageSize.ToString());
            }
            // A null SortFields is written as the text "null" and an empty array as "[]", so the
            // two cases stay distinct.
            if (SortFields == null)
            {
                nv.Add("SortFields", "null");
            }
            else if (SortFields.Length == 0)
            {
                nv.Add("SortFields", "[]");
            }
            else
            {
                nv.Add("SortFields", this.SortFields.SerializeToJSONEx(true));
            }

            // Null filters are skipped rather than written, keeping the collection to the filters
            // actually set.
            if (this.mc_id != null)
            {
                nv.Add("mc_id", this.mc_id.SerializeToJSONEx(true));
            }

            if (this.mc_name != null)
            {
                nv.Add("mc_name", this.mc_name.SerializeToJSONEx(true));
            }

            if (this.lvl != null)
            {
                nv.Add("lvl", this.lvl.SerializeToJSONEx(true));
            }
            return nv;
        }

    }
}
