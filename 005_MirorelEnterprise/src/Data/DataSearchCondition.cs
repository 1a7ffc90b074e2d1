using System;
using System.Collections.Specialized;

namespace Mirorel.Enterprise.Data
{
    /// <summary>
    /// 分页查询条件基类。派生类以 FieldCondition 属性描述各字段条件；
    /// 条件序列化器反射全部公共属性，因此这里只有分页、排序与总数四个属性。
    /// </summary>
    [Serializable]
    public abstract class DataSearchCondition
    {
        /// <summary>
        /// 页码（从 1 开始，0 表示不分页）
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// 每页记录数（0 表示不分页）
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// 排序字段
        /// </summary>
        public SortField[] SortFields { get; set; }

        /// <summary>
        /// 查询后得到的记录总数（分页前）
        /// </summary>
        public long Total { get; set; }

        /// <summary>
        /// 从 NameValueCollection 读取分页与排序：PageIndex、PageSize 为整数文本，SortFields 为 JSON 数组。
        /// </summary>
        /// <param name="data">NameValueCollection对象</param>
        public void ParseNameValueCollection(NameValueCollection data)
        {
            int integerValue;
            string value = data["PageIndex"];
            if (!string.IsNullOrEmpty(value) && int.TryParse(value, out integerValue))
                this.PageIndex = integerValue;

            value = data["PageSize"];
            if (!string.IsNullOrEmpty(value) && int.TryParse(value, out integerValue))
                this.PageSize = integerValue;

            value = data["SortFields"];
            if (!string.IsNullOrEmpty(value))
                this.SortFields = HelperRoutines.DeserializeFromJSONEx<SortField[]>(value);
        }

        /// <summary>
        /// 把分页与排序写成 NameValueCollection（ParseNameValueCollection 的逆过程）。
        /// </summary>
        /// <returns>NameValueCollection对象</returns>
        public NameValueCollection ToNameValueCollectionBase()
        {
            var data = new NameValueCollection();
            data.Add("PageIndex", this.PageIndex <= 0 ? "0" : this.PageIndex.ToString());
            data.Add("PageSize", this.PageSize <= 0 ? "0" : this.PageSize.ToString());

            // null 写为 "null"，空数组写为 "[]"
            data.Add("SortFields", HelperRoutines.SerializeToJSONEx(this.SortFields));

            return data;
        }
    }
}
