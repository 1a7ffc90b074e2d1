/*
 * Parses form text into nullable decimal and date values, turning null or unparsable text into
 * null instead of throwing.
 */
using System;

namespace Mirorel.OA.InterfaceService
{
    /// <summary>
    /// 表单文本转换
    /// </summary>
    public static class WebUtils
    {
        /// <summary>
        /// 文本转为 decimal，不能转换时返回 null
        /// </summary>
        public static decimal? ToDecimal(string value)
        {
            decimal result;
            // TryParse uses the current thread culture for decimal separators and date order.
            if (decimal.TryParse(value, out result)) return result;
            return null;
        }
        /// <summary>
        /// 文本转为日期，不能转换时返回 null
        /// </summary>
        public static DateTime? ToDateTime(string value)
        {
            DateTime result;
            if (DateTime.TryParse(value, out result)) return result;
            return null;
        }
    }
}
