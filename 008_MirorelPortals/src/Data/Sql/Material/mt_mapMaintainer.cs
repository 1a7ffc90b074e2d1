/*
 * Stores and queries mt_map rows through the DataMaintainer base, using the accessor named at
 * construction. Add refuses a row whose composite key already exists, and AddRange refuses the
 * whole batch if any row's key exists. Update and delete delegate straight to the base. Search
 * returns null when nothing matches.
 */
using System;
using System.Linq;

using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data.Sql.Material
{
    /// <summary>
    /// The mt_map Maintainer
    /// </summary>
    internal class mt_mapMaintainer : DataMaintainer, Imt_mapMaintainer
    {
        #region Construct

        public mt_mapMaintainer(String accesserName)
            : base(accesserName)
        { }

        #endregion

        public Boolean Add(mt_map data)
        {
            var sqlRecord = GetRecords<mt_map>(row => (mt_map)row,
                ModelAttribute.GetInstanceOf(typeof(mt_map)).TableName,
                data.ToKeysConditionExpr()).FirstOrDefault();
            if (sqlRecord != null)
            {
                return false;
            }
            return Add<mt_map>(data);
        }

        public Boolean AddRange(mt_map[] data)
        {
            // Filtering p_mt and c_mt with separate InRange lists also matches mixed pairs, so
            // Total is only a first pass. For the batch (A,X),(B,Y), a stored row (A,Y) gives
            // Total 1.
            var pagedCondition = new mt_mapCondition()
            {
                PageIndex = 1,
                PageSize = 1,
                p_mt = new FieldCondition<String>()
                {
                    ComparePattern = Mirorel.Enterprise.ComparePatterns.InRange,
                    Field = "p_mt",
                    Values = data.Select(d => d.p_mt).ToArray()
                },
                c_mt = new FieldCondition<String>()
                {
                    ComparePattern = Mirorel.Enterprise.ComparePatterns.InRange,
                    Field = "c_mt",
                    Values = data.Select(d => d.c_mt).ToArray()
                }
            };
            Search(pagedCondition);
            // The per-row key lookups run only when the first pass found something, one query per
            // row, and they decide the result. In the example neither (A,X) nor (B,Y) exists, so
            // the batch is inserted.
            if (pagedCondition.Total > 0 && data.Any(d => GetRecords<mt_map>(row => (mt_map)row,
                ModelAttribute.GetInstanceOf(typeof(mt_map)).TableName,
                d.ToKeysConditionExpr()).FirstOrDefault() != null))
            {
                return false;
            }
            return AddRange<mt_map>(data);
        }

        public Boolean Delete(mt_map data)
        {
            return Delete<mt_map>(data);
        }

        public Boolean Update(mt_map data)
        {
            return Update<mt_map>(data);
        }

        public mt_map[] Search(DataSearchCondition condition)
        {
            var tmpList = GetRecords<mt_map>(
                row => (mt_map)row,
                ModelAttribute.GetInstanceOf(typeof(mt_map)).TableName,
                condition);
            if (tmpList == null || tmpList.Count == 0) return null;

            return tmpList.ToArray();
        }
    }
}
