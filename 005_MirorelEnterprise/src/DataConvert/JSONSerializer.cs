using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;

namespace Mirorel.Enterprise.DataConvert
{
    /// <summary>
    /// JSON序列化工具
    /// </summary>
    public sealed class JSONSerializer
    {
        #region 自定义json序列化方法
        /// <summary>
        /// serialize a Obj to Json string
        /// </summary>
        /// <typeparam name="dataContractType">the target object type</typeparam>
        /// <param name="dataContractObject">the target object instance</param>
        /// <returns>Json string</returns>
        public static string Serialize<dataContractType>(dataContractType dataContractObject)
            where dataContractType : class
        {
            //check parameter value
            if (dataContractObject == null)
                throw new ArgumentNullException("dataContractObject");
            //反射数据类型
            Type dataType = dataContractObject.GetType();
            //获取映射属性
            object[] mappings = dataType.GetCustomAttributes(typeof(DataMappingAttribute), true);
            //获取所有属性
            PropertyInfo[] dataProperties = dataType.GetProperties();

            //check if the object passed has correct type mapping attributes
            if (mappings == null || mappings.Length == 0)
                throw new NoDataMappingAttributeException("the type \"" + dataType.FullName + "\" you have set, has no \"DataMappingAttribute\" Tag.");
            // DataMappingAttribute object
            DataMappingAttribute dataMapping = null;
            //hunting for mapped names
            foreach (object obj in mappings)
            {
                // Any DataMappingAttribute turns on serialization here. Unlike
                // DataContractSerializer, the MappedClass value is not checked.
                dataMapping = obj as DataMappingAttribute;
                if (dataMapping != null)
                    break;
            }
            if (dataMapping == null)
                throw new NoDataMappingAttributeException("the type \"" + dataType.FullName + "\" you have set, has no \"DataMappingAttribute\" Tag.");
            else
            {
                string returnValue = "";     //json序列化结果字符串
                foreach (PropertyInfo prop in dataProperties)
                {
                    // Inherited member attributes are ignored here (inherit is false), unlike the
                    // contract serializer.
                    object[] dataMembers = prop.GetCustomAttributes(typeof(DataMemberAttribute), false);
                    //check if the property of the object passed has correct attributes
                    if (dataMembers != null && dataMembers.Length > 0)
                    {
                        DataMemberAttribute dataMember = null;
                        //hunting for mapped attribute
                        foreach (object obj in dataMembers)
                        {
                            dataMember = obj as DataMemberAttribute;
                            if (dataMember != null)
                                break;
                        }
                        //check is the property has been set the correct attribute tags
                        if (dataMember != null)
                        {
                            object pValue = prop.GetValue(dataContractObject, null);
                            string proStr;
                            // A boxed DateTime? is either null or a plain DateTime, so after the
                            // null check both branches format the same way.
                            if (pValue is DateTime? && pValue != null)
                                proStr = ((DateTime?)pValue).Value.ToString("yyyy-MM-dd HH:mm:ss");
                            else if (pValue is DateTime)
                                proStr = ((DateTime)pValue).ToString("yyyy-MM-dd HH:mm:ss");
                            else
                                proStr = pValue == null ? "" : pValue.ToString();
                            // Backslashes and quotes in values are escaped, and every value,
                            // numbers included, is quoted. The output key is prop.Name, not
                            // MappedField.
                            returnValue += "\"" + prop.Name + "\":\"" + EscapeValue(proStr) + "\",";
                        }
                    }
                }
                if (!string.IsNullOrEmpty(returnValue))
                {
                    // An object with no mapped properties gives an empty string, not "{}". List
                    // callers drop empty results and do not count them.
                    returnValue = "{" + returnValue.Substring(0, returnValue.Length - 1) + "}";
                }
                return returnValue;
            }
        }
        #region 序列化带分页的序列化方法
        
