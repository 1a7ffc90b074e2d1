using System;

namespace Mirorel.Enterprise.Data
{
    /// <summary>
    /// 分页查询结果，JSON 形式：{"totalCount":277,"pageSize":12,"pageIndex":2,"result":[]}
    /// </summary>
    /// <typeparam name="T">结果项类型</typeparam>
    [Serializable]
    public class DataSearchResult<T>
    {
        /// <summary>
        /// 记录总数
        /// </summary>
        public long totalCount { get; set; }

        /// <summary>
        /// 每页记录数
        /// </summary>
        public int pageSize { get; set; }

        /// <summary>
        /// 页码
        /// </summary>
        public int pageIndex { get; set; }

        /// <summary>
        /// 当前页记录
        /// </summary>
        public T[] result { get; set; }
    }
}
