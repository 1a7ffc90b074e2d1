using System;

namespace Mirorel.Enterprise.Data
{
    /// <summary>
    /// 字段查询条件（直接派生自 SearchCondition，两个条件序列化器按 BaseType 识别它）。
    /// </summary>
    /// <typeparam name="T">值类型</typeparam>
    [Serializable]
    public class FieldCondition<T> : SearchCondition
    {
        /// <summary>
        /// 比较值
        /// </summary>
        public T[] Values { get; set; }
    }
}
