/*
 * Extension helpers that turn typed arrays into BSON values for MongoDB queries and that make user
 * text match literally inside a regex.
 */
using System.Linq;
using System.Text.RegularExpressions;
using MongoDB.Bson;

namespace Mirorel.NoSql
{
    /// <summary>
    /// MongoDB辅助方法
    /// </summary>
    public static class MongoDBHelper
    {
        /// <summary>
        /// 转换为BsonValue数组
        /// </summary>
        public static BsonValue[] ToBsonValueArray<T>(this T[] values)
        {
            // Each element is converted separately by BsonValue.Create.
            return values.Select(v => BsonValue.Create(v)).ToArray();
        }

        /// <summary>
        /// 转换为BsonArray
        /// </summary>
        public static BsonValue ToBsonValue<T>(this T[] values)
        {
            return new BsonArray(values.ToBsonValueArray());
        }

        /// <summary>
        /// 转义正则表达式中的特殊字符，使其按原文匹配
        /// </summary>
        public static string FormatRegexExpression(string value)
        {
            // Regex.Escape backslashes metacharacters, so "a.b" becomes "a\.b" and matches only
            // that text.
            return Regex.Escape(value);
        }
    }
}