        /// <summary>
        /// Serialize a list to Json string
        /// </summary>
        /// <typeparam name="dataContractType">the target list type</typeparam>
        /// <param name="dataContractObjects">a target object</param>
        /// <returns>Json string</returns>
        public static string Serialize<dataContractType>(List<dataContractType> dataContractObjects)
            where dataContractType : class
        {
            // total counts only the rows that serialized to a non-empty string. Items that throw
            // are silently left out.
            if (dataContractObjects == null || dataContractObjects.Count == 0)
                return "{\"total\":0,\"rows\":[]}";
            string returnValue = "";
            int dataCount = 0;
            foreach (dataContractType value in dataContractObjects)
            {
                try
                {
                    string str = Serialize<dataContractType>(value);
                    if (!string.IsNullOrEmpty(str))
                    {
                        returnValue += str + ",";
                        dataCount += 1;
                    }
                }
                catch { }
            }
            if (string.IsNullOrEmpty(returnValue))
                return "{\"total\":0,\"rows\":[]}";
            // For example, with 3 items where one has no mapped properties, the result is
            // {"total":2,"rows":[...]}.
            returnValue = "{\"total\":" + dataCount.ToString() + ",\"rows\":[" + returnValue.Substring(0, returnValue.Length - 1) + "]}";
            return returnValue;
        }
        /// <summary>
        /// Serialize a list to Json string with paging info
        /// </summary>
        /// <typeparam name="dataContractType">the target list type</typeparam>
        /// <param name="dataContractObjects">a target object</param>
        /// <param name="pageSize">the count of data on one page</param>
        /// <param name="pageIndex">the index of the page</param>
        /// <returns>Json string</returns>
        public static string Serialize<dataContractType>(List<dataContractType> dataContractObjects, int pageSize, int pageIndex)
            where dataContractType : class
        {
            if (dataContractObjects == null || dataContractObjects.Count == 0)
                return "{\"total\":0,\"rows\":[]}";
            //set the default value for a invaild parameter
            pageSize = pageSize > 0 ? pageSize : 1;
            // Page numbers start at 1. A value of zero or less is treated as 1.
            pageIndex = pageIndex > 0 ? pageIndex : 1;
            //calculate the max pages
            int maxPageIndex = dataContractObjects.Count / pageSize;
            // Ceiling division. For example, 23 items with pageSize 10 give 3 pages.
            maxPageIndex = (dataContractObjects.Count % pageSize > 0) ? maxPageIndex + 1 : maxPageIndex;
            //set the default pageIndex for the input pageIndex overflow
            pageIndex = pageIndex > maxPageIndex ? maxPageIndex : pageIndex;
            // For page 3 with pageSize 10, the slice starts at index 20.
            int fromIndex = (pageIndex - 1) * pageSize;   //start copy from Index 
            // This value is a count, not an end index. In the 23-item example, the last page takes
            // 3 items.
            int takeCount = (fromIndex + pageSize > dataContractObjects.Count) ? dataContractObjects.Count - fromIndex : pageSize; //the total count of data pass to rows
            string serializedStr = Serialize<dataContractType>(dataContractObjects.GetRange(fromIndex, takeCount));
            // Looks for the first comma after "{"total":", which ends the page count written by
            // the list serializer.
            int symbleAt = serializedStr.IndexOf(',', 9);
            // Replaces the page count with the full list count, so grids see the overall total.
            // Replace changes every occurrence of the prefix, not only the first.
            return serializedStr.Replace(serializedStr.Substring(0, symbleAt), "{\"total\":" + dataContractObjects.Count.ToString());
        }
        /// <summary>
        /// Serialize a <see cref="Tree"/> to json string
        /// for createing tree design
        /// </summary>
        /// <typeparam name="TreeNodeDataType">the target tree type</typeparam>
        /// <param name="tree">a <see cref="Tree"/> object</param>
        /// <returns>tree json</returns>
        public static string SerializeTree<TreeNodeDataType>(Tree<TreeNodeDataType> tree)
            where TreeNodeDataType : class
        {
            // A Tree with no Leaves gives a childless synthetic root with id -1. The Root property
            // is never read.
            if (tree == null || tree.Leaves.Count == 0)
                return "[{\"id\":-1,\"NodeName\":\"Menu Root\"}]";
            string returnValue = "[{\"id\":-1,\"NodeName\":\"Menu Root\",\"children\":[";
            foreach (TreeNode<TreeNodeDataType> subTree in tree.Leaves)
            {
                string subStr = SerializeTreeNode<TreeNodeDataType>(subTree);
                if (!string.IsNullOrEmpty(subStr))
                {
                    returnValue += subStr + ",";
                }
            }
            if (returnValue.EndsWith(","))
                returnValue = returnValue.Substring(0, returnValue.Length - 1);
            // Closes the children array, the root object, and the outer array.
            returnValue += "]}]";
            return returnValue;
        }
        /// <summary>
        /// Serialize a <see cref="Dictionary"/> to Json string
        /// </summary>
        /// <typeparam name="keyDataContractType">the dictionary key object type</typeparam>
        /// <typeparam name="subDataContractType">the dictionary value which is a list type</typeparam>
        /// <param name="dataSource">the source object you need to serialize</param>
        /// <returns>a json string</returns>
        public static string Serialize<keyDataContractType, subDataContractType>(Dictionary<keyDataContractType, List<subDataContractType>> dataSource)
            where keyDataContractType : class
            where subDataContractType : class
        {
            if (dataSource == null || dataSource.Count == 0)
                return "{\"total\":0,\"rows\":[{\"SubDatas\":[]}]}";
            string returnValue = "";
            int toTalCount = 0;
            foreach (keyDataContractType item in dataSource.Keys)
            {
                try
                {
                    string main = Serialize<keyDataContractType>(item);
                    if (!string.IsNullOrEmpty(main))
                    {
                        string subs = "";
                        // Failures in a detail row drop only that detail row. Failures in the
                        // master row drop the whole entry.
                        foreach (subDataContractType si in dataSource[item])
                        {
                            try
                            {
                                string subTemp = Serialize<subDataContractType>(si);
                                if (!string.IsNullOrEmpty(subTemp))
                                {
                                    subs += subTemp + ",";
                                }
                            }
                            catch { }
                        }
                        if (!string.IsNullOrEmpty(subs))
                            subs = "[" + subs.Substring(0, subs.Length - 1) + "]";
                        else
                            subs = "[]";
                        //Replace property "SubDatas" into json string
                        main = main.Insert(main.Length - 1, ",\"SubDatas\":" + subs);
                        returnValue += main + ",";
                        toTalCount += 1;
                    }
                }
                catch { }
            }
            if (string.IsNullOrEmpty(returnValue))
                return "{\"total\":0,\"rows\":[{\"SubDatas\":[]}]}";
            returnValue = "{\"total\":" + toTalCount.ToString() + ",\"rows\":[" + returnValue.Substring(0, returnValue.Length - 1) + "]}";
            return returnValue;
        }
        /// <summary>
        /// Serialize a <see cref="Dictionary"/> to Json string
        /// paging is supported
        /// </summary>
        /// <typeparam name="keyDataContractType">the dictionary key object type</typeparam>
        /// <typeparam name="subDataContractType">the dictionary value which is a list type</typeparam>
        /// <param name="dataSource">the source object you need to serialize</param>
        /// <param name="pageSize"> the count of the data display one page</param>
        /// <param name="pageIndex">the number of the showing page</param>
        /// <returns>a json string</returns>
        public static string Serialize<keyDataContractType, subDataContractType>(Dictionary<keyDataContractType, List<subDataContractType>> dataSource, int pageSize, int pageIndex)
            where keyDataContractType : class
            where subDataContractType : class
        {
            if (dataSource == null || dataSource.Count == 0)
                return "{\"total\":0,\"rows\":[{\"SubDatas\":[]}]}";
            //set the default value for a invaild parameter
            pageSize = pageSize > 0 ? pageSize : 1;
            pageIndex = pageIndex > 0 ? pageIndex : 1;
            //calculate the max pages
            int maxPageIndex = dataSource.Count / pageSize;
            maxPageIndex = (dataSource.Count % pageSize > 0) ? maxPageIndex + 1 : maxPageIndex;
            //set the default pageIndex for the input pageIndex overflow
            pageIndex = pageIndex > maxPageIndex ? maxPageIndex : pageIndex;
            int fromIndex = (pageIndex - 1) * pageSize;   //start copy from Index 
            int takeCount = (fromIndex + pageSize > dataSource.Count) ? dataSource.Count - fromIndex : pageSize; //the total count of data pass to rows

            Dictionary<keyDataContractType, List<subDataContractType>> targetKV = new Dictionary<keyDataContractType, List<subDataContractType>>();
            // Paging follows the dictionary's enumeration order.
            List<KeyValuePair<keyDataContractType, List<subDataContractType>>> templist = dataSource.ToList();
            for (int i = fromIndex; i < fromIndex + takeCount; i++)
            {
                targetKV.Add(templist[i].Key, templist[i].Value);
            }
            string serializedStr = Serialize<keyDataContractType, subDataContractType>(targetKV);
            // Offset 9 skips the "{"total":" prefix. The same total swap is used as in the paged
            // list method.
            int symbleAt = serializedStr.IndexOf(',', 9);
            return serializedStr.Replace(serializedStr.Substring(0, symbleAt), "{\"total\":" + dataSource.Count.ToString());
        }
        #endregion
        /// <summary>
        /// 树结构json序列化
        /// </summary>
        /// <typeparam name="TreeNodeDataType"><see cref="TreeNode"/>数据类型</typeparam>
        /// <param name="treeNode"><see cref="TreeNode"/>类型数据</param>
        /// <returns>序列化后的字符串</returns>
        private static string SerializeTreeNode<TreeNodeDataType>(TreeNode<TreeNodeDataType> treeNode)
            where TreeNodeDataType : class
        {
            if (treeNode == null)
                return string.Empty;
            if (treeNode.Node == null)
                return string.Empty;
            // Child nodes are written only when the node's own data serialized to a non-empty
            // string.
            bool hasSubNodes = treeNode.SubNodes != null && treeNode.SubNodes.Count > 0;
            string returnValue = SerializeTreeNodeData<TreeNodeDataType>(treeNode.Node);
            if (!string.IsNullOrEmpty(returnValue) && hasSubNodes)
            {
                // Removes the closing "}" so that the children array can be added inside the node
                // object.
                returnValue = returnValue.Substring(0, returnValue.Length - 1) + ",\"children\":[";
                foreach (TreeNode<TreeNodeDataType> subTree in treeNode.SubNodes)
                {
                    string subStr = SerializeTreeNode<TreeNodeDataType>(subTree);
                    if (!string.IsNullOrEmpty(subStr))
                    {
                        returnValue += subStr + ",";
                    }
                }
                if (returnValue.EndsWith(","))
                    returnValue = returnValue.Substring(0, returnValue.Length - 1);
                returnValue += "]}";
            }
            return returnValue;
        }
        /// <summary>
        /// 树节点数据序列化
        /// </summary>
        /// <typeparam name="TreeNodeDataType">树节点数据类型</typeparam>
        /// <param name="treeNodeData">树节点数据实例</param>
        /// <returns>序列化后的字符串</returns>
        private static string SerializeTreeNodeData<TreeNodeDataType>(TreeNodeDataType treeNodeData)
            where TreeNodeDataType : class
        {
            if (treeNodeData == null)
                return string.Empty;

            // reflection type
            Type dataType = treeNodeData.GetType();
            // 获取原对象映射属性
            object[] mappings = dataType.GetCustomAttributes(typeof(DataMappingAttribute), true);
            // 获取原对象属性
            PropertyInfo[] dataProperties = dataType.GetProperties();
            bool flagSetedKeyID = false;
            foreach (PropertyInfo prop in dataProperties)
            {
                // The type must have a property named exactly DBID, whether or not it carries a
                // DataMember tag.
                if (prop.Name == "DBID")
                {
                    flagSetedKeyID = true;
                    break;
                }
            }
            if (!flagSetedKeyID)
            {
                throw new ArgumentException("Invalid TreeNode Object.\nthis exception occurs when TreeNode object you have setted has no DBID property.\nto fix this problem,check TreeNode object you have passed whether have DBID property.");
            }

            // check if the object passed has correct type mapping attributes
            if (mappings == null || mappings.Length == 0)
                throw new NoDataMappingAttributeException("the type \"" + dataType.FullName + "\" you have set, has no \"DataMappingAttribute\" Tag.");

            // hunting for mapped names
            // DataMappingAttribute object
            DataMappingAttribute dataMapping = null;
            foreach (object obj in mappings)
            {
                dataMapping = obj as DataMappingAttribute;
                if (dataMapping != null)
                    break;
            }
            if (dataMapping == null)
                throw new NoDataMappingAttributeException("the type \"" + dataType.FullName + "\" you have set, has no \"DataMappingAttribute\" Tag.");

            string returnValue = "";     //json序列化结果字符串
            foreach (PropertyInfo prop in dataProperties)
            {
                object[] dataMembers = prop.GetCustomAttributes(typeof(DataMemberAttribute), false);
                //check if the property of the object passed has correct attributes
                if (dataMembers != null && dataMembers.Length > 0)
                {
                    DataMemberAttribute dataMember = null;
                    //hunting for mapped attribute
                    foreach (object obj in dataMembers)
                    {
                        dataMember = obj as DataMemberAttribute;
                        if (dataMember != null)
                            break;
                    }
                    //check is the property has been set the correct attribute tags
                    if (dataMember != null)
                    {
                        #region serialize node
                        object pValue = prop.GetValue(treeNodeData, null);
                        string proStr;
                        if (pValue is DateTime? && pValue != null)
                            proStr = ((DateTime?)pValue).Value.ToString("yyyy-MM-dd HH:mm:ss");
                        else if (pValue is DateTime)
                            proStr = ((DateTime)pValue).ToString("yyyy-MM-dd HH:mm:ss");
                        else
                            proStr = pValue == null ? "" : pValue.ToString();
                        // DBID is written unquoted as "id". The whole output is malformed if the
                        // DBID value is not numeric or is null, which gives an empty string.
                        if (prop.Name == "DBID") returnValue += "\"id\":" + proStr + ",";
                        else returnValue += "\"" + prop.Name + "\":\"" + EscapeValue(proStr) + "\",";
                        #endregion
                    }
                }
            }
            if (!string.IsNullOrEmpty(returnValue))
            {
                returnValue = "{" + returnValue.Substring(0, returnValue.Length - 1) + "}";
            }
            return returnValue;
        }
        #endregion
        #region 自定义序列化 for 调用WebService设备端
        /// <summary>
        /// serialize a Obj to Json string
        /// </summary>
        /// <typeparam name="dataContractType">the target object type</typeparam>
        /// <param name="dataContractObject">the target object instance</param>
        /// <param name="boundStr">用于转义Json属性的符号</param>
        /// <returns>Json string</returns>
        public static string SerializeWS<dataContractType>(dataContractType dataContractObject, string boundStr = "\"")
            where dataContractType : class
        {
            //check parameter value
            if (dataContractObject == null)
                throw new ArgumentNullException("dataContractObject");
            //反射数据类型
            Type dataType = dataContractObject.GetType();
            //获取所有属性
            PropertyInfo[] dataProperties = dataType.GetProperties();

            string returnValue = "";     //json序列化结果字符串
            foreach (PropertyInfo prop in dataProperties)
            {
                // Unlike Serialize, this reads every public property, not only tagged ones, so no
                // mapping attributes are needed.
                object pValue = prop.GetValue(dataContractObject, null);
                string proStr;
                if (pValue is DateTime? && pValue != null)
                    proStr = ((DateTime?)pValue).Value.ToString("yyyy-MM-dd HH:mm:ss");
                else if (pValue is DateTime)
                    proStr = ((DateTime)pValue).ToString("yyyy-MM-dd HH:mm:ss");
                else
                    proStr = pValue == null ? "" : pValue.ToString();
                // boundStr replaces every quote character, for example "\\\"" for a string
                // embedded in another JSON string.
                returnValue += boundStr + prop.Name + boundStr + ":" + boundStr + EscapeValue(proStr) + boundStr + ",";
            }
            if (!string.IsNullOrEmpty(returnValue))
            {
                returnValue = "{" + returnValue.Substring(0, returnValue.Length - 1) + "}";
            }
            return returnValue;
        }

