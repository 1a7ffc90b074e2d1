/*
 * Carries the filters, paging and sorting for a mate_type search and moves them to and from a
 * NameValueCollection. FromNameValueCollection parses paging integers, a JSON SortField array and
 * one JSON FieldCondition per filter key. ToNameValueCollection writes the same keys back, with
 * normalised paging values and only the filters that are set. Nine of the model's columns can be
 * filtered here; mt_name, build_date, consumption, fix_man, the fix dates, solution and ext_params
 * cannot.
 */
using System;
using System.Collections.Specialized;

using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

using Mirorel.Sql;

namespace Mirorel.Portals.Data.Sql.Material
{
    public class mate_typeCondition : DataSearchCondition
    {
        public FieldCondition<String> mt_id { get; set; }
        public FieldCondition<String> mt_cate { get; set; }
        public FieldCondition<String> size { get; set; }
        public FieldCondition<String> weight { get; set; }
        public FieldCondition<String> manufact { get; set; }
        public FieldCondition<String> spec { get; set; }
        public FieldCondition<String> unit { get; set; }
        public FieldCondition<String> meas_unit { get; set; }
        public FieldCondition<String> remarks { get; set; }


        /// <summary>
        /// Because the method is static, it is reached only as
        /// mate_typeCondition.FromNameValueCollection; a call made through DataSearchCondition gets
        /// the base method instead.
        /// </summary>
        public static mate_typeCondition FromNameValueCollection(NameValueCollection data)
        {
            var rtnCond = new mate_typeCondition();

            Int32 tmpValue;
            var idxString = data["PageIndex"];
            // TryParse guards against non-numeric text: PageIndex "abc" leaves the value
            // unchanged, while "4" sets 4.
            if (!String.IsNullOrEmpty(idxString) && Int32.TryParse(idxString, out tmpValue))
                rtnCond.PageIndex = tmpValue;

            var sizeString = data["PageSize"];
            if (!String.IsNullOrEmpty(sizeString) && Int32.TryParse(sizeString, out tmpValue))
                rtnCond.PageSize = tmpValue;

            var sortString = data["SortFields"];
            if (!String.IsNullOrEmpty(sortString))
                rtnCond.SortFields = sortString.DeserializeFromJSONEx<SortField[]>();

            var mt_idString = data["mt_id"];
            if (!String.IsNullOrEmpty(mt_idString))
                rtnCond.mt_id = mt_idString.DeserializeFromJSONEx<FieldCondition<String>>();

            var mt_cateString = data["mt_cate"];
            if (!String.IsNullOrEmpty(mt_cateString))
                rtnCond.mt_cate = mt_cateString.DeserializeFromJSONEx<FieldCondition<String>>();

            // sizeString already holds the PageSize text, so the size column's filter is read into
            // sizeString1. Mixing the two would put a page size into the filter.
            var sizeString1 = data["size"];
            if (!String.IsNullOrEmpty(sizeString1))
                rtnCond.size = sizeString1.DeserializeFromJSONEx<FieldCondition<String>>();

            var weightString = data["weight"];
            if (!String.IsNullOrEmpty(weightString))
                rtnCond.weight = weightString.DeserializeFromJSONEx<FieldCondition<String>>();

            var manufactString = data["manufact"];
            if (!String.IsNullOrEmpty(manufactString))
                rtnCond.manufact = manufactString.DeserializeFromJSONEx<FieldCondition<String>>();

            var specString = data["spec"];
            if (!String.IsNullOrEmpty(specString))
                rtnCond.spec = specString.DeserializeFromJSONEx<FieldCondition<String>>();

            var unitString = data["unit"];
            if (!String.IsNullOrEmpty(unitString))
                rtnCond.unit = unitString.DeserializeFromJSONEx<FieldCondition<String>>();

            var meas_unitString = data["meas_unit"];
            if (!String.IsNullOrEmpty(meas_unitString))
                rtnCond.meas_unit = meas_unitString.DeserializeFromJSONEx<FieldCondition<String>>();

            var remarksString = data["remarks"];
            if (!String.IsNullOrEmpty(remarksString))
                rtnCond.remarks = remarksString.DeserializeFromJSONEx<FieldCondition<String>>();

            return rtnCond;
        }

        public NameValueCollection ToNameValueCollection()
        {
            var rtnNVC = new NameValueCollection();
            // Any PageIndex of zero or below is written as "0": -2 becomes "0", and 3 becomes "3".
            if (PageIndex <= 0)
                rtnNVC.Add("PageIndex", "0");
            else
                rtnNVC.Add("PageIndex", PageIndex.ToString());

            if (PageSize <= 0)
                rtnNVC.Add("PageSize", "0");
            else
                rtnNVC.Add("PageSize", PageSize.ToString());

            // Three cases keep the sort state distinct in text. Null becomes the literal null, an
            // empty array becomes [], and anything else is serialized as JSON.
            if (SortFields == null)
                rtnNVC.Add("SortFields", "null");
            else if (SortFields.Length == 0)
                rtnNVC.Add("SortFields", "[]");
            else
                rtnNVC.Add("SortFields", SortFields.SerializeToJSONEx());

            // Unset filters are left out entirely, so reading the result back with
            // FromNameValueCollection leaves them unset again.
            if (mt_id != null)
                rtnNVC.Add("mt_id", mt_id.SerializeToJSONEx());

            if (mt_cate != null)
                rtnNVC.Add("mt_cate", mt_cate.SerializeToJSONEx());

            if (size != null)
                rtnNVC.Add("size", size.SerializeToJSONEx());

            if (weight != null)
                rtnNVC.Add("weight", weight.SerializeToJSONEx());

            if (manufact != null)
                rtnNVC.Add("manufact", manufact.SerializeToJSONEx());

            if (spec != null)
                rtnNVC.Add("spec", spec.SerializeToJSONEx());

            if (unit != null)
                rtnNVC.Add("unit", unit.SerializeToJSONEx());

            if (meas_unit != null)
                rtnNVC.Add("meas_unit", meas_unit.SerializeToJSONEx());

            if (remarks != null)
                rtnNVC.Add("remarks", remarks.SerializeToJSONEx());

            return rtnNVC;
        }
    }
}
