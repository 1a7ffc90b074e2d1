/*
 * Holds the search filters for mt_map along with paging and sorting, and converts them from and to
 * a NameValueCollection. The two key parts are string filters and the two counts are Int32
 * filters, each carried as JSON. Reading skips absent or empty keys. Writing always emits the
 * paging and sort keys but emits filter keys only when set, so a round trip keeps unset filters
 * unset.
 */
using System;
using System.Collections.Specialized;

using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

using Mirorel.Sql;

namespace Mirorel.Portals.Data.Sql.Material
{
    public class mt_mapCondition : DataSearchCondition
    {
        public FieldCondition<String> p_mt { get; set; }
        public FieldCondition<String> c_mt { get; set; }
        /// <summary>
        /// The model's u_num and meas_num are nullable ints, but their filters use plain Int32
        /// values.
        /// </summary>
        public FieldCondition<Int32> u_num { get; set; }
        public FieldCondition<Int32> meas_num { get; set; }


        public static mt_mapCondition FromNameValueCollection(NameValueCollection data)
        {
            var rtnCond = new mt_mapCondition();

            Int32 tmpValue;
            var idxString = data["PageIndex"];
            if (!String.IsNullOrEmpty(idxString) && Int32.TryParse(idxString, out tmpValue))
                rtnCond.PageIndex = tmpValue;

            var sizeString = data["PageSize"];
            if (!String.IsNullOrEmpty(sizeString) && Int32.TryParse(sizeString, out tmpValue))
                rtnCond.PageSize = tmpValue;

            var sortString = data["SortFields"];
            if (!String.IsNullOrEmpty(sortString))
                rtnCond.SortFields = sortString.DeserializeFromJSONEx<SortField[]>();

            var p_mtString = data["p_mt"];
            if (!String.IsNullOrEmpty(p_mtString))
                rtnCond.p_mt = p_mtString.DeserializeFromJSONEx<FieldCondition<String>>();

            var c_mtString = data["c_mt"];
            if (!String.IsNullOrEmpty(c_mtString))
                rtnCond.c_mt = c_mtString.DeserializeFromJSONEx<FieldCondition<String>>();

            var u_numString = data["u_num"];
            if (!String.IsNullOrEmpty(u_numString))
                rtnCond.u_num = u_numString.DeserializeFromJSONEx<FieldCondition<Int32>>();

            var meas_numString = data["meas_num"];
            if (!String.IsNullOrEmpty(meas_numString))
                rtnCond.meas_num = meas_numString.DeserializeFromJSONEx<FieldCondition<Int32>>();

            return rtnCond;
        }

        public NameValueCollection ToNameValueCollection()
        {
            var rtnNVC = new NameValueCollection();
            // Values of zero or below are written as "0": PageSize -1 is sent as "0", and PageSize
            // 25 as "25".
            if (PageIndex <= 0)
                rtnNVC.Add("PageIndex", "0");
            else
                rtnNVC.Add("PageIndex", PageIndex.ToString());

            if (PageSize <= 0)
                rtnNVC.Add("PageSize", "0");
            else
                rtnNVC.Add("PageSize", PageSize.ToString());

            // SortFields is written in every case: null as the literal null, an empty array as [],
            // and otherwise as JSON.
            if (SortFields == null)
                rtnNVC.Add("SortFields", "null");
            else if (SortFields.Length == 0)
                rtnNVC.Add("SortFields", "[]");
            else
                rtnNVC.Add("SortFields", SortFields.SerializeToJSONEx());

            // A filter left null is omitted rather than written empty.
            if (p_mt != null)
                rtnNVC.Add("p_mt", p_mt.SerializeToJSONEx());

            if (c_mt != null)
                rtnNVC.Add("c_mt", c_mt.SerializeToJSONEx());

            if (u_num != null)
                rtnNVC.Add("u_num", u_num.SerializeToJSONEx());

            if (meas_num != null)
                rtnNVC.Add("meas_num", meas_num.SerializeToJSONEx());

            return rtnNVC;
        }
    }
}