        /// <summary>
        /// Serialize a list to Json string
        /// </summary>
        /// <typeparam name="dataContractType">the target list type</typeparam>
        /// <param name="dataContractObjects">a target object</param>
        /// <param name="boundStr">用于转义Json属性的符号</param>
        /// <returns>Json string</returns>
        public static string SerializeWS<dataContractType>(dataContractType[] dataContractObjects, string boundStr = "\"")
            where dataContractType : class
        {
            // The empty result uses the same boundStr quoting as the rows.
            string emptyJson = "{" + boundStr + "total" + boundStr + ":0," + boundStr + "rows" + boundStr + ":[]}";
            if (dataContractObjects == null || dataContractObjects.Length == 0)
                return emptyJson;
            string returnValue = "";
            int dataCount = 0;
            for (int i = 0; i < dataContractObjects.Length; i++)
            {
                dataContractType value = dataContractObjects[i];
                try
                {
                    string str = SerializeWS<dataContractType>(value, boundStr);
                    if (!string.IsNullOrEmpty(str))
                    {
                        returnValue += str + ",";
                        dataCount += 1;
                    }
                }
                catch { }
            }
            if (string.IsNullOrEmpty(returnValue))
                return emptyJson;
            returnValue = "{" + boundStr + "total" + boundStr + ":" + dataCount.ToString() + "," + boundStr + "rows" + boundStr + ":[" + returnValue.Substring(0, returnValue.Length - 1) + "]}";
            return returnValue;
        }
        /// <summary>
        /// Serialize a list to Json string with paging info
        /// </summary>
        /// <typeparam name="dataContractType">the target list type</typeparam>
        /// <param name="dataContractObjects">a target object</param>
        /// <param name="pageSize">the count of data on one page</param>
        /// <param name="pageIndex">the index of the page</param>
        /// <param name="boundStr">用于转义Json属性的符号</param>
        /// <returns>Json string</returns>
        public static string SerializeWS<dataContractType>(dataContractType[] dataContractObjects, int pageSize, int pageIndex, string boundStr = "\"")
            where dataContractType : class
        {
            string emptyJson = "{" + boundStr + "total" + boundStr + ":0," + boundStr + "rows" + boundStr + ":[]}";
            if (dataContractObjects == null || dataContractObjects.Length == 0)
                return emptyJson;
            //set the default value for a invaild parameter
            pageSize = pageSize > 0 ? pageSize : 1;
            pageIndex = pageIndex > 0 ? pageIndex : 1;
            //calculate the max pages
            int maxPageIndex = dataContractObjects.Length / pageSize;
            maxPageIndex = (dataContractObjects.Length % pageSize > 0) ? maxPageIndex + 1 : maxPageIndex;
            //set the default pageIndex for the input pageIndex overflow
            pageIndex = pageIndex > maxPageIndex ? maxPageIndex : pageIndex;
            int fromIndex = (pageIndex - 1) * pageSize;   //start copy from Index 
            int takeCount = (fromIndex + pageSize > dataContractObjects.Length) ? dataContractObjects.Length - fromIndex : pageSize; //the total count of data pass to rows
            string serializedStr = SerializeWS<dataContractType>(dataContractObjects.ToList().GetRange(fromIndex, takeCount).ToArray(), boundStr);
            int symbleAt = serializedStr.IndexOf(',', 9);
            // The replacement keeps boundStr quoting. Offset 9 assumes a one-character boundStr. A
            // longer one moves where the comma search starts.
            return serializedStr.Replace(serializedStr.Substring(0, symbleAt), "{" + boundStr + "total" + boundStr + ":" + dataContractObjects.Length.ToString());
        }
        /// <summary>
        /// Serialize a <see cref="Tree"/> to json string
        /// for createing tree design
        /// </summary>
        /// <typeparam name="TreeNodeDataType">the target tree type</typeparam>
        /// <param name="tree">a <see cref="Tree"/> object</param>
        /// <returns>tree json</returns>
        public static string SerializeTreeWS<TreeNodeDataType>(Tree<TreeNodeDataType> tree)
            where TreeNodeDataType : class
        {
            if (tree == null || tree.Leaves.Count == 0)
                return "[{\"id\":-1,\"NodeName\":\"Menu Root\"}]";
            string returnValue = "[{\"id\":-1,\"NodeName\":\"Menu Root\",\"children\":[";
            foreach (TreeNode<TreeNodeDataType> subTree in tree.Leaves)
            {
                string subStr = SerializeTreeNodeWS<TreeNodeDataType>(subTree);
                if (!string.IsNullOrEmpty(subStr))
                {
                    returnValue += subStr + ",";
                }
            }
            if (returnValue.EndsWith(","))
                returnValue = returnValue.Substring(0, returnValue.Length - 1);
            returnValue += "]}]";
            return returnValue;
        }
        /// <summary>
        /// Serialize a <see cref="Dictionary"/> to Json string
        /// </summary>
        /// <typeparam name="keyDataContractType">the dictionary key object type</typeparam>
        /// <typeparam name="subDataContractType">the dictionary value which is a list type</typeparam>
        /// <param name="dataSource">the source object you need to serialize</param>
        /// <returns>a json string</returns>
        public static string SerializeWS<keyDataContractType, subDataContractType>(Dictionary<keyDataContractType, List<subDataContractType>> dataSource)
            where keyDataContractType : class
            where subDataContractType : class
        {
            if (dataSource == null || dataSource.Count == 0)
                return "{\"total\":0,\"rows\":[{\"SubDatas\":[]}]}";
            string returnValue = "";
            int toTalCount = 0;
            foreach (keyDataContractType item in dataSource.Keys)
            {
                try
                {
                    string main = SerializeWS<keyDataContractType>(item);
                    if (!string.IsNullOrEmpty(main))
                    {
                        string subs = "";
                        foreach (subDataContractType si in dataSource[item])
                        {
                            try
                            {
                                string subTemp = SerializeWS<subDataContractType>(si);
                                if (!string.IsNullOrEmpty(subTemp))
                                {
                                    subs += subTemp + ",";
                                }
                            }
                            catch { }
                        }
                        if (!string.IsNullOrEmpty(subs))
                            subs = "[" + subs.Substring(0, subs.Length - 1) + "]";
                        else
                            subs = "[]";
                        //Replace property "SubDatas" into json string
                        main = main.Insert(main.Length - 1, ",\"SubDatas\":" + subs);
                        returnValue += main + ",";
                        toTalCount += 1;
                    }
                }
                catch { }
            }
            if (string.IsNullOrEmpty(returnValue))
                return "{\"total\":0,\"rows\":[{\"SubDatas\":[]}]}";
            returnValue = "{\"total\":" + toTalCount.ToString() + ",\"rows\":[" + returnValue.Substring(0, returnValue.Length - 1) + "]}";
            return returnValue;
        }
        /// <summary>
        /// Serialize a <see cref="Dictionary"/> to Json string
        /// paging is supported
        /// </summary>
        /// <typeparam name="keyDataContractType">the dictionary key object type</typeparam>
        /// <typeparam name="subDataContractType">the dictionary value which is a list type</typeparam>
        /// <param name="dataSource">the source object you need to serialize</param>
        /// <param name="pageSize"> the count of the data display one page</param>
        /// <param name="pageIndex">the number of the showing page</param>
        /// <returns>a json string</returns>
        public static string SerializeWS<keyDataContractType, subDataContractType>(Dictionary<keyDataContractType, List<subDataContractType>> dataSource, int pageSize, int pageIndex)
            where keyDataContractType : class
            where subDataContractType : class
        {
            if (dataSource == null || dataSource.Count == 0)
                return "{\"total\":0,\"rows\":[{\"SubDatas\":[]}]}";
            //set the default value for a invaild parameter
            pageSize = pageSize > 0 ? pageSize : 1;
            pageIndex = pageIndex > 0 ? pageIndex : 1;
            //calculate the max pages
            int maxPageIndex = dataSource.Count / pageSize;
            maxPageIndex = (dataSource.Count % pageSize > 0) ? maxPageIndex + 1 : maxPageIndex;
            //set the default pageIndex for the input pageIndex overflow
            pageIndex = pageIndex > maxPageIndex ? maxPageIndex : pageIndex;
            int fromIndex = (pageIndex - 1) * pageSize;   //start copy from Index 
            int takeCount = (fromIndex + pageSize > dataSource.Count) ? dataSource.Count - fromIndex : pageSize; //the total count of data pass to rows
            Dictionary<keyDataContractType, List<subDataContractType>> targetKV = new Dictionary<keyDataContractType, List<subDataContractType>>();
            List<KeyValuePair<keyDataContractType, List<subDataContractType>>> templist = dataSource.ToList();
            for(int i = fromIndex; i < fromIndex + takeCount; i ++)
            {
                targetKV.Add(templist[i].Key, templist[i].Value);
            }
            string serializedStr = SerializeWS<keyDataContractType, subDataContractType>(targetKV);
            int symbleAt = serializedStr.IndexOf(',', 9);
            // The rebuilt total uses plain quotes, matching the output of the dictionary WS
            // method.
            return serializedStr.Replace(serializedStr.Substring(0, symbleAt), "{\"total\":" + dataSource.Count.ToString());
        }
        /// <summary>
        /// 树结构json序列化
        /// </summary>
        /// <typeparam name="TreeNodeDataType"><see cref="TreeNode"/>数据类型</typeparam>
        /// <param name="treeNode"><see cref="TreeNode"/>类型数据</param>
        /// <returns>序列化后的字符串</returns>
        private static string SerializeTreeNodeWS<TreeNodeDataType>(TreeNode<TreeNodeDataType> treeNode)
            where TreeNodeDataType : class
        {
            if (treeNode == null)
                return string.Empty;
            if (treeNode.Node == null)
                return string.Empty;
            bool hasSubNodes = treeNode.SubNodes != null && treeNode.SubNodes.Count > 0;
            string returnValue = SerializeTreeNodeDataWS<TreeNodeDataType>(treeNode.Node);
            if (!string.IsNullOrEmpty(returnValue) && hasSubNodes)
            {
                returnValue = returnValue.Substring(0, returnValue.Length - 1) + ",\"children\":[";
                foreach (TreeNode<TreeNodeDataType> subTree in treeNode.SubNodes)
                {
                    string subStr = SerializeTreeNodeWS<TreeNodeDataType>(subTree);
                    if (!string.IsNullOrEmpty(subStr))
                    {
                        returnValue += subStr + ",";
                    }
                }
                if (returnValue.EndsWith(","))
                    returnValue = returnValue.Substring(0, returnValue.Length - 1);
                returnValue += "]}";
            }
            return returnValue;
        }
        /// <summary>
        /// 树节点数据序列化
        /// </summary>
        /// <typeparam name="TreeNodeDataType">树节点数据类型</typeparam>
        /// <param name="treeNodeData">树节点数据实例</param>
        /// <returns>序列化后的字符串</returns>
        private static string SerializeTreeNodeDataWS<TreeNodeDataType>(TreeNodeDataType treeNodeData)
            where TreeNodeDataType : class
        {
            if (treeNodeData == null)
                return string.Empty;

            // reflection type
            Type dataType = treeNodeData.GetType();
            // 获取原对象属性
            PropertyInfo[] dataProperties = dataType.GetProperties();
            bool flagSetedKeyID = false;
            foreach (PropertyInfo prop in dataProperties)
            {
                if (prop.Name == "DBID")
                {
                    flagSetedKeyID = true;
                    break;
                }
            }
            if (!flagSetedKeyID)
            {
                throw new ArgumentException("Invalid TreeNode Object.\nthis exception occurs when TreeNode object you have setted has no DBID property.\nto fix this problem,check TreeNode object you have passed whether have DBID property.");
            }

            string returnValue = "";     //json序列化结果字符串
            foreach (PropertyInfo prop in dataProperties)
            {
                #region serialize node
                object pValue = prop.GetValue(treeNodeData, null);
                string proStr;
                if (pValue is DateTime? && pValue != null)
                    proStr = ((DateTime?)pValue).Value.ToString("yyyy-MM-dd HH:mm:ss");
                else if (pValue is DateTime)
                    proStr = ((DateTime)pValue).ToString("yyyy-MM-dd HH:mm:ss");
                else
                    proStr = pValue == null ? "" : pValue.ToString();
                // Only the DBID check applies here, with no mapping attributes needed. DBID is
                // still written unquoted as "id".
                if (prop.Name == "DBID") returnValue += "\"id\":" + proStr + ",";
                else returnValue += "\"" + prop.Name + "\":\"" + EscapeValue(proStr) + "\",";
                #endregion
            }

            if (!string.IsNullOrEmpty(returnValue))
            {
                returnValue = "{" + returnValue.Substring(0, returnValue.Length - 1) + "}";
            }
            return returnValue;
        }
        #endregion
        #region 使用反射实现的序列化"实体"对象
        /// <summary>
        /// 使用反射实现的序列化对象
        /// </summary>
        /// <typeparam name="T">Json来源类型</typeparam>
        /// <param name="data">要序列化的对象实例</param>
        /// <returns>Json格式字符串</returns>
        public static string SerializeObject<T>(T data)
            where T : class
        {
            // Starts as null, so an object with no public properties returns null instead of an
            // empty string.
            string returnValue = null;

            #region 空判断

            if (data == null)
                throw new ArgumentNullException("data");

            #endregion

            //取得对象的所有属性
            var props = data.GetType().GetProperties();

            foreach (PropertyInfo prop in props)
            {
                //返回属性值
                returnValue += "\"" + prop.Name + "\":" + WrapPropertyValue(prop.PropertyType,prop.GetValue(data,null)) + ",";
            }

            if (!string.IsNullOrEmpty(returnValue))
            {
                returnValue = "{" + returnValue.Substring(0, returnValue.Length - 1) + "}";
            }

            return returnValue;
        }

