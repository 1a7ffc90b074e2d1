/*
 * Marks a property or field with the column name it maps to. JSONSerializer only checks that it is
 * present, while DataContractSerializer uses MappedField as the column name.
 */
using System;

namespace Mirorel.Enterprise.DataConvert
{
    /// <summary>
    /// 数据契约类属性映射属性类
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class DataMemberAttribute : Attribute
    {
        /// <summary>
        /// 映射属性的名称
        /// </summary>
        public string MappedField { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="fieldName">映射列的名称</param>
        public DataMemberAttribute(string fieldName)
        {
            // DataContractSerializer skips a MappedField that is null, empty or "invalid" in any
            // case.
            MappedField = fieldName;
        }
    }
}
