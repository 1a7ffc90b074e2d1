namespace Mirorel.Portals.Data
    {
    using System;

    /// <summary>
    /// 数据区限制条件
    /// </summary>
    public class zone_limit
        {
        /// <summary>
        /// 规则ID
        /// </summary>
        public string rule_id { get; set; }
        /// <summary>
        /// from条件 - sn
        /// </summary>
        public string from_sn { get; set; }
        /// <summary>
        /// to条件 - sn
        /// </summary>
        public string to_sn { get; set; }
        /// <summary>
        /// sn运算
        /// </summary>
        public string sn_expr { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public string cre_uid { get; set; }
        /// <summary>
        /// 创建人姓名
        /// </summary>
        public string cre_name { get; set; }
        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime? cre_dt { get; set; }
        /// <summary>
        /// Stored as a string, not a date. No format is enforced here.
        /// </summary>
        public string due { get; set; }
        /// <summary>
        /// 数据区id
        /// </summary>
        public string zone_id { get; set; }
        /// <summary>
        /// Nullable, so a null value is distinct from false. Each reader decides what an unset
        /// value means.
        /// </summary>
        public bool? open { get; set; }
        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime? dt_from { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime? dt_to { get; set; }
        /// <summary>
        /// 是否启用
        /// </summary>
        public bool? enable { get; set; }
        }
    }
