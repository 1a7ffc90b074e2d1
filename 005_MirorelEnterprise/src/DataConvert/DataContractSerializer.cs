using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Mirorel.Enterprise.DataConvert
{
    /// <summary>
    /// 数据契约序列化工具
    /// </summary>
    public sealed class DataContractSerializer
    {
        /// <summary>
        /// 等号，用于拼接字段名和字段数值字符
        /// </summary>
        public const string EqualSymbol = ":=";
        /// <summary>
        /// “[Field:=Value]”数据列格式
        /// </summary>
        public const string ColumnFormatString = "[{0}]:=[{1}]";
        /// <summary>
        /// “[tables]:[Table]”数据表格式
        /// </summary>
        public const string TableFormatString = "[tables]:[{0}]";
        /// <summary>
        /// 逗号，用于分割每个字段
        /// </summary>
        public const string ColumnSplitString = ",";
        /// <summary>
        /// 分号，用于拼接数据表名“[tables]”和列名
        /// </summary>
        public const string TableSplitString = ";";
        #region Serializer
        /// <summary>
        /// 获取数据表列表
        /// </summary>
        /// <param name="serializedString">数据契约序列化后的字符串</param>
        /// <returns>在数据契约里的数据表列表。如果获取失败，则会返回string.empty。</returns>
        public static string GetTableNames(string serializedString)
        {
            // Returns empty when the input is null, empty, does not start with "[tables]", or has
            // no "];" after position 3.
            string returnValue = string.Empty;
            //check metadata string
            if (!string.IsNullOrEmpty(serializedString) &&
                serializedString.StartsWith(TableFormatString.Split(new char[] { ':' })[0]) //检查是否以“[tables]”开头
                )
            {
                // The first "];" ends the "[tables]:[...]" header that Serialize writes before the
                // column data.
                int tableSplitIndex = serializedString.IndexOf("];");
                //数据列以“;”分割
                if (tableSplitIndex > 3)
                {
                    // The prefix "[tables]:[" is 10 characters long. TableFormatString has 16
                    // characters, so 16 - 4 - 1 = 11, and 11 + 1 = 12 is the start index passed to
                    // Substring. A change to TableFormatString shifts this offset.
                    int tableSplitIndex2 = TableFormatString.Length - 4 - 1;
                    // Length is tableSplitIndex - 12. For example, with "];" at index 20, the
                    // result is the 8 characters from index 12 to 19.
                    returnValue = serializedString.Substring(tableSplitIndex2 + 1, tableSplitIndex - tableSplitIndex2 - 1);
                }
            }
            return returnValue;
        }
        /// <summary>
        /// 获取数据表列表
        /// </summary>
        /// <param name="serializedString">数据契约序列化后的字符串</param>
        /// <param name="splitString">分割字符串，也就是分割每个表的字符，默认是“，”</param>
        /// <returns></returns>
        public static string[] GetTableNames(string serializedString, string splitString = ColumnSplitString)
        {
            string tableNames = GetTableNames(serializedString);
            // Returns null, not an empty array, when no table names are found. Empty pieces, such
            // as those from doubled separators, are dropped.
            return string.IsNullOrEmpty(tableNames) ? null : tableNames.Split(new string[] { splitString }, StringSplitOptions.RemoveEmptyEntries);
        }
        /// <summary>
        /// 数据契约序列化
        /// </summary>
        /// <typeparam name="DataContractModelType">数据契约类型</typeparam>
        /// <param name="dataContract">数据契约类型实例</param>
        /// <returns>数据契约序列化后的字符串</returns>
        public static string Serialize<DataContractModelType>(DataContractModelType dataContract)
            where DataContractModelType : class
        {
            //初始化返回值
            string returnValue = string.Empty;
            //check parameter
            if (dataContract != null)
            {
                //get the mapped class name and mapped fields name, and then combine the serialized string
                Type dataContractType = typeof(DataContractModelType);
                // Stays empty unless CheckType returns true. Only that branch reads it.
                string mappedClassName;
                //检查类型是否是一个数据契约，并能提取真实类名
                if (CheckType(dataContractType, out mappedClassName))
                {
                    // 提取类里面的所有属性
                    PropertyInfo[] props = dataContractType.GetProperties();
                    // Columns come out in the order GetProperties returns them. Properties without
                    // a usable DataMember mapping are skipped.
                    foreach (PropertyInfo prop in props)
                    {
                        //检查属性是否是一个数据契约，并能提取真实字段名称
                        string columnName;
                        // A property mapped to an empty name or to "invalid" (any case) is
                        // skipped.
                        if (CheckProperty(prop, out columnName))
                        {
                            //拼接列数据
                            returnValue += string.Format(ColumnFormatString, columnName, GetPropertySerializedValue<DataContractModelType>(dataContract, prop));
                            //分割列数据
                            returnValue += ColumnSplitString;
                        }
                    }
                    //拼接列数据和表信息
                    returnValue = string.Format(TableFormatString, mappedClassName) + TableSplitString + returnValue;
                    //remove the invalid part of the string
                    returnValue = returnValue.Substring(0, returnValue.Length - 1);
                }
            }
            //return value
            return returnValue;
        }
        #endregion 
        #region Helper
        /// <summary>
        /// 校验属性
        /// </summary>
        /// <param name="prop">属性信息对象</param>
        /// <param name="mappingColumnName">映射列名称</param>
        /// <returns>是否是数据列属性</returns>
        private static bool CheckProperty(PropertyInfo prop, out string mappingColumnName)
        {
            //init the output parameter
            mappingColumnName = string.Empty;
            //get custom attribute values
            object[] mappings = prop.GetCustomAttributes(typeof(DataMemberAttribute), true);
            // Only the first DataMember attribute is used, including attributes inherited from
            // base declarations.
            if (mappings == null || mappings.Length == 0)
                return false;
            DataMemberAttribute memberAttribute = mappings[0] as DataMemberAttribute;
            // "invalid" in any letter case turns a column off.
            if (memberAttribute == null ||  //被设置的“DataMember”属性为空
                string.IsNullOrEmpty(memberAttribute.MappedField) ||  //被设置的映射列名为空
                memberAttribute.MappedField.ToLower() == "invalid")  //被设置为无效列名
                return false;
            mappingColumnName = memberAttribute.MappedField;
            return true;
        }
        /// <summary>
        /// 校验类型
        /// </summary>
        /// <param name="dataContractType">类类型信息</param>
        /// <param name="mappingTableName">映射表名</param>
        /// <returns>该类是否是数据契约类型</returns>
        private static bool CheckType(Type dataContractType, out string mappingTableName)
        {
            // init out-ptr
            mappingTableName = string.Empty;
            // get a collection of all mapping tags
            object[] mappings = dataContractType.GetCustomAttributes(typeof(DataMappingAttribute), true);
            // return false if the object was untagged
            if (mappings == null || mappings.Length == 0)
                return false;

            // a flag value
            bool nameFlag = false;
            // DataMappingAttribute object
            DataMappingAttribute dataMapping = null;
            //hunting for mapped names
            foreach (object obj in mappings)
            {
                // The type check is needed because the attribute list is typed as object.
                if (obj is DataMappingAttribute)
                {
                    dataMapping = obj as DataMappingAttribute;
                    //找到被设置的类映射名即完成搜索
                    if (!string.IsNullOrEmpty(dataMapping.MappedClass) && dataMapping.MappedClass.ToLower() != "invalid")
                    {
                        nameFlag = true;
                        break;
                    }
                }
            }
            //setting output parameter mappingTableName & return value
            if (nameFlag)
            {
                // dataMapping is the attribute that set nameFlag, because the loop breaks right
                // after setting it.
                mappingTableName = dataMapping.MappedClass;
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// 属性数据序列化
        /// </summary>
        /// <typeparam name="DataContractModelType">属性所属的类型</typeparam>
        /// <param name="dataContract">属性所属类型的实例</param>
        /// <param name="prop">属性信息类的实例</param>
        /// <returns>属性数据序列化后的字符串</returns>
        private static string GetPropertySerializedValue<DataContractModelType>(DataContractModelType dataContract, PropertyInfo prop)
            where DataContractModelType : class
        {
            string getProValue = string.Empty;
            // A null property value is written as an empty string, so it looks the same as an
            // empty string value.
            object obj = prop.GetValue(dataContract, null);
            if (obj != null)
            {
                getProValue = obj.ToString();
            }
            return getProValue;
        }
        #endregion 
    }
}
