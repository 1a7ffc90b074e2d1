/*
 * Inserts, deletes, updates and searches mate_type rows on top of the DataMaintainer base, using
 * the data accessor named at construction. Both insert paths look for existing rows first and
 * return false instead of inserting when they find one. Update and delete go straight to the base.
 * Search returns null, not an empty array, when nothing matches.
 */
using System;
using System.Linq;

using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data.Sql.Material
{
    /// <summary>
    /// The mate_type Maintainer
    /// </summary>
    internal class mate_typeMaintainer : DataMaintainer, Imate_typeMaintainer
    {
        #region Construct

        public mate_typeMaintainer(String accesserName)
            : base(accesserName)
        { }

        #endregion

        public Boolean Add(mate_type data)
        {
            // The explicit DataRow operator on mate_type serves as the row converter, and the
            // table name comes from its ModelAttribute.
            var sqlRecord = GetRecords<mate_type>(row => (mate_type)row,
                ModelAttribute.GetInstanceOf(typeof(mate_type)).TableName,
                data.ToKeysConditionExpr()).FirstOrDefault();
            if (sqlRecord != null)
            {
                return false;
            }
            return Add<mate_type>(data);
        }

        public Boolean AddRange(mate_type[] data)
        {
            // A single one-row page is enough, because only Total, read back from the condition
            // after Search, decides the outcome. For example, ids A and B with A already stored
            // give Total 1 and reject the whole batch.
            var pagedCondition = new mate_typeCondition()
            {
                PageIndex = 1,
                PageSize = 1,
                mt_id = new FieldCondition<String>()
                {
                    ComparePattern = Mirorel.Enterprise.ComparePatterns.InRange,
                    Field = "mt_id",
                    Values = data.Select(d => d.mt_id).ToArray()
                }
            };
            Search(pagedCondition);
            if (pagedCondition.Total > 0)
            {
                return false;
            }
            return AddRange<mate_type>(data);
        }

        public Boolean Delete(mate_type data)
        {
            return Delete<mate_type>(data);
        }

        public Boolean Update(mate_type data)
        {
            return Update<mate_type>(data);
        }

        public mate_type[] Search(DataSearchCondition condition)
        {
            var tmpList = GetRecords<mate_type>(
                row => (mate_type)row,
                ModelAttribute.GetInstanceOf(typeof(mate_type)).TableName,
                condition);
            if (tmpList == null || tmpList.Count == 0) return null;

            return tmpList.ToArray();
        }
    }
}
