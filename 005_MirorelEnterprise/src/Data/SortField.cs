using System;

namespace Mirorel.Enterprise.Data
{
    /// <summary>
    /// 排序字段
    /// </summary>
    [Serializable]
    public class SortField
    {
        /// <summary>
        /// 字段名
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// 排序方式
        /// </summary>
        public SortOrder Order { get; set; }
    }
}
