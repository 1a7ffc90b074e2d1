/*
 * Carries paging, sort order and filters on the parent and child material codes for searching
 * mapping rows, and converts them to and from a NameValueCollection. Paging travels as integers
 * and SortFields and both filters as JSON text through HelperRoutines. The two conversion methods
 * must use the same key names for a collection written by one to be read back by the other.
 */
using System.Collections.Specialized;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data.Sql.Material
{
    /// <summary>
    /// 物料父子映射表条件。
    /// </summary>
    public class mate_mapCondition:DataSearchCondition
    {
        /// <summary>
        /// 父物料编码
        /// </summary>
        public FieldCondition<string> p_mate
        {
            get;
            set;
        }

        /// <summary>
        /// 子物料编码
        /// </summary>
        public FieldCondition<string> c_mate
        {
            get;
            set;
        }

        /// <summary>
        /// 实例化类。
        /// </summary>
        /// <param name="data">名值对集合。</param>
        /// <returns>类的实例。</returns>
        public static mate_mapCondition FromNameValueCollection(NameValueCollection data)
        {
            // Starts from a new instance, so keys that are missing, empty or unparsable leave its
            // values in place; data must not be null.
            mate_mapCondition condition = new mate_mapCondition();
            int val;
            // A value such as "5" sets PageIndex to 5, while an absent key (null) or text like "x"
            // is skipped.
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
            sval = data["SortFields"];
            if (!string.IsNullOrEmpty(sval))
            {
                condition.SortFields = HelperRoutines.DeserializeFromJSONEx<SortField[]>(sval);
            }

            // p_mate and c_mate are separate JSON FieldCondition<string> values, each left null
            // when its key is empty or absent.
            sval = data["p_mate"];
            if (!string.IsNullOrEmpty(sval))
            {
                condition.p_mate = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(sval);
            }

            sval = data["c_mate"];
            if (!string.IsNullOrEmpty(sval))
            {
                condition.c_mate = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(sval);
            }

            return condition;
        }

        /// <summary>
        /// 转换为 NameValueCollection 对象。
        /// </summary>
        public NameValueCollection ToNameValueCollection()
        {
            NameValueCollection nv = new NameValueCollection();
            // Zero and negative paging values are written as "0", so -2 reads back as 0 after a
            // round trip.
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
            // Null and empty SortFields are kept apart as the texts "null" and "[]"; only a
            // non-empty array is serialized.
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

            // A null filter is omitted entirely, so reading the collection back leaves that
            // property null.
            if (this.p_mate != null)
            {
                nv.Add("p_mate", this.p_mate.SerializeToJSONEx(true));
            }

            if (this.c_mate != null)
            {
                nv.Add("c_mate", this.c_mate.SerializeToJSONEx(true));
            }
            return nv;
        }

    }
}
