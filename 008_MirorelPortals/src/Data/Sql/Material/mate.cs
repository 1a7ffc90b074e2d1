/*
 * Maps one row of the mate table, keyed by mate_no, to a serializable model whose columns are all
 * strings. An instance comes from a DataRow through the explicit cast, or from a request's JSON
 * through FromHttpJSON and FromHttpJSONArray. CanInsert, CanUpdate and CanDelete share one check:
 * both mt_id and mate_no must be non-empty.
 */
namespace Mirorel.Portals.Data.Sql.Material
{
    using System;
    using System.Collections.Specialized;
    using System.Data;
    using Mirorel.Enterprise;
    using Mirorel.Enterprise.Data;

    [Serializable]
    [ModelAttribute(Keys = "mate_no", TableName = TableName)]
    public class mate : MySqlModel<mate>
    {
        /// <summary>
        /// new hides the TableName inherited from MySqlModel, and the ModelAttribute above reads
        /// this constant, so the table name is set in this one place.
        /// </summary>
        public new const string TableName = "mate";

        /// <summary>
        /// 物料编号
        /// </summary>
        public string mate_no { get; set; }

        /// <summary>
        /// 物料型号
        /// </summary>
        public string mt_id { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public string repo_id { get; set; }

        /// <summary>
        /// 货架ID
        /// </summary>
        public string shelf_id { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public string state { get; set; }

        /// <summary>
        /// 生产计划ID
        /// </summary>
        public string prod_sched { get; set; }

        /// <summary>
        /// 生产批次
        /// </summary>
        public string prod_batch { get; set; }

        /// <summary>
        /// 采购计划ID
        /// </summary>
        public string purc_sched { get; set; }

        /// <summary>
        /// 采购批次
        /// </summary>
        public string purc_batch { get; set; }

        /// <summary>
        /// 盘点单号
        /// </summary>
        public string tp_no { get; set; }
        /// <summary>
        /// Explicit cast from a DataRow; the ToMySqlModel extension does the column-to-property
        /// mapping.
        /// </summary>
        public static explicit operator mate(DataRow row)
        {
            return row.ToMySqlModel<mate>();
        }

        public override bool CanInsert()
        {
            return !string.IsNullOrEmpty(mt_id) && !string.IsNullOrEmpty(mate_no);
        }

        /// <summary>
        /// Update and delete reuse the insert rule, so a row with an empty mt_id is refused even
        /// though mate_no alone is the key.
        /// </summary>
        public override bool CanUpdate()
        {
            return CanInsert();
        }

        public override bool CanDelete()
        {
            return CanInsert();
        }

        /// <summary>
        /// Reads the JSON text from the entry named parameters; a missing or empty entry gives null
        /// rather than an empty object, so callers must check for null.
        /// </summary>
        public new static mate FromHttpJSON(NameValueCollection parameters)
        {
            var jsonstr = parameters["parameters"];
            if (string.IsNullOrEmpty(jsonstr))
            {
                return null;
            }
            return jsonstr.DeserializeFromJSONEx<Mirorel.Portals.Data.Sql.Material.mate>();
        }
        /// <summary>
        /// Same as FromHttpJSON but expects a JSON array; an absent or empty entry yields null, not
        /// an empty array.
        /// </summary>
        public new static mate[] FromHttpJSONArray(NameValueCollection parameters)
        {
            var jsonstr = parameters["parameters"];
            if (string.IsNullOrEmpty(jsonstr))
            {
                return null;
            }
            return jsonstr.DeserializeFromJSONEx<mate[]>();
        }
    }
}
