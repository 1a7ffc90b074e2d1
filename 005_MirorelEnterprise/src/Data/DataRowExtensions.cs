/*
 * Fills a new model instance from a DataRow by reflection. Each public, writable, non-indexer
 * property is matched to a column of the same name, and the column's value is converted to the
 * property's type.
 */
using System;
using System.Data;
using System.Globalization;
using System.Reflection;

namespace Mirorel.Enterprise.Data
{
    /// <summary>
    /// DataRow 转模型的扩展方法。
    /// </summary>
    public static class DataRowExtensions
    {
        /// <summary>
        /// 把数据行按列名（不分大小写）填入模型的同名可写属性；DBNull 留为默认值。
        /// </summary>
        /// <typeparam name="T">模型类型</typeparam>
        /// <param name="row">数据行</param>
        /// <returns>模型</returns>
        public static T ToMySqlModel<T>(this DataRow row) where T : new()
        {
            T model = new T();

            foreach (PropertyInfo property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanWrite || property.GetIndexParameters().Length > 0 || !row.Table.Columns.Contains(property.Name))
                    continue;

                object value = row[property.Name];
                if (value == null || value == DBNull.Value)
                    continue;

                // A nullable property converts to its underlying type, so an int? property fills
                // the same way as an int.
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;

                // Conversion order: assign directly when the type already matches, format a
                // DateTime as text in the shared format, build an enum from its numeric value,
                // parse a Guid from its text, and otherwise use Convert.ChangeType with invariant
                // culture, which throws when no conversion exists.
                if (type.IsInstanceOfType(value))
                    property.SetValue(model, value, null);
                else if (type == typeof(string))
                    property.SetValue(model, value is DateTime ? ((DateTime)value).ToString(HelperRoutines.DateTimeFormatString, CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture), null);
                else if (type.IsEnum)
                    property.SetValue(model, Enum.ToObject(type, value), null);
                else if (type == typeof(Guid))
                    property.SetValue(model, new Guid(value.ToString()), null);
                else
                    property.SetValue(model, Convert.ChangeType(value, type, CultureInfo.InvariantCulture), null);
            }

            return model;
        }
    }
}
