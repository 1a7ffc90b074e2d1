/*
 * Builds the tail of a MySQL query (a WHERE clause, then an optional ORDER BY and an optional
 * LIMIT) from a DataSearchCondition by reflecting over its public properties. ToMySql first turns
 * the sort fields and paging values into text. It then hands every other property to
 * ParseFieldCondition, which keeps only generic SearchCondition properties and dispatches on the
 * value type to one of the per-type formatters. Each formatter turns a single comparison pattern
 * into a SQL fragment with its literal values written inline, or returns null when the pattern
 * does not apply. Null and empty fragments are dropped, the rest are joined with AND, and the
 * caller's three flags decide which parts appear in the returned string.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Mirorel.Enterprise.Data
{
    /// <summary>
    /// Holds no state, so every call works only on the condition object passed in.
    /// </summary>
    public static class SqlDataSearchConditionSerializer
    {
        /// <summary>
        /// The result always starts with a space and is never empty. With no usable conditions and
        /// both flags on, it is " WHERE 1=1 " plus any ORDER BY and LIMIT. Passing whereExists as
        /// false replaces the WHERE keyword with a single space, so the text can follow a clause
        /// the caller writes.
        /// </summary>
        public static String ToMySql(this DataSearchCondition condition, Boolean whereExists = true, Boolean orderExists = true, Boolean limitExists = true)
        {
            // Uses the runtime type, so public properties declared on a derived condition class
            // are included.
            PropertyInfo[] properties = condition.GetType().GetProperties();

            String whereStr = "";
            String orderByStr = "";
            String limitStr = "";

            // Null entries are skipped, and so is any entry whose Order is DontSort. An Order
            // greater than zero becomes ASC and every other sorting value becomes DESC.
            if (condition.SortFields != null)
            {
                for (int i = 0; i < condition.SortFields.Length; i++)
                {
                    if (condition.SortFields[i] != null && condition.SortFields[i].Order != SortOrder.DontSort)
                    {
                        // Each entry is prefixed with a comma. For example, Name ascending then
                        // Age descending builds ",Name ASC,Age DESC".
                        orderByStr += "," + condition.SortFields[i].Field + " " + (condition.SortFields[i].Order > 0 ? "ASC" : "DESC");
                    }
                }
            }

            if (!String.IsNullOrEmpty(orderByStr))
            {
                // Substring(1) drops the leading comma, giving " ORDER BY Name ASC,Age DESC" for
                // the example above.
                orderByStr = " ORDER BY " + orderByStr.Substring(1);
            }


            // PageIndex is 1-based and both values must be positive, or no LIMIT is written.
            // PageIndex 3 with PageSize 20 gives offset (3-1)*20 = 40, so the text is " LIMIT
            // 40,20" in MySQL's offset,count form.
            if (condition.PageSize > 0 && condition.PageIndex > 0)
            {
                limitStr = " LIMIT " + ((condition.PageIndex - 1) * condition.PageSize).ToString() + "," + condition.PageSize;
            }

            foreach (PropertyInfo property in properties)
            {
                // These four properties carry paging and sorting data rather than search criteria,
                // so they never become WHERE terms. Any other property that is not a
                // SearchCondition is rejected inside ParseFieldCondition.
                if (property.Name == "SortFields" ||
                    property.Name == "PageIndex" ||
                    property.Name == "PageSize" ||
                    property.Name == "Total")
                    continue;

                String oneConditionStr = ParseFieldCondition(condition, property);

                if (!String.IsNullOrEmpty(oneConditionStr))
                {
                    // The separator " AND " is five characters long, which is what the
                    // Substring(5) below removes.
                    whereStr += " AND " + oneConditionStr;
                }
            }

            if (!String.IsNullOrEmpty(whereStr))
            {
                // For example, " AND a=1 AND b=2" becomes " WHERE a=1 AND b=2".
                whereStr = (whereExists ? " WHERE " : " ") + (whereStr.Substring(5));
            }
            else
            {
                // The 1=1 placeholder keeps the clause valid when nothing filters, so ORDER BY and
                // LIMIT can still follow it.
                whereStr = (whereExists ? " WHERE " : " ") + "1=1 ";
            }

            // orderByStr and limitStr are still empty when they were not built, so each flag only
            // changes the result when its part has content.
            whereStr += (orderExists ? orderByStr : "") + (limitExists ? limitStr : "");

            return whereStr;
        }

        /// <summary>
        /// Returns one SQL fragment for the property, or null when the property is unset, has the
        /// wrong kind of type, has an Undefined pattern, or has a value type with no formatter.
        /// </summary>
        private static String ParseFieldCondition(DataSearchCondition condition, PropertyInfo property)
        {
            Object propertyValue = property.GetValue(condition, null);

            if (propertyValue == null)
                return null;

            Type propertyType = property.PropertyType;

            // Reads the declared property type, not the runtime value. The type must be generic
            // and its direct base type must be SearchCondition, matched by full name. A type that
            // sits deeper in the hierarchy, or a non-generic one, is ignored.
            if (!propertyType.IsGenericType || propertyType.BaseType.FullName != typeof(SearchCondition).FullName)
            {
                return null;
            }

            SearchCondition searchCondition = propertyValue as SearchCondition;

            if (searchCondition.ComparePattern == ComparePatterns.Undefined)
                return null;

            // IsNull and NotNull are handled before the value type is looked at, so they work for
            // every value type and never read Values.
            if (searchCondition.ComparePattern == ComparePatterns.IsNull)
                return searchCondition.Field + " IS NULL ";
            else if (searchCondition.ComparePattern == ComparePatterns.NotNull)
                return searchCondition.Field + " IS NOT NULL ";

            // The first generic argument picks the formatter. Each branch casts the value to
            // FieldCondition<T> for its matching T, which assumes the property is declared as
            // FieldCondition of that type.
            Type valueType = propertyType.GetGenericArguments()[0];

            if (valueType.FullName == typeof(String).FullName)
            {
                return StringCondition(propertyValue as FieldCondition<String>);
            }
            else if (valueType.FullName == typeof(Int32).FullName)
            {
                return IntCondition(propertyValue as FieldCondition<Int32>);
            }
            else if (valueType.FullName == typeof(Single).FullName)
            {
                return FloatCondition(propertyValue as FieldCondition<Single>);
            }
            else if (valueType.FullName == typeof(Double).FullName)
            {
                return DoubleCondition(propertyValue as FieldCondition<Double>);
            }
            else if (valueType.FullName == typeof(Decimal).FullName)
            {
                return DecimalCondition(propertyValue as FieldCondition<Decimal>);
            }
            else if (valueType.FullName == typeof(Boolean).FullName)
            {
                return BoolCondition(propertyValue as FieldCondition<Boolean>);
            }
            else if (valueType.FullName == typeof(DateTime).FullName)
            {
                return DateTimeCondition(propertyValue as FieldCondition<DateTime>);
            }


            // Value types without a branch here, for example Int64, produce no fragment, so the
            // property is skipped.
            return null;
        }

        /// <summary>
        /// Single-value patterns read only Values[0], and Between reads Values[0] and Values[1].
        /// For example, Field "age" with Values {18, 30} under Between gives "age BETWEEN 18 AND
        /// 30".
        /// </summary>
        private static String IntCondition(FieldCondition<Int32> condition)
        {
            switch (condition.ComparePattern)
            {
                case ComparePatterns.Between:
                    return condition.Field + " BETWEEN " + condition.Values[0].ToString() + " AND " + condition.Values[1].ToString();
                case ComparePatterns.EQ:
                    return condition.Field + "=" + condition.Values[0].ToString();
                case ComparePatterns.GE:
                    return condition.Field + ">=" + condition.Values[0].ToString();
                case ComparePatterns.GT:
                    return condition.Field + ">" + condition.Values[0].ToString();
                case ComparePatterns.In:
                    String inStr = "";
                    for (int i = 0; i < condition.Values.Length; i++)
                    {
                        inStr += "," + condition.Values[i].ToString();
                    }
                    // An empty Values array turns into "IN (NULL)". That comparison is never true
                    // in SQL, so an empty In list matches no rows instead of breaking the query.
                    inStr = inStr.Length > 0 ? inStr.Substring(1) : "NULL";
                    return condition.Field + " IN (" + inStr + ")";
                case ComparePatterns.LE:
                    return condition.Field + "<=" + condition.Values[0].ToString();
                case ComparePatterns.LT:
                    return condition.Field + "<" + condition.Values[0].ToString();
                case ComparePatterns.NotIn:
                    String notInStr = "";
                    for (int i = 0; i < condition.Values.Length; i++)
                    {
                        notInStr += "," + condition.Values[i].ToString();
                    }
                    // An empty NotIn list returns null, so the whole condition is dropped and
                    // filters nothing.
                    if (notInStr.Length == 0) return null;
                    notInStr = notInStr.Substring(1);
                    return condition.Field + " NOT IN (" + notInStr + ")";
                case ComparePatterns.NEQ:
                    return condition.Field + "<>" + condition.Values[0].ToString();
                // Like, Matchs and any other pattern without a case above yield no fragment for
                // integers.
                default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// InvariantCulture writes a period as the decimal separator whatever the thread culture
        /// is, so 1.5f becomes "1.5" and never "1,5". The patterns and the empty-list rules are the
        /// same as for integers.
        /// </summary>
        private static String FloatCondition(FieldCondition<Single> condition)
        {
            switch (condition.ComparePattern)
            {
                case ComparePatterns.Between:
                    return condition.Field + " BETWEEN " + condition.Values[0].ToString(CultureInfo.InvariantCulture) + " AND " + condition.Values[1].ToString(CultureInfo.InvariantCulture);
                case ComparePatterns.EQ:
                    return condition.Field + "=" + condition.Values[0].ToString(CultureInfo.InvariantCulture);
                case ComparePatterns.GE:
                    return condition.Field + ">=" + condition.Values[0].ToString(CultureInfo.InvariantCulture);
                case ComparePatterns.GT:
                    return condition.Field + ">" + condition.Values[0].ToString(CultureInfo.InvariantCulture);
                case ComparePatterns.In:
                    {
                        String inStr = "";
                        for (int i = 0; i < condition.Values.Length; i++)
                        {
                            inStr += "," + condition.Values[i].ToString(CultureInfo.InvariantCulture);
                        }
                        inStr = inStr.Length > 0 ? inStr.Substring(1) : "NULL";
                        return condition.Field + " IN (" + inStr + ")";
                    }
                case ComparePatterns.LE:
                    return condition.Field + "<=" + condition.Values[0].ToString(CultureInfo.InvariantCulture);
                case ComparePatterns.LT:
                    return condition.Field + "<" + condition.Values[0].ToString(CultureInfo.InvariantCulture);
                case ComparePatterns.NotIn:
                    {
                        String notInStr = "";
                        for (int i = 0; i < condition.Values.Length; i++)
                        {
                            notInStr += "," + condition.Values[i].ToString(CultureInfo.InvariantCulture);
                        }
                        if (notInStr.Length == 0) return null;
                        notInStr = notInStr.Substring(1);
                        return condition.Field + " NOT IN (" + notInStr + ")";
                    }
                case ComparePatterns.NEQ:
                    return condition.Field + "<>" + condition.Values[0].ToString(CultureInfo.InvariantCulture);
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Same pattern handling and invariant formatting as FloatCondition, applied to double
        /// values.
        /// </summary>
        private static String DoubleCondition(FieldCondition<Double> condition)
        {
            switch (condition.ComparePattern)
            {
                case ComparePatterns.Between:
                    return condition.Field + " BETWEEN " + condition.Values[0].ToString(CultureInfo.InvariantCulture) + " AND " + condition.Values[1].ToString(CultureInfo.InvariantCulture);
                case ComparePatterns.EQ:
                    return condition.Field + "=" + condition.Values[0].ToString(CultureInfo.InvariantCulture);
                case ComparePatterns.GE:
                    return condition.Field + ">=" + condition.Values[0].ToString(CultureInfo.InvariantCulture);
                case ComparePatterns.GT:
                    return condition.Field + ">" + condition.Values[0].ToString(CultureInfo.InvariantCulture);
                case ComparePatterns.In:
                    {
                        String inStr = "";
                        for (int i = 0; i < condition.Values.Length; i++)
                        {
                            inStr += "," + condition.Values[i].ToString(CultureInfo.InvariantCulture);
                        }
                        inStr = inStr.Length > 0 ? inStr.Substring(1) : "NULL";
                        return condition.Field + " IN (" + inStr + ")";
                    }
                case ComparePatterns.LE:
                    return condition.Field + "<=" + condition.Values[0].ToString(CultureInfo.InvariantCulture);
                case ComparePatterns.LT:
                    return condition.Field + "<" + condition.Values[0].ToString(CultureInfo.InvariantCulture);
                case ComparePatterns.NotIn:
                    {
                        String notInStr = "";
                        for (int i = 0; i < condition.Values.Length; i++)
                        {
                            notInStr += "," + condition.Values[i].ToString(CultureInfo.InvariantCulture);
                        }
                        if (notInStr.Length == 0) return null;
                        notInStr = notInStr.Substring(1);
                        return condition.Field + " NOT IN (" + notInStr + ")";
                    }
                case ComparePatterns.NEQ:
                    return condition.Field + "<>" + condition.Values[0].ToString(CultureInfo.InvariantCulture);
                default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// Same rules as the other numeric formatters. Decimal formatting keeps the value's scale,
        /// so 2.50m is written as "2.50".
        /// </summary>
        private static String DecimalCondition(FieldCondition<Decimal> condition)
        {
            switch (condition.ComparePattern)
            {
                case ComparePatterns.Between:
                    return condition.Field + " BETWEEN " + condition.Values[0].ToString(CultureInfo.InvariantCulture) + " AND " + condition.Values[1].ToString(CultureInfo.InvariantCulture);
                case ComparePatterns.EQ:
                    return condition.Field + "=" + condition.Values[0].ToString(CultureInfo.InvariantCulture);
                case ComparePatterns.GE:
                    return condition.Field + ">=" + condition.Values[0].ToString(CultureInfo.InvariantCulture);
                case ComparePatterns.GT:
                    return condition.Field + ">" + condition.Values[0].ToString(CultureInfo.InvariantCulture);
                case ComparePatterns.In:
                    String inStr = "";
                    for (int i = 0; i < condition.Values.Length; i++)
                    {
                        inStr += "," + condition.Values[i].ToString(CultureInfo.InvariantCulture);
                    }
                    inStr = inStr.Length > 0 ? inStr.Substring(1) : "NULL";
                    return condition.Field + " IN (" + inStr + ")";
                case ComparePatterns.LE:
                    return condition.Field + "<=" + condition.Values[0].ToString(CultureInfo.InvariantCulture);
                case ComparePatterns.LT:
                    return condition.Field + "<" + condition.Values[0].ToString(CultureInfo.InvariantCulture);
                case ComparePatterns.NotIn:
                    String notInStr = "";
                    for (int i = 0; i < condition.Values.Length; i++)
                    {
                        notInStr += "," + condition.Values[i].ToString(CultureInfo.InvariantCulture);
                    }
                    if (notInStr.Length == 0) return null;
                    notInStr = notInStr.Substring(1);
                    return condition.Field + " NOT IN (" + notInStr + ")";
                case ComparePatterns.NEQ:
                    return condition.Field + "<>" + condition.Values[0].ToString(CultureInfo.InvariantCulture);
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Only EQ and NEQ produce text, with true written as 1 and false as 0. Every other
        /// pattern, listed or not, returns null, so it adds no filter.
        /// </summary>
        private static String BoolCondition(FieldCondition<Boolean> condition)
        {
            switch (condition.ComparePattern)
            {
                case ComparePatterns.EQ:
                    return condition.Field + "=" + (condition.Values[0] ? "1" : "0");
                case ComparePatterns.NEQ:
                    return condition.Field + "<>" + (condition.Values[0] ? "1" : "0");
                case ComparePatterns.LT:
                case ComparePatterns.Matchs:
                case ComparePatterns.Between:
                case ComparePatterns.NotNull:
                case ComparePatterns.In:
                case ComparePatterns.IsNull:
                case ComparePatterns.Like:
                case ComparePatterns.LE:
                case ComparePatterns.GE:
                case ComparePatterns.NotIn:
                case ComparePatterns.Undefined:
                case ComparePatterns.Exists:
                case ComparePatterns.NotExists:
                    return null;
                default:
                    break;
            }
            return null;
        }

        private static String DateTimeCondition(FieldCondition<DateTime> condition)
        {
            switch (condition.ComparePattern)
            {
                case ComparePatterns.Between:
                    // Dates are formatted by HelperRoutines.ToDateTimeString with "en" and wrapped
                    // in single quotes, because MySQL compares dates as quoted literals.
                    return condition.Field + " BETWEEN '" + HelperRoutines.ToDateTimeString(condition.Values[0], "en") + "' AND '" + HelperRoutines.ToDateTimeString(condition.Values[1], "en") + "'";
                case ComparePatterns.EQ:
                    return condition.Field + "= '" + HelperRoutines.ToDateTimeString(condition.Values[0], "en") + "'";
                case ComparePatterns.GE:
                    return condition.Field + ">= '" + HelperRoutines.ToDateTimeString(condition.Values[0], "en") + "'";
                case ComparePatterns.GT:
                    return condition.Field + "> '" + HelperRoutines.ToDateTimeString(condition.Values[0], "en") + "'";
                // Like the numeric In case, an empty list gives "IN (NULL)", while an empty NotIn
                // below returns null.
                case ComparePatterns.In:
                    String inStr = "";
                    for (int i = 0; i < condition.Values.Length; i++)
                    {
                        inStr += ",'" + HelperRoutines.ToDateTimeString(condition.Values[i], "en") + "'";
                    }
                    inStr = inStr.Length > 0 ? inStr.Substring(1) : "NULL";
                    return condition.Field + " IN (" + inStr + ")";
                case ComparePatterns.LE:
                    return condition.Field + "<= '" + HelperRoutines.ToDateTimeString(condition.Values[0], "en") + "'";
                case ComparePatterns.LT:
                    return condition.Field + "< '" + HelperRoutines.ToDateTimeString(condition.Values[0], "en") + "'";
                case ComparePatterns.NotIn:
                    String notInStr = "";
                    for (int i = 0; i < condition.Values.Length; i++)
                    {
                        notInStr += ",'" + HelperRoutines.ToDateTimeString(condition.Values[i], "en") + "'";
                    }
                    if (notInStr.Length == 0) return null;
                    notInStr = notInStr.Substring(1);
                    return condition.Field + " NOT IN (" + notInStr + ")";
                case ComparePatterns.NEQ:
                    return condition.Field + "<> '" + HelperRoutines.ToDateTimeString(condition.Values[0], "en") + "'";

                default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// Doubles every backslash and every single quote so the value can sit inside a quoted
        /// MySQL literal. For example, O'Brien\x becomes O''Brien\\x. A null input returns null,
        /// and C# concatenation turns that into an empty literal, so EQ with a null value yields
        /// "Field= ''".
        /// </summary>
        internal static String EscapeString(String value)
        {
            if (value == null)
                return null;

            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Every string value is passed through EscapeString and wrapped in single quotes. The
        /// numeric rules for empty In and NotIn lists apply here too.
        /// </summary>
        private static String StringCondition(FieldCondition<String> condition)
        {
            switch (condition.ComparePattern)
            {
                case ComparePatterns.Between:
                    return condition.Field + " BETWEEN '" + EscapeString(condition.Values[0]) + "' AND '" + EscapeString(condition.Values[1]) + "'";
                case ComparePatterns.EQ:
                    return condition.Field + "= '" + EscapeString(condition.Values[0]) + "'";
                case ComparePatterns.GE:
                    return condition.Field + ">= '" + EscapeString(condition.Values[0]) + "'";
                case ComparePatterns.GT:
                    return condition.Field + "> '" + EscapeString(condition.Values[0]) + "'";
                case ComparePatterns.In:
                    String inStr = "";
                    for (int i = 0; i < condition.Values.Length; i++)
                    {
                        inStr += ",'" + EscapeString(condition.Values[i]) + "'";
                    }
                    inStr = inStr.Length > 0 ? inStr.Substring(1) : "NULL";
                    return condition.Field + " IN (" + inStr + ")";
                case ComparePatterns.LE:
                    return condition.Field + "<= '" + EscapeString(condition.Values[0]) + "'";
                case ComparePatterns.LT:
                    return condition.Field + "< '" + EscapeString(condition.Values[0]) + "'";
                case ComparePatterns.NotIn:
                    String notInStr = "";
                    for (int i = 0; i < condition.Values.Length; i++)
                    {
                        notInStr += ",'" + EscapeString(condition.Values[i]) + "'";
                    }
                    if (notInStr.Length == 0) return null;
                    notInStr = notInStr.Substring(1);
                    return condition.Field + " NOT IN (" + notInStr + ")";
                // Matchs and Like share this branch. A value that contains %, _ or [ is used as a
                // ready-made pattern. Any other value is wrapped in % for a substring match, so
                // "abc" gives "LIKE '%abc%'" while "ab%" gives "LIKE 'ab%'".
                case ComparePatterns.Matchs:
                case ComparePatterns.Like:
                    if (condition.Values[0] != null)
                    {
                        if (condition.Values[0].Contains("%") ||
                            condition.Values[0].Contains("_") ||
                            condition.Values[0].Contains("[") ||
                            condition.Values[0].Contains("[^") ||
                            condition.Values[0].Contains("[!")
                            )
                        {
                            return condition.Field + " LIKE '" + EscapeString(condition.Values[0]) + "'";
                        }
                    }

                    // A null value skips the check above and gives "LIKE '%%'", which matches
                    // every non-null value of the field.
                    return condition.Field + " LIKE '%" + EscapeString(condition.Values[0]) + "%'";
                case ComparePatterns.NEQ:
                    return condition.Field + "<> '" + EscapeString(condition.Values[0]) + "'";
                // Patterns without a case, such as Exists, return null and add no filter.
                default:
                    break;
            }

            return null;
        }
    }
}
