using System.Collections.Generic;
using System.Linq;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data.Sql.Material
{
    /// <summary>
    /// mate_map 的数据维护类。
    /// </summary>
    internal class mate_mapMaintainer : DataMaintainer, Imate_mapMaintainer
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        public mate_mapMaintainer(string accesserName)
            : base(accesserName)
        { }

        #region Imate_mapMaintainer 成员

        /// <summary>
        /// 增加 mate_map。
        /// </summary>
        /// <param name="data">mate_map 对象。</param>
        /// <returns>操作结果。</returns>
        public bool Add(mate_map data)
        {
            // The duplicate check uses both key columns, so the same parent with a different child
            // is not a duplicate.
            mate_map mate_map_data = this.GetRecords<mate_map>(row => { return (mate_map)row; },
                ModelAttribute.GetInstanceOf(typeof(mate_map)).TableName, data.ToKeysConditionExpr()).FirstOrDefault();
            if (mate_map_data != null)
            {
                return false;
            }
            return base.Add<mate_map>(data);
        }

        /// <summary>
        /// 增加多个 mate_map。
        /// </summary>
        /// <param name="data">mate_map 数组。</param>
        /// <returns>操作结果。</returns>
        public bool AddRange(mate_map[] data)
        {
            var condition = new mate_mapCondition() { PageIndex = 1, PageSize = 1 };
            // The two filters are matched independently, not as pairs. For a batch of (A,X) and
            // (B,Y), an existing row (A,Y) also matches, so each pair is then checked by its keys.
            condition.p_mate = new FieldCondition<string>() { ComparePattern = ComparePatterns.EqualsAny, Field = "p_mate", Values = data.Select(d => d.p_mate).ToArray() };

            condition.c_mate = new FieldCondition<string>() { ComparePattern = ComparePatterns.EqualsAny, Field = "c_mate", Values = data.Select(d => d.c_mate).ToArray() };

            // Only the Total set on the condition matters; the rows are discarded.
            Search(condition);
            if (condition.Total > 0 && data.Any(d => this.GetRecords<mate_map>(row => { return (mate_map)row; },
                ModelAttribute.GetInstanceOf(typeof(mate_map)).TableName, d.ToKeysConditionExpr()).FirstOrDefault() != null))
            {
                return false;
            }
            // The batch is inserted only when no existing row matches any of its pairs.
            return base.AddRange<mate_map>(data);
        }

        /// <summary>
        /// 删除 mate_map。
        /// </summary>
        /// <param name="data">mate_map 对象。</param>
        /// <returns>操作结果。</returns>
        public bool Delete(mate_map data)
        {
            return base.Delete<mate_map>(data);
        }

        /// <summary>
        /// 更新 mate_map。
        /// </summary>
        /// <param name="data">mate_map 对象。</param>
        /// <returns>操作结果。</returns>
        public bool Update(mate_map data)
        {
            return base.Update<mate_map>(data);
        }

        /// <summary>
        /// 搜索 mate_map。
        /// </summary>
        /// <param name="condition">条件对象。</param>
        /// <returns>搜索的结果。</returns>
        public mate_map[] Search(DataSearchCondition condition)
        {
            // No match returns null rather than an empty array.
            List<mate_map> list = this.GetRecords<mate_map>(row => { return (mate_map)row; }, 
                ModelAttribute.GetInstanceOf(typeof(mate_map)).TableName, condition);
            if (list == null || list.Count == 0)
            {
                return null;
            }
            return list.ToArray();
        }

        #endregion
    }
}
