/*
 * Turns model objects into MySQL INSERT, UPDATE and DELETE text, using the table name and key list
 * from the type's ModelAttribute. The static constructor reflects once per closed generic type. It
 * takes every public, readable, writable, non-indexer instance property as a column and resolves
 * each comma-separated key name, trimmed and case-insensitive, to one of those columns. Each
 * statement method reads property values from the instance, renders them through ToSqlValue and
 * quotes identifiers with backticks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Mirorel.Enterprise.Data
{
    /// <summary>
    /// 按 ModelAttribute（表名、主键）把模型写成 MySQL 语句。列为模型的可读写公共属性。
    /// </summary>
    /// <typeparam name="T">模型类型</typeparam>
    public class MySqlModelSerializer<T> where T : class
    {
        // 表名、主键与列只取决于类型，每个模型类型反射一次（MySqlModel 每个实例都会创建一个序列化器）
        private static readonly string tableName;
        private static readonly PropertyInfo[] keys;
        private static readonly PropertyInfo[] columns;

        static MySqlModelSerializer()
        {
            // A type without ModelAttribute leaves model null, and a key naming no column makes
            // First throw; either one fails the static constructor, so later uses of this closed
            // type throw TypeInitializationException.
            ModelAttribute model = ModelAttribute.GetInstanceOf(typeof(T));
            tableName = model.TableName;
            columns = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0).ToArray();
            keys = (model.Keys ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(k => columns.First(p => string.Equals(p.Name, k.Trim(), StringComparison.OrdinalIgnoreCase))).ToArray();
        }

        /// <summary>
        /// 增加语句，只写非空字段，以 ';' 结尾。
        /// </summary>
        public string ToInsertSql(T data)
        {
            var names = new List<string>();
            var values = new List<string>();

            foreach (PropertyInfo column in columns)
            {
                object value = column.GetValue(data, null);
                // Null properties are left out, so their columns take the table default.
                if (value == null)
                    continue;
                names.Add("`" + column.Name + "`");
                values.Add(ToSqlValue(value));
            }

            return "INSERT INTO `" + tableName + "` (" + string.Join(",", names) + ") VALUES (" + string.Join(",", values) + ");";
        }

        /// <summary>
        /// 按主键更新非主键字段，以 ';' 结尾。
        /// </summary>
        /// <param name="data">模型</param>
        /// <param name="ignoreNull">true 时只更新非空字段；false 时空字段写为 NULL</param>
        public string ToUpdateSql(T data, bool ignoreNull)
        {
            var sets = new List<string>();

            foreach (PropertyInfo column in columns)
            {
                // Key columns go only in the WHERE clause, never in SET.
                if (keys.Contains(column))
                    continue;
                object value = column.GetValue(data, null);
                if (value == null && ignoreNull)
                    continue;
                // With ignoreNull false, a null value becomes =NULL through ToSqlValue.
                sets.Add("`" + column.Name + "`=" + ToSqlValue(value));
            }

            // 仅有主键列的表：按主键自赋值，更新即为确认该行存在
            if (sets.Count == 0)
                sets.AddRange(keys.Select(k => "`" + k.Name + "`=`" + k.Name + "`"));

            return "UPDATE `" + tableName + "` SET " + string.Join(",", sets) + " WHERE " + this.ToKeysConditionExpr(data) + ";";
        }

        /// <summary>
        /// 按主键删除，以 ';' 结尾。
        /// </summary>
        public string ToDeleteSql(T data)
        {
            return "DELETE FROM `" + tableName + "` WHERE " + this.ToKeysConditionExpr(data) + ";";
        }

        /// <summary>
        /// 主键条件表达式，如 `cmt_id`='1' AND `path`='a'（不含 WHERE）。
        /// </summary>
        public string ToKeysConditionExpr(T data)
        {
            return string.Join(" AND ", keys.Select(k =>
            {
                object value = k.GetValue(data, null);
                // Example: cmt_id 5 and a null path give `cmt_id`=5 AND `path` IS NULL, because =
                // NULL never matches in SQL.
                return "`" + k.Name + "`" + (value == null ? " IS NULL" : "=" + ToSqlValue(value));
            }));
        }

        /// <summary>
        /// 把值写成 MySQL 字面量：字符串转义单引号与反斜杠，日期为 'yyyy-MM-dd HH:mm:ss'，布尔为 1/0。
        /// </summary>
        internal static string ToSqlValue(object value)
        {
            if (value == null)
                return "NULL";
            // Example: true gives 1, and a boxed enum gives its numeric value rather than its
            // name.
            if (value is bool)
                return (bool)value ? "1" : "0";
            if (value is Enum)
                return Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture);
            if (value is DateTime)
                return "'" + ((DateTime)value).ToString(HelperRoutines.DateTimeFormatString, CultureInfo.InvariantCulture) + "'";
            // Byte arrays become hex literals; for example, bytes 0x0A and 0xFF give X'0AFF'.
            if (value is byte[])
                return "X'" + BitConverter.ToString((byte[])value).Replace("-", "") + "'";
            // Numbers are written unquoted with invariant culture, so 1.5 stays 1.5 under any
            // locale.
            if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint ||
                value is long || value is ulong || value is float || value is double || value is decimal)
                return Convert.ToString(value, CultureInfo.InvariantCulture);

            // Everything else, Guid and char included, is written as quoted, escaped text.
            return "'" + SqlDataSearchConditionSerializer.EscapeString(Convert.ToString(value, CultureInfo.InvariantCulture)) + "'";
        }
    }
}
