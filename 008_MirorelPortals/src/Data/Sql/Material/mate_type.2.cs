/*
 * Describes one row of the mate_type table as a MySQL model, together with its edit rules and
 * factories. The ModelAttribute names mt_id as the key and gives the table name, which the
 * maintainer reads when it queries. A DataRow converts into the model through the explicit
 * operator, and request JSON under the "parameters" key converts into one model or an array.
 * CanInsert, CanUpdate and CanDelete share one rule: mt_id must be present.
 */
using System;
using System.Data;
using System.Collections.Specialized;
using System.ComponentModel.DataAnnotations;

using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

using Mirorel.Sql;


namespace Mirorel.Portals.Data.Sql.Material
{
    [Serializable]
    [ModelAttribute(Keys = "mt_id", TableName = "mate_type")]
    public partial class mate_type : Mirorel.Enterprise.Data.MySqlModel<mate_type>
    {
        /// <summary>
        /// Repeats as a constant the table name given in ModelAttribute; nothing ties the two
        /// together, so a rename must change both.
        /// </summary>
        public const String TableName = "mate_type";

        public System.String mt_id { get; set; }
        public System.String mt_name { get; set; }
        public System.String mt_cate { get; set; }
        /// <summary>
        /// The DataType annotation marks build_date as a date-time for display and editing; it does
        /// not change storage.
        /// </summary>
        [System.ComponentModel.DataAnnotations.DataType(System.ComponentModel.DataAnnotations.DataType.DateTime)]
        public System.Nullable<System.DateTime> build_date { get; set; }
        /// <summary>
        /// 尺寸
        /// </summary>
        public System.String size { get; set; }
        public System.String weight { get; set; }
        public System.String consumption { get; set; }
        public System.String manufact { get; set; }
        public System.String spec { get; set; }
        public System.String unit { get; set; }
        public System.String meas_unit { get; set; }
        public System.Nullable<int> fix_man { get; set; }
        [System.ComponentModel.DataAnnotations.DataType(System.ComponentModel.DataAnnotations.DataType.DateTime)]
        public System.Nullable<System.DateTime> fix_start_date { get; set; }
        /// <summary>
        /// MultilineText tells UI templates to render solution as a multi-line text box.
        /// </summary>
        [System.ComponentModel.DataAnnotations.DataType(System.ComponentModel.DataAnnotations.DataType.MultilineText)]
        public System.String solution { get; set; }
        [System.ComponentModel.DataAnnotations.DataType(System.ComponentModel.DataAnnotations.DataType.DateTime)]
        public System.Nullable<System.DateTime> fix_end_date { get; set; }
        [System.ComponentModel.DataAnnotations.DataType(System.ComponentModel.DataAnnotations.DataType.MultilineText)]
        public System.String remarks { get; set; }
        [System.ComponentModel.DataAnnotations.DataType(System.ComponentModel.DataAnnotations.DataType.MultilineText)]
        public System.String ext_params { get; set; }

        /// <summary>
        /// 主表显示列名，用于指示该表对处UI显示内容
        /// </summary>
        public override String ShowColumn
        {
            get
            {
                // mt_name, not the key mt_id, is the column shown when a row is presented in the
                // UI.
                return "mt_name";
            }
        }

        #region BlackOrWhiteList

        /// <summary>
        /// Change the explicit operator row convert into this Model.
        /// </summary>
        public static explicit operator mate_type(DataRow row) { return row.ToMySqlModel<mate_type>(); }

        public override Boolean CanInsert()
        {
            // A null or empty mt_id blocks insert, and through the two methods below it also
            // blocks update and delete.
            return !String.IsNullOrEmpty(mt_id);
        }
        public override Boolean CanUpdate()
        {
            return CanInsert();
        }
        public override Boolean CanDelete()
        {
            return CanInsert();
        }

        #endregion

        #region HttpJSON

        /// <summary>
        /// 从网络参数创建对象
        /// </summary>
        /// <param name="parameters">网络提交的参数集</param>
        public static mate_type FromHttpJSON(NameValueCollection parameters)
        {
            var pString = parameters["parameters"];
            // Returns null rather than a model when the "parameters" key is missing or empty.
            if (String.IsNullOrEmpty(pString)) return null;

            return pString.DeserializeFromJSONEx<mate_type>();
        }

        public static mate_type[] FromHttpJSONArray(NameValueCollection parameters)
        {
            var pString = parameters["parameters"];
            if (String.IsNullOrEmpty(pString)) return null;

            return pString.DeserializeFromJSONEx<mate_type[]>();
        }



        #endregion
    }
}
