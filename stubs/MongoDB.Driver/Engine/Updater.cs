// In-memory stand-in for the MongoDB legacy driver and server: the server's update engine.
// Applies $set (dotted paths and the positional "$"), $inc, $addToSet (with $each), $pull (value, document or
// query) and $pullAll to a stored document, and seeds upserted documents from the query's equalities.
using System;
using System.Linq;
using MongoDB.Bson;

namespace MongoDB.Driver.Engine
{
    internal static class Updater
    {
        public static void Apply(BsonDocument document, BsonDocument update, BsonDocument query)
        {
            foreach (var op in update)
            {
                foreach (var field in op.Value.AsBsonDocument)
                {
                    string path = Positional(document, field.Name, query);
                    switch (op.Name)
                    {
                        case "$set":
                            SetPath(document, path, field.Value.DeepClone());
                            break;
                        case "$inc":
                            var current = GetPath(document, path);
                            SetPath(document, path, current == null || current.IsBsonNull ? field.Value : Add(current, field.Value));
                            break;
                        case "$addToSet":
                            var set = GetOrCreateArray(document, path);
                            var each = Matcher.IsOperatorDocument(field.Value) ? field.Value["$each"].AsBsonArray : new BsonArray { field.Value };
                            foreach (var item in each)
                                if (!set.Contains(item))
                                    set.Add(item.DeepClone());
                            break;
                        case "$pull":
                            var pulled = GetPath(document, path) as BsonArray;
                            // A missing field and a field that is not an array are both left
                            // unchanged in this stub, while the server rejects $pull and $pullAll
                            // on an existing field that is not an array.
                            if (pulled != null)
                                foreach (var item in pulled.Where(e => PullMatches(e, field.Value)).ToList())
                                    pulled.Remove(item);
                            break;
                        case "$pullAll":
                            var all = GetPath(document, path) as BsonArray;
                            if (all != null)
                                foreach (var item in all.Where(e => field.Value.AsBsonArray.Any(v => Matcher.SameValue(e, v))).ToList())
                                    all.Remove(item);
                            break;
                        default:
                            // Any other operator throws here, and a replacement-style update fails
                            // with an exception at or before this line; the server supports more
                            // operators, such as $unset, $push and $rename, as well as
                            // whole-document replacement.
                            throw new NotSupportedException("The in-memory MongoDB stand-in does not support the update operator " + op.Name + ".");
                    }
                }
            }
        }

        /// <summary>
        /// A new document for an upsert: the plain equalities of the query (also inside $and).
        /// </summary>
        public static BsonDocument Seed(BsonDocument query)
        {
            var document = new BsonDocument();
            SeedFrom(document, query);
            return document;
        }

        /// <summary>
        /// A field given as {$eq: value} is not copied into the seed in this stub, while the server
        /// seeds an upserted document from $eq conditions just as it does from plain equalities.
        /// </summary>
        private static void SeedFrom(BsonDocument document, BsonDocument query)
        {
            foreach (var element in query)
            {
                if (element.Name == "$and")
                    foreach (var part in element.Value.AsBsonArray)
                        SeedFrom(document, part.AsBsonDocument);
                else if (!element.Name.StartsWith("$") && !element.Value.IsBsonRegularExpression && !Matcher.IsOperatorDocument(element.Value))
                    SetPath(document, element.Name, element.Value.DeepClone());
            }
        }

        /// <summary>
        /// A $pull condition: a document is a query on the array's document elements, an operator document a
        /// condition on each element, anything else a value compared with each element.
        /// </summary>
        private static bool PullMatches(BsonValue element, BsonValue condition)
        {
            if (Matcher.IsOperatorDocument(condition))
                return Matcher.MatchCondition(new System.Collections.Generic.List<BsonValue> { element }, condition);
            if (condition.IsBsonDocument)
                return element.IsBsonDocument && Matcher.Matches(element.AsBsonDocument, condition.AsBsonDocument);
            return Matcher.SameValue(element, condition);
        }

