/*
 * Maintains rows of the mate table through the DataMaintainer base, putting duplicate checks in
 * front of single and batch inserts. Add and AddRange query stored rows first and return false
 * without writing when a match exists; AddRange builds a mateCondition and runs it through Search.
 * Delete and Update pass straight to the base class.
 */
using System.Collections.Generic;
using System.Linq;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data.Sql.Material
{
    /// <summary>
    /// mate 的数据维护类。
    /// </summary>
    internal class mateMaintainer : DataMaintainer, ImateMaintainer
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        public mateMaintainer(string accesserName)
            : base(accesserName)
        { }

        #region ImateMaintainer 成员

        /// <summary>
        /// 增加 mate。
        /// </summary>
        /// <param name="data">mate 对象。</param>
        /// <returns>操作结果。</returns>
        public bool Add(mate data)
        {
            // Looks up any stored row matching the key condition built from data; finding one
            // makes Add return false instead of inserting.
            mate mate_data = this.GetRecords<mate>(row => { return (mate)row; },
                ModelAttribute.GetInstanceOf(typeof(mate)).TableName, data.ToKeysConditionExpr()).FirstOrDefault();
            if (mate_data != null)
            {
                return false;
            }
            return base.Add<mate>(data);
        }

        /// <summary>
        /// 增加多个 mate。
        /// </summary>
        /// <param name="data">mate 数组。</param>
        /// <returns>操作结果。</returns>
        public bool AddRange(mate[] data)
        {
            // Only existence matters, so a single row on the first page is requested; the
            // EqualsAny filter matches any stored row whose mate_no equals any mate_no in the
            // batch.
            var condition = new mateCondition() { PageIndex = 1, PageSize = 1 };
            condition.mate_no = new FieldCondition<string>() { ComparePattern = ComparePatterns.EqualsAny, Field = "mate_no", Values = data.Select(d => d.mate_no).ToArray() };

            // The returned array is ignored and condition.Total is read after the call. One stored
            // match rejects the whole batch, and repeats inside data itself are not looked for
            // here.
            Search(condition);
            if (condition.Total > 0)
            {
                return false;
            }
            return base.AddRange<mate>(data);
        }

        /// <summary>
        /// 删除 mate。
        /// </summary>
        /// <param name="data">mate 对象。</param>
        /// <returns>操作结果。</returns>
        public bool Delete(mate data)
        {
            return base.Delete<mate>(data);
        }

        /// <summary>
        /// 更新 mate。
        /// </summary>
        /// <param name="data">mate 对象。</param>
        /// <returns>操作结果。</returns>
        public bool Update(mate data)
        {
            return base.Update<mate>(data);
        }

        /// <summary>
        /// 搜索 mate。
        /// </summary>
        /// <param name="condition">条件对象。</param>
        /// <returns>搜索的结果。</returns>
        public mate[] Search(DataSearchCondition condition)
        {
            // Returns null, not an empty array, when nothing matches, so callers must check for
            // null.
            List<mate> list = this.GetRecords<mate>(row => { return (mate)row; }, 
                ModelAttribute.GetInstanceOf(typeof(mate)).TableName, condition);
            if (list == null || list.Count == 0)
            {
                return null;
            }
            return list.ToArray();
        }

        #endregion
    }
}
