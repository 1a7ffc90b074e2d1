/*
 * Search filter for diagnose log queries, with one optional FieldCondition for each filterable
 * diagnoselogModel field, plus paging and sorting inherited from DataSearchCondition. It covers
 * fewer fields than the model: reportId, content, md5, size, diag_path, country, province, city
 * and district have no condition. Conditions use the underlying value types of the model's
 * nullable fields.
 */
using System;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data.NoSql
{
    public class diagnoselogCondition : DataSearchCondition
    {
        public FieldCondition<string> sno { get; set; }

        public FieldCondition<string> rep_guid { get; set; }

        public FieldCondition<string> category { get; set; }

        public FieldCondition<string> vin { get; set; }

        public FieldCondition<string> vehicle { get; set; }

        public FieldCondition<string> packagename { get; set; }

        /// <summary>
        /// A non-nullable DateTime here, against the model's DateTime?; duration and vehSysId are
        /// unwrapped the same way, to int and long.
        /// </summary>
        public FieldCondition<DateTime> time { get; set; }

        public FieldCondition<int> duration { get; set; }

        public FieldCondition<string> state { get; set; }

        public FieldCondition<string> trace_file { get; set; }

        public FieldCondition<string> att_file1 { get; set; }

        public FieldCondition<string> att_file2 { get; set; }

        public FieldCondition<string> att_file3 { get; set; }

        public FieldCondition<string> remarks { get; set; }

        public FieldCondition<string> pack_id { get; set; }

        public FieldCondition<string> pack_ver { get; set; }

        public FieldCondition<string> app_ver { get; set; }

        public FieldCondition<string> ui_ver { get; set; }

        public FieldCondition<string> model { get; set; }

        public FieldCondition<string> bill_order { get; set; }

        public FieldCondition<string> cust_name { get; set; }

        public FieldCondition<string> cust_email { get; set; }

        public FieldCondition<string> cust_tel { get; set; }

        public FieldCondition<string> cust_addr { get; set; }

        public FieldCondition<long> vehSysId { get; set; }
    }
}
