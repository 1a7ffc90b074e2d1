// In-memory stand-in for the MongoDB legacy driver and server: sorting, field selection and the aggregation
// pipeline ($match, $project with $hour/$add, $group with $sum, $sort).
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;

namespace MongoDB.Driver.Engine
{
    internal static class Pipeline
    {
        /// <summary>
        /// Stable sort by a sort document (field → 1 or -1); missing fields sort as null, first when ascending.
        /// </summary>
        public static IEnumerable<BsonDocument> Sort(IEnumerable<BsonDocument> documents, BsonDocument sort)
        {
            if (sort == null || sort.ElementCount == 0)
                return documents;
            return documents.OrderBy(d => d, new SortComparer(sort));
        }

        private class SortComparer : IComparer<BsonDocument>
        {
            private readonly BsonDocument sort;

            public SortComparer(BsonDocument sort)
            {
                this.sort = sort;
            }

            public int Compare(BsonDocument x, BsonDocument y)
            {
                foreach (var key in sort)
                {
                    int result = SortValue(x, key.Name).CompareTo(SortValue(y, key.Name));
                    if (result != 0)
                        return key.Value.ToInt32() < 0 ? -result : result;
                }
                return 0;
            }

            private static BsonValue SortValue(BsonDocument document, string path)
            {
                // An array field sorts by the array value itself in this stub, while the server
                // sorts by the array's smallest element when ascending and its largest when
                // descending.
                return Matcher.Resolve(document, path).FirstOrDefault(v => v != null) ?? BsonNull.Value;
            }
        }

        /// <summary>
        /// Keeps only the named fields (dotted paths allowed) and _id.
        /// </summary>
        public static BsonDocument SelectFields(BsonDocument document, string[] fields)
        {
            var result = new BsonDocument();
            BsonValue id;
            if (document.TryGetValue("_id", out id))
                result.Add("_id", id);
            foreach (var field in fields)
                Copy(document, result, field.Split('.'), 0);
            return result;
        }

        private static void Copy(BsonDocument source, BsonDocument target, string[] parts, int index)
        {
            BsonValue value;
            if (!source.TryGetValue(parts[index], out value))
                return;
            // A path through an array of documents copies the whole array in this stub, while the
            // server's projection keeps only the named field in each element.
            if (index == parts.Length - 1 || !value.IsBsonDocument)
            {
                target.Set(parts[index], value);
                return;
            }
            BsonValue existing;
            if (!target.TryGetValue(parts[index], out existing) || !existing.IsBsonDocument)
            {
                existing = new BsonDocument();
                target.Set(parts[index], existing);
            }
            Copy(value.AsBsonDocument, existing.AsBsonDocument, parts, index + 1);
        }

        public static IEnumerable<BsonDocument> Aggregate(IEnumerable<BsonDocument> documents, IEnumerable<BsonDocument> stages)
        {
            foreach (var stage in stages)
            {
                var element = stage.GetElement(0);
                var spec = element.Value.AsBsonDocument;
                switch (element.Name)
                {
                    case "$match":
                        documents = documents.Where(d => Matcher.Matches(d, spec)).ToList();
                        break;
                    case "$project":
                        documents = documents.Select(d => Project(d, spec)).ToList();
                        break;
                    case "$group":
                        documents = Group(documents, spec);
                        break;
                    case "$sort":
                        documents = Sort(documents, spec).ToList();
                        break;
                    default:
                        // Only $match, $project, $group and $sort are handled in this stub; stages
                        // the server supports, such as $limit, $skip and $unwind, throw here.
                        throw new NotSupportedException("The in-memory MongoDB stand-in does not support the pipeline stage " + element.Name + ".");
                }
            }
            return documents;
        }

        private static BsonDocument Project(BsonDocument document, BsonDocument spec)
        {
            var result = new BsonDocument();
            BsonValue id;
            if (!(spec.Contains("_id") && IsExclusion(spec["_id"])) && document.TryGetValue("_id", out id))
                result.Add("_id", id);
            foreach (var field in spec)
            {
                if (field.Name == "_id")
                    continue;
                if (field.Value.IsNumeric || field.Value.IsBoolean)
                {
                    BsonValue value;
                    // A dotted name such as "a.b" is looked up as one top-level key in this stub,
                    // so it copies nothing, while the server's $project includes the nested field.
                    if (!IsExclusion(field.Value) && document.TryGetValue(field.Name, out value))
                        result.Add(field.Name, value);
                    continue;
                }
                var computed = Evaluate(field.Value, document);
                if (computed != null)
                    result.Add(field.Name, computed);
            }
            return result;
        }

        private static bool IsExclusion(BsonValue value)
        {
            return (value.IsNumeric || value.IsBoolean) && !value.ToBoolean();
        }

        private static IEnumerable<BsonDocument> Group(IEnumerable<BsonDocument> documents, BsonDocument spec)
        {
            var groups = new List<BsonDocument>();
            var byKey = new Dictionary<BsonValue, BsonDocument>();
            foreach (var document in documents)
            {
                var key = Evaluate(spec["_id"], document) ?? BsonNull.Value;
                BsonDocument group;
                if (!byKey.TryGetValue(key, out group))
                {
                    group = new BsonDocument("_id", key);
                    foreach (var accumulator in spec.Where(e => e.Name != "_id"))
                        group.Add(accumulator.Name, 0);
                    byKey.Add(key, group);
                    groups.Add(group);
                }
                foreach (var accumulator in spec.Where(e => e.Name != "_id"))
                {
                    var op = accumulator.Value.AsBsonDocument.GetElement(0);
                    if (op.Name != "$sum")
                        throw new NotSupportedException("The in-memory MongoDB stand-in does not support the accumulator " + op.Name + ".");
                    var value = Evaluate(op.Value, document);
                    if (value != null && value.IsNumeric)
                        group[accumulator.Name] = Updater.Add(group[accumulator.Name], value);
                }
            }
            return groups;
        }

        /// <summary>
        /// Aggregation expressions: "$path", {$hour: expr}, {$add: [...]} and literals. Missing gives null.
        /// </summary>
        private static BsonValue Evaluate(BsonValue expression, BsonDocument document)
        {
            if (expression.IsString && expression.AsString.StartsWith("$"))
                return Matcher.Resolve(document, expression.AsString.Substring(1)).FirstOrDefault();
            if (!Matcher.IsOperatorDocument(expression))
                return expression;
            var op = expression.AsBsonDocument.GetElement(0);
            switch (op.Name)
            {
                case "$hour":
                    var date = Evaluate(op.Value, document);
                    if (date == null || date.IsBsonNull)
                        return BsonNull.Value;
                    return date.ToUniversalTime().Hour;
                case "$add":
                    BsonValue sum = 0;
                    bool isDate = false;
                    foreach (var term in op.Value.AsBsonArray.Select(t => Evaluate(t, document)))
                    {
                        if (term == null || term.IsBsonNull)
                            return BsonNull.Value;
                        if (term.IsBsonDateTime)
                        {
                            isDate = true;
                            sum = Updater.Add(sum, new BsonInt64(term.AsBsonDateTime.MillisecondsSinceEpoch));
                        }
                        else
                            sum = Updater.Add(sum, term);
                    }
                    return isDate ? new BsonDateTime(sum.ToInt64()) : sum;
            }
            throw new NotSupportedException("The in-memory MongoDB stand-in does not support the expression " + op.Name + ".");
        }
    }
}
