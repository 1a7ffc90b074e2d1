using System;

namespace Mirorel.Enterprise.Data
{
    /// <summary>
    /// 字段查询条件基类。
    /// </summary>
    [Serializable]
    public abstract class SearchCondition
    {
        /// <summary>
        /// 字段名
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// 比较方式
        /// </summary>
        public ComparePatterns ComparePattern { get; set; }
    }
}
