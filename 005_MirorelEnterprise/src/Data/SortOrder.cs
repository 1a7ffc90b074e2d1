namespace Mirorel.Enterprise.Data
{
    /// <summary>
    /// 排序方式：0 不排序，大于 0 升序，小于 0 降序。
    /// </summary>
    public enum SortOrder
    {
        /// <summary>
        /// 降序
        /// </summary>
        Descending = -1,
        /// <summary>
        /// 不排序
        /// </summary>
        DontSort = 0,
        /// <summary>
        /// 升序
        /// </summary>
        Ascending = 1
    }
}