        /// <summary>
        /// Escapes backslashes and quotes, so a value stays one JSON string.
        /// </summary>
        private static string EscapeValue(string value)
        {
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        /// <summary>
        /// 包裹属性的值，以使得序列化的值可以适应Json
        /// </summary>
        /// <param name="propType">属性类型</param>
        /// <param name="pValue">要包裹的属性值</param>
        /// <returns></returns>
        private static string WrapPropertyValue(Type propType, object pValue)
        {
            string returnValue;
            // Dates use HelperRoutines.DateTimeFormatString here, not the fixed pattern used by
            // the other methods.
            if (pValue is DateTime? && pValue != null)
                returnValue = "\"" + ((DateTime?)pValue).Value.ToString(HelperRoutines.DateTimeFormatString) + "\"";
            else if (pValue is DateTime)
                returnValue = "\"" + ((DateTime)pValue).ToString(HelperRoutines.DateTimeFormatString) + "\"";
            else if (pValue == null)
                returnValue = "null";
            else
            {
                // Any runtime type name containing "string", "datetime" or "char" is quoted and
                // escaped, as are enum names. Booleans are written as true/false, numbers in the
                // invariant culture, and other objects and lists as nested JSON.
                string s1 = pValue.GetType().ToString().ToLower();
                if (s1.IndexOf("string") > -1 || s1.IndexOf("datetime")>-1 || s1.IndexOf("char")>-1 || pValue is Enum)
                    returnValue = "\"" + EscapeValue(pValue.ToString()) + "\"";
                else if (pValue is bool)
                    returnValue = (bool)pValue ? "true" : "false";
                else if (pValue is IConvertible)
                    returnValue = Convert.ToString(pValue, CultureInfo.InvariantCulture);
                else
                    returnValue = HelperRoutines.SerializeToJSONEx(pValue, true, true);
            }
            return returnValue;
        }
        #endregion
    }
}