        /// <summary>
        /// Replaces "array.$" by the index of the first element that makes the query match.
        /// </summary>
        private static string Positional(BsonDocument document, string path, BsonDocument query)
        {
            int mark = path.IndexOf(".$");
            // Other positional forms, such as $[] and $[identifier], are returned unchanged in
            // this stub and so become literal field names, while the server updates every element
            // or the filtered elements.
            if (mark < 0 || (mark + 2 < path.Length && path[mark + 2] != '.'))
                return path;
            string prefix = path.Substring(0, mark);
            var array = GetPath(document, prefix) as BsonArray;
            for (int i = 0; array != null && i < array.Count; i++)
            {
                var probe = document.DeepClone().AsBsonDocument;
                SetPath(probe, prefix, new BsonArray { array[i] });
                if (Matcher.Matches(probe, query))
                    return prefix + "." + i + path.Substring(mark + 2);
            }
            throw new InvalidOperationException("The positional operator did not find the match needed from the query.");
        }

        private static BsonValue GetPath(BsonDocument document, string path)
        {
            BsonValue current = document;
            foreach (var part in path.Split('.'))
            {
                BsonValue next = null;
                int index;
                if (current is BsonDocument)
                    ((BsonDocument)current).TryGetValue(part, out next);
                else if (current is BsonArray && int.TryParse(part, out index) && index < ((BsonArray)current).Count)
                    next = ((BsonArray)current)[index];
                if (next == null)
                    return null;
                current = next;
            }
            return current;
        }

        private static void SetPath(BsonDocument document, string path, BsonValue value)
        {
            var parts = path.Split('.');
            BsonValue current = document;
            for (int i = 0; i < parts.Length; i++)
            {
                bool last = i == parts.Length - 1;
                if (current is BsonArray)
                {
                    var array = (BsonArray)current;
                    int index = int.Parse(parts[i]);
                    while (array.Count <= index)
                        array.Add(BsonNull.Value);
                    if (last)
                        array[index] = value;
                    else
                    {
                        if (!(array[index] is BsonDocument) && !(array[index] is BsonArray))
                            array[index] = new BsonDocument();
                        current = array[index];
                    }
                }
                else
                {
                    var parent = current.AsBsonDocument;
                    if (last)
                        parent.Set(parts[i], value);
                    else
                    {
                        BsonValue next;
                        if (!parent.TryGetValue(parts[i], out next) || (!(next is BsonDocument) && !(next is BsonArray)))
                        {
                            next = new BsonDocument();
                            parent.Set(parts[i], next);
                        }
                        current = next;
                    }
                }
            }
        }

        private static BsonArray GetOrCreateArray(BsonDocument document, string path)
        {
            var existing = GetPath(document, path);
            if (existing != null && existing.IsBsonArray)
                return existing.AsBsonArray;
            // A field holding BSON null is replaced by a new array in this stub, while the server
            // rejects $addToSet on any non-array field, null included.
            if (existing != null && !existing.IsBsonNull)
                throw new InvalidOperationException("Cannot apply $addToSet to a non-array field: " + path);
            var created = new BsonArray();
            SetPath(document, path, created);
            return created;
        }

        /// <summary>
        /// Numeric sum keeping the narrowest type: Int32 (widened to Int64 on overflow), Int64 or Double.
        /// </summary>
        public static BsonValue Add(BsonValue a, BsonValue b)
        {
            if (!a.IsNumeric || !b.IsNumeric)
                throw new InvalidOperationException("Cannot add non-numeric values " + a + " and " + b + ".");
            // Decimal128 operands give a Double result in this stub, while the server keeps
            // Decimal128 precision.
            if (a.IsDouble || b.IsDouble || a.IsDecimal128 || b.IsDecimal128)
                return new BsonDouble(a.ToDouble() + b.ToDouble());
            long sum = a.ToInt64() + b.ToInt64();
            if (a.IsInt64 || b.IsInt64 || sum > int.MaxValue || sum < int.MinValue)
                return new BsonInt64(sum);
            return new BsonInt32((int)sum);
        }
    }
}
