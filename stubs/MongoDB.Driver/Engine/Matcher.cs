// In-memory stand-in for the MongoDB legacy driver and server: the server's query matcher.
// Evaluates query documents on dotted paths through sub-documents and arrays: equality (null = null or missing),
// $eq $ne $gt $gte $lt $lte $in $nin $exists $not $regex/regular expressions, $and $or $nor.
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;

namespace MongoDB.Driver.Engine
{
    internal static class Matcher
    {
        public static bool Matches(BsonDocument document, BsonDocument query)
        {
            if (query == null)
                return true;
            foreach (var element in query)
            {
                switch (element.Name)
                {
                    case "$and":
                        if (!element.Value.AsBsonArray.All(q => Matches(document, q.AsBsonDocument))) return false;
                        break;
                    case "$or":
                        if (!element.Value.AsBsonArray.Any(q => Matches(document, q.AsBsonDocument))) return false;
                        break;
                    case "$nor":
                        if (element.Value.AsBsonArray.Any(q => Matches(document, q.AsBsonDocument))) return false;
                        break;
                    // Other top-level operators, such as $where or $text, fall through to this
                    // branch in this stub and are looked up as a field of that name, while the
                    // server evaluates them as operators.
                    default:
                        if (!MatchCondition(Resolve(document, element.Name), element.Value)) return false;
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Values found at a dotted path; a missing field gives a null entry. Arrays of documents are walked
        /// element by element, and a numeric part indexes an array.
        /// </summary>
        public static List<BsonValue> Resolve(BsonValue value, string path)
        {
            var found = new List<BsonValue>();
            Collect(value, path.Split('.'), 0, found);
            return found;
        }

        private static void Collect(BsonValue value, string[] parts, int index, List<BsonValue> found)
        {
            if (index == parts.Length)
            {
                found.Add(value);
                return;
            }
            if (value is BsonDocument)
            {
                BsonValue child;
                Collect(((BsonDocument)value).TryGetValue(parts[index], out child) ? child : null, parts, index + 1, found);
                return;
            }
            if (value is BsonArray)
            {
                var array = (BsonArray)value;
                int position;
                if (int.TryParse(parts[index], out position))
                {
                    Collect(position < array.Count ? array[position] : null, parts, index + 1, found);
                    return;
                }
                bool walked = false;
                foreach (var item in array)
                {
                    if (item is BsonDocument)
                    {
                        walked = true;
                        Collect(item, parts, index, found);
                    }
                }
                if (!walked)
                    found.Add(null);
                return;
            }
            found.Add(null);
        }

        /// <summary>
        /// The candidates a condition is tested on: each value, and each element of an array value.
        /// </summary>
        private static IEnumerable<BsonValue> Expand(List<BsonValue> values)
        {
            foreach (var value in values)
            {
                yield return value;
                if (value is BsonArray)
                    foreach (var item in (BsonArray)value)
                        yield return item;
            }
        }

        public static bool IsOperatorDocument(BsonValue value)
        {
            var document = value as BsonDocument;
            return document != null && document.ElementCount > 0 && document.GetElement(0).Name.StartsWith("$");
        }

        public static bool MatchCondition(List<BsonValue> values, BsonValue condition)
        {
            if (IsOperatorDocument(condition))
            {
                var operators = condition.AsBsonDocument;
                foreach (var op in operators)
                {
                    if (op.Name == "$options")
                        continue;
                    if (!MatchOperator(values, op.Name, op.Value, operators))
                        return false;
                }
                return true;
            }
            if (condition.IsBsonRegularExpression)
                return RegexMatch(values, condition.AsBsonRegularExpression);
            return Equal(values, condition);
        }

        private static bool MatchOperator(List<BsonValue> values, string op, BsonValue argument, BsonDocument operators)
        {
            switch (op)
            {
                case "$eq": return Equal(values, argument);
                case "$ne": return !Equal(values, argument);
                case "$gt": return Compare(values, argument, c => c > 0);
                case "$gte": return Compare(values, argument, c => c >= 0);
                case "$lt": return Compare(values, argument, c => c < 0);
                case "$lte": return Compare(values, argument, c => c <= 0);
                case "$in": return In(values, argument.AsBsonArray);
                case "$nin": return !In(values, argument.AsBsonArray);
                case "$exists": return values.Any(v => v != null) == argument.ToBoolean();
                case "$not": return !MatchCondition(values, argument);
                case "$regex":
                    BsonValue options;
                    var regex = argument.IsBsonRegularExpression ? argument.AsBsonRegularExpression
                        : new BsonRegularExpression(argument.AsString, operators.TryGetValue("$options", out options) ? options.AsString : "");
                    return RegexMatch(values, regex);
            }
            // Only the operators listed above are handled in this stub; the server also supports
            // others such as $all, $size, $elemMatch and $type, which throw NotSupportedException
            // here.
            throw new NotSupportedException("The in-memory MongoDB stand-in does not support the query operator " + op + ".");
        }

        private static bool In(List<BsonValue> values, BsonArray choices)
        {
            return choices.Any(c => c.IsBsonRegularExpression ? RegexMatch(values, c.AsBsonRegularExpression) : Equal(values, c));
        }

        private static bool Equal(List<BsonValue> values, BsonValue argument)
        {
            if (argument.IsBsonNull)
                return Expand(values).Any(v => v == null || v.IsBsonNull);
            return Expand(values).Any(v => v != null && SameValue(v, argument));
        }

        public static bool SameValue(BsonValue a, BsonValue b)
        {
            if (a.IsNumeric && b.IsNumeric)
                return a.CompareTo(b) == 0;
            return a.Equals(b);
        }

        private static bool Compare(List<BsonValue> values, BsonValue argument, Func<int, bool> test)
        {
            return Expand(values).Any(v => v != null && !v.IsBsonArray && Comparable(v, argument) && test(v.CompareTo(argument)));
        }

        private static bool Comparable(BsonValue a, BsonValue b)
        {
            return (a.IsNumeric && b.IsNumeric) || a.BsonType == b.BsonType;
        }

        private static bool RegexMatch(List<BsonValue> values, BsonRegularExpression regex)
        {
            var expression = regex.ToRegex();
            return Expand(values).Any(v => v != null && v.IsString && expression.IsMatch(v.AsString));
        }
    }
}
