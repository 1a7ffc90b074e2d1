using System;

namespace Mirorel.Enterprise.Data
{
    /// <summary>
    /// 数据模型特性：表名与主键列（逗号分隔）。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ModelAttribute : Attribute
    {
        /// <summary>
        /// 表名
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// 主键列，逗号分隔，如 "cmt_id,path"
        /// </summary>
        public string Keys { get; set; }

        /// <summary>
        /// 取得类型上的 ModelAttribute，没有时返回 null。
        /// </summary>
        /// <param name="type">模型类型</param>
        /// <returns>ModelAttribute实例</returns>
        public static ModelAttribute GetInstanceOf(Type type)
        {
            return (ModelAttribute)Attribute.GetCustomAttribute(type, typeof(ModelAttribute), true);
        }
    }
}
