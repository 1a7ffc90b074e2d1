/*
 * Holds the paging, sort order and per-column filters for a search over material rows, and moves
 * them in and out of a NameValueCollection such as HTTP form data. FromNameValueCollection reads
 * the keys that ToNameValueCollection writes, so the two must keep the same key names. Paging
 * values travel as plain integers, while SortFields and each column filter travel as JSON text
 * handled by HelperRoutines. Filters left null are left out on output and stay null on input.
 */
using System.Collections.Specialized;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data.Sql.Material
{
    /// <summary>
    /// 物料条件。
    /// </summary>
    public class mateCondition:DataSearchCondition
    {
        /// <summary>
        /// 物料编码
        /// </summary>
        public FieldCondition<string> mate_no
        {
            // A null filter is never written by ToNameValueCollection and stays null after
            // FromNameValueCollection when its key is missing or empty; every filter property
            // below follows the same rule.
            get;
            set;
        }

        /// <summary>
        /// 型号编码
        /// </summary>
        public FieldCondition<string> mt_id
        {
            get;
            set;
        }

        /// <summary>
        /// 仓库编号
        /// </summary>
        public FieldCondition<string> repo_id
        {
            get;
            set;
        }

        /// <summary>
        /// 货架编号
        /// </summary>
        public FieldCondition<string> shelf_id
        {
            get;
            set;
        }

        /// <summary>
        /// 物料状态
        /// </summary>
        public FieldCondition<string> state
        {
            get;
            set;
        }

        /// <summary>
        /// 生产计划编号
        /// </summary>
        public FieldCondition<string> prod_sched
        {
            get;
            set;
        }

        /// <summary>
        /// 生产批次编号
        /// </summary>
        public FieldCondition<string> prod_batch
        {
            get;
            set;
        }

        /// <summary>
        /// 采购计划编号
        /// </summary>
        public FieldCondition<string> purc_sched
        {
            get;
            set;
        }

        /// <summary>
        /// 采购批次编号
        /// </summary>
        public FieldCondition<string> purc_batch
        {
            get;
            set;
        }

        /// <summary>
        /// 库存编号
        /// </summary>
        public FieldCondition<string> tp_no
        {
            get;
            set;
        }

        /// <summary>
        /// 实例化类。
        /// </summary>
        /// <param name="data">名值对集合。</param>
        /// <returns>类的实例。</returns>
        public static mateCondition FromNameValueCollection(NameValueCollection data)
        {
            // Starts from a new instance, so a key that is missing, empty or unparsable leaves
            // that property at the value the new instance already has. data must not be null,
            // since every step indexes it.
            mateCondition condition = new mateCondition();
            int val;
            // NameValueCollection returns null for an absent key, and int.TryParse rejects text
            // such as "abc" or "1.5", so only whole numbers like "3" are applied; zero and
            // negative numbers are taken as given.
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
            // SortFields arrives as a JSON array of SortField; the text "null", which
            // ToNameValueCollection writes for a null array, is not empty and so is passed to the
            // deserializer too.
            sval = data["SortFields"];
            if (!string.IsNullOrEmpty(sval))
            {
                condition.SortFields = HelperRoutines.DeserializeFromJSONEx<SortField[]>(sval);
            }

            // Each column filter is a JSON-encoded FieldCondition<string> under the key named like
            // the property; nothing here catches a failure from DeserializeFromJSONEx on malformed
            // text.
            sval = data["mate_no"];
            if (!string.IsNullOrEmpty(sval))
            {
                condition.mate_no = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(sval);
            }

            sval = data["mt_id"];
            if (!string.IsNullOrEmpty(sval))
            {
                condition.mt_id = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(sval);
            }

            sval = data["repo_id"];
            if (!string.IsNullOrEmpty(sval))
            {
                condition.repo_id = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(sval);
            }

            sval = data["shelf_id"];
            if (!string.IsNullOrEmpty(sval))
            {
                condition.shelf_id = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(sval);
            }

            sval = data["state"];
            if (!string.IsNullOrEmpty(sval))
            {
                condition.state = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(sval);
            }

            sval = data["prod_sched"];
            if (!string.IsNullOrEmpty(sval))
            {
                condition.prod_sched = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(sval);
            }

            sval = data["prod_batch"];
            if (!string.IsNullOrEmpty(sval))
            {
                condition.prod_batch = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(sval);
            }

            sval = data["purc_sched"];
            if (!string.IsNullOrEmpty(sval))
            {
                condition.purc_sched = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(sval);
            }

            sval = data["purc_batch"];
            if (!string.IsNullOrEmpty(sval))
            {
                condition.purc_batch = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(sval);
            }

            sval = data["tp_no"];
            if (!string.IsNullOrEmpty(sval))
            {
                condition.tp_no = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(sval);
            }

            return condition;
        }

        /// <summary>
        /// 转换为 NameValueCollection 对象。
        /// </summary>
        public NameValueCollection ToNameValueCollection()
        {
            // Writes the paging and sort keys on every call, then one key per non-null column
            // filter, so the result can be fed back to FromNameValueCollection.
            NameValueCollection nv = new NameValueCollection();
            // Non-positive paging values are normalized: a PageIndex of -3 is written as "0", so
            // after a round trip it reads back as 0 rather than -3.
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
            // Three encodings keep null and empty apart in the text: a null array becomes "null",
            // an empty one "[]", and anything else is serialized to JSON.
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

            // A null filter adds no key at all rather than a "null" value, so the reading side
            // finds the key absent and leaves the property null.
            if (this.mate_no != null)
            {
                nv.Add("mate_no", this.mate_no.SerializeToJSONEx(true));
            }

            if (this.mt_id != null)
            {
                nv.Add("mt_id", this.mt_id.SerializeToJSONEx(true));
            }

            if (this.repo_id != null)
            {
                nv.Add("repo_id", this.repo_id.SerializeToJSONEx(true));
            }

            if (this.shelf_id != null)
            {
                nv.Add("shelf_id", this.shelf_id.SerializeToJSONEx(true));
            }

            if (this.state != null)
            {
                nv.Add("state", this.state.SerializeToJSONEx(true));
            }

            if (this.prod_sched != null)
            {
                nv.Add("prod_sched", this.prod_sched.SerializeToJSONEx(true));
            }

            if (this.prod_batch != null)
            {
                nv.Add("prod_batch", this.prod_batch.SerializeToJSONEx(true));
            }

            if (this.purc_sched != null)
            {
                nv.Add("purc_sched", this.purc_sched.SerializeToJSONEx(true));
            }

            if (this.purc_batch != null)
            {
                nv.Add("purc_batch", this.purc_batch.SerializeToJSONEx(true));
            }

            if (this.tp_no != null)
            {
                nv.Add("tp_no", this.tp_no.SerializeToJSONEx(true));
            }
            // Every key is added once to a new collection, so no key holds more than one value.
            return nv;
        }

    }
}
