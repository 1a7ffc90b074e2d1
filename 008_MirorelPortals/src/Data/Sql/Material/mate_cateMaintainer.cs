/*
 * Maintains rows of the mate_cate table through the DataMaintainer base, checking for existing
 * rows before inserting. Add tests the single row's key condition, while AddRange builds a
 * mate_cateCondition on mc_id and runs it through Search; both return false without writing when a
 * match exists. Delete and Update pass straight to the base class.
 */
using System.Collections.Generic;
using System.Linq;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data.Sql.Material
{
    /// <summary>
    /// mate_cate 的数据维护类。
    /// </summary>
    internal class mate_cateMaintainer : DataMaintainer, Imate_cateMaintainer
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        public mate_cateMaintainer(string accesserName)
            : base(accesserName)
        { }

        #region Imate_cateMaintainer 成员

        /// <summary>
        /// 增加 mate_cate。
        /// </summary>
        /// <param name="data">mate_cate 对象。</param>
        /// <returns>操作结果。</returns>
        public bool Add(mate_cate data)
        {
            // Finds a stored row matching data's key condition; if one exists, Add refuses and
            // returns false.
            mate_cate mate_cate_data = this.GetRecords<mate_cate>(row => { return (mate_cate)row; },
                ModelAttribute.GetInstanceOf(typeof(mate_cate)).TableName, data.ToKeysConditionExpr()).FirstOrDefault();
            if (mate_cate_data != null)
            {
                return false;
            }
            return base.Add<mate_cate>(data);
        }

        /// <summary>
        /// 增加多个 mate_cate。
        /// </summary>
        /// <param name="data">mate_cate 数组。</param>
        /// <returns>操作结果。</returns>
        public bool AddRange(mate_cate[] data)
        {
            // A one-row page is enough because only whether a match exists is used; EqualsAny
            // matches any stored row whose mc_id equals any mc_id in the batch, e.g. batch ids A
            // and B match a stored row B.
            var condition = new mate_cateCondition() { PageIndex = 1, PageSize = 1 };
            condition.mc_id = new FieldCondition<string>() { ComparePattern = ComparePatterns.EqualsAny, Field = "mc_id", Values = data.Select(d => d.mc_id).ToArray() };

            // The result array is not used; condition.Total is read after the call, and a single
            // stored match rejects the whole batch, while duplicates within data are not checked
            // here.
            Search(condition);
            if (condition.Total > 0)
            {
                return false;
            }
            return base.AddRange<mate_cate>(data);
        }

        /// <summary>
        /// 删除 mate_cate。
        /// </summary>
        /// <param name="data">mate_cate 对象。</param>
        /// <returns>操作结果。</returns>
        public bool Delete(mate_cate data)
        {
            return base.Delete<mate_cate>(data);
        }

        /// <summary>
        /// 更新 mate_cate。
        /// </summary>
        /// <param name="data">mate_cate 对象。</param>
        /// <returns>操作结果。</returns>
        public bool Update(mate_cate data)
        {
            return base.Update<mate_cate>(data);
        }

        /// <summary>
        /// 搜索 mate_cate。
        /// </summary>
        /// <param name="condition">条件对象。</param>
        /// <returns>搜索的结果。</returns>
        public mate_cate[] Search(DataSearchCondition condition)
        {
            // Casts each returned row to mate_cate and returns null rather than an empty array
            // when nothing matches.
            List<mate_cate> list = this.GetRecords<mate_cate>(row => { return (mate_cate)row; }, 
                ModelAttribute.GetInstanceOf(typeof(mate_cate)).TableName, condition);
            if (list == null || list.Count == 0)
            {
                return null;
            }
            return list.ToArray();
        }

        #endregion
    }
}
