/*
 * Marks a class with the class name it maps to. DataContractSerializer treats MappedClass as
 * unmapped when it is null, empty or "invalid" in any case.
 */
using System;

namespace Mirorel.Enterprise.DataConvert
{
    /// <summary>
    /// 数据契约类映射映射属性类
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class DataMappingAttribute : Attribute
    {
        /// <summary>
        /// 映射类的名称
        /// </summary>
        public string MappedClass { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="mappedClassName">映射表名称</param>
        public DataMappingAttribute(string mappedClassName)
        {
            // MappedClass has a public setter, so it can also be changed after construction.
            MappedClass = mappedClassName;
        }
    }
}
