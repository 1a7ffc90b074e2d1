/*
 * Turns a DataSearchCondition into a MongoDB driver query and runs it as a sorted, paged search.
 * Each search method first asks SubToMongoQuery for a query. That method prefers a ToMongoQuery
 * method on the condition's own type; otherwise ToMongoQuery reflects over the condition's
 * properties, and ParseFieldCondition sends each field condition by value type to ValueCondition.
 * A null query means no filter, so the whole collection is searched. The search methods write back
 * into the condition they receive: Total gets the match count before paging, and PageSize and
 * PageIndex may be replaced by defaults.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System.Collections.Generic;
using System.Linq;
using Mirorel;
using System;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using System.Reflection;



namespace Mirorel.NoSql.MongoDB
{
    /// <summary>
    /// 查询条件序列化器
    /// </summary>
    public static class MongoSearchConditionSerializer
    {

        /// <summary>
        /// 友好性支持
        /// </summary>
        public static IMongoQuery SubToMongoQuery(DataSearchCondition condition)
        {
            // GetMethod looks only at the condition's runtime type, so the extension ToMongoQuery
            // below is not found here; it is the fallback when that type has no public method of
            // that name. A method that is found is invoked with no arguments, so it must take none
            // and return something castable to IMongoQuery.
            var func = condition.GetType().GetMethod("ToMongoQuery");
            if (func == null) return ToMongoQuery(condition);

            else return (IMongoQuery)func.Invoke(condition, null);

        }



        /// <summary>
        /// 得到对象数组
        /// </summary>
        /// <typeparam name="T">序列化类型</typeparam>
        /// <param name="condition">搜索条件</param>
        /// <param name="collection">MongoDB集合</param>
        /// <returns>序列化数组</returns>
        public static T[] SearchResult<T>(this DataSearchCondition condition, MongoCollection<T> collection)
            where T : IMongoModel, new()
        {
            // A null query means the condition has no active field filters, and the branch below
            // then reads and counts every document.
            IMongoQuery query = SubToMongoQuery(condition);
            MongoCursor<T> curcor = null;
            if (query == null)
            {
                curcor = collection.FindAll();
                // Total counts all matches before skip and limit are applied, so callers can work
                // out page counts from it.
                condition.Total = collection.Count();
            }
            else
            {
                curcor = collection.Find(query);
                condition.Total = collection.Count(query);
            }
            // Fields with a positive Order sort ascending and fields with a negative Order sort
            // descending; an Order of zero is ignored.
            List<string> asc_fields = new List<string>(), desc_fields = new List<string>();
            if (condition.SortFields != null)
                foreach (var order_field in condition.SortFields)
                {
                    if (order_field.Order > 0)
                        asc_fields.Add(order_field.Field);
                    else if (order_field.Order < 0)
                        desc_fields.Add(order_field.Field);
                }
            if (asc_fields.Count > 0)
            {
                curcor = curcor.SetSortOrder(SortBy.Ascending(asc_fields.ToArray()));
            }
            if (desc_fields.Count > 0)
            {
                // When descending fields exist, this replaces the sort set above with one spec
                // that lists every ascending field first and then every descending field, whatever
                // their order in SortFields. For example, SortFields {B desc, A asc} sorts by A
                // ascending, then B descending.
                curcor = curcor.SetSortOrder(SortBy.Ascending(asc_fields.ToArray()).Descending(desc_fields.ToArray()));
            }

            // A non-positive PageSize becomes 9999 and is written back into the condition, so an
            // unpaged request still returns at most 9999 documents.
            if (condition.PageSize <= 0)
                condition.PageSize = 9999;
            if (condition.PageIndex <= 0)
                condition.PageIndex = 1;

            // Pages are counted from one: PageIndex 3 with PageSize 20 skips 40 documents and
            // takes the next 20.
            curcor = curcor.SetSkip((condition.PageIndex - 1) * condition.PageSize)
                .SetLimit(condition.PageSize);
            // ToArray runs the cursor against the server and materialises the page as T objects.
            return curcor.ToArray();
        }
        /// <summary>
        /// 得到对象数组
        /// </summary>
        /// <typeparam name="T">序列化类型</typeparam>
        /// <param name="condition">搜索条件</param>
        /// <param name="collection">MongoDB集合</param>
        /// <returns>序列化数组</returns>
        [Obsolete("反序列化兼容版本,效率较低")]
        public static T[] SearchResultEx<T>(this DataSearchCondition condition, MongoCollection<BsonDocument> collection)
            where T : IMongoModel, new()
        {
            // Uses the same query, count, sort and paging steps as SearchResult, but reads raw
            // BsonDocuments and converts them to T afterwards.
            IMongoQuery query = SubToMongoQuery(condition);
            MongoCursor<BsonDocument> curcor = null;
            if (query == null)
            {
                curcor = collection.FindAll();
                condition.Total = collection.Count();
            }
            else
            {
                curcor = collection.Find(query);
                condition.Total = collection.Count(query);
            }
            List<string> asc_fields = new List<string>(), desc_fields = new List<string>();
            if (condition.SortFields != null)
                foreach (var order_field in condition.SortFields)
                {
                    if (order_field.Order > 0)
                        asc_fields.Add(order_field.Field);
                    else if (order_field.Order < 0)
                        desc_fields.Add(order_field.Field);
                }
            if (asc_fields.Count > 0)
            {
                curcor = curcor.SetSortOrder(SortBy.Ascending(asc_fields.ToArray()));
            }
            if (desc_fields.Count > 0)
            {
                curcor = curcor.SetSortOrder(SortBy.Ascending(asc_fields.ToArray()).Descending(desc_fields.ToArray()));
            }

            // The default page size here is 999, not the 9999 that SearchResult uses.
            if (condition.PageSize <= 0)
                condition.PageSize = 999;
            if (condition.PageIndex <= 0)
                condition.PageIndex = 1;

            curcor = curcor.SetSkip((condition.PageIndex - 1) * condition.PageSize)
                .SetLimit(condition.PageSize);
            BsonDocument[] bsons = curcor.ToArray();
            // An empty page yields an empty array rather than null.
            if (bsons == null || bsons.Length == 0)
                return new T[] { };
            T[] datas = new T[bsons.Length];
            for (int i = 0; i < bsons.Length; i++)
            {
                // Stored documents keep their key in _id; copying it into an Id element when
                // absent puts the key into the text that is handed to the deserializer.
                if (!bsons[i].Contains("Id"))
                    bsons[i].Add("Id", bsons[i].GetValue("_id"));
                // Each document is rendered to its string form and parsed back into T by
                // HelperRoutines.DeserializeFromBSON, one document at a time.
                datas[i] = Mirorel.Enterprise.HelperRoutines.DeserializeFromBSON<T>(bsons[i].ToString());
            }
            return datas;
        }
        /// <summary>
        /// 得到对象数组
        /// </summary>
        /// <param name="condition">搜索条件</param>
        /// <param name="collection">MongoDB集合</param>
        /// <param name="fields">需要返回的字段</param>
        /// <returns>序列化数组</returns>
        public static BsonDocument[] SearchResultFields(this DataSearchCondition condition, MongoCollection<BsonDocument> collection, string[] fields)
        {
            // Unlike the two methods above, this one projects only the named fields and returns
            // raw documents instead of models.
            IMongoQuery query = SubToMongoQuery(condition);
            MongoCursor<BsonDocument> curcor = null;
            if (query == null)
            {
                // SetFields limits which fields each returned document carries; the count below
                // does not depend on it.
                curcor = collection.FindAll().SetFields(fields);
                condition.Total = collection.Count();
            }
            else
            {
                curcor = collection.Find(query).SetFields(fields);
                condition.Total = collection.Count(query);
            }
            List<string> asc_fields = new List<string>(), desc_fields = new List<string>();
            if (condition.SortFields != null)
                foreach (var order_field in condition.SortFields)
                {
                    if (order_field.Order > 0)
                        asc_fields.Add(order_field.Field);
                    else if (order_field.Order < 0)
                        desc_fields.Add(order_field.Field);
                }
            if (asc_fields.Count > 0)
            {
                curcor = curcor.SetSortOrder(SortBy.Ascending(asc_fields.ToArray()));
            }
            if (desc_fields.Count > 0)
            {
                curcor = curcor.SetSortOrder(SortBy.Ascending(asc_fields.ToArray()).Descending(desc_fields.ToArray()));
            }
            // Paging applies only when PageSize is positive. Otherwise every match is returned
            // with no default limit, and PageIndex is left untouched.
            if (condition.PageSize > 0)
            {
                if (condition.PageIndex <= 0)
                    condition.PageIndex = 1;
                curcor = curcor.SetSkip((condition.PageIndex - 1) * condition.PageSize)
                    .SetLimit(condition.PageSize);
            }
            return curcor.ToArray();
        }

        /// <summary>
        /// Builds a filter from the public properties of the condition's runtime type, skipping the
        /// paging, sorting and total properties. ParseFieldCondition turns each property into a
        /// clause; null clauses are dropped and the rest are combined with AND. Returns null when
        /// no clause remains, which the search methods treat as matching all documents.
        /// </summary>
        public static IMongoQuery ToMongoQuery(this DataSearchCondition condition)
        {
            var properytis = condition.GetType().GetProperties();
            List<IMongoQuery> querys = new List<IMongoQuery>();
            foreach (var property in properytis)
            {
                // These properties control sorting, paging and the result count rather than
                // filtering, so they never become query clauses.
                if (property.Name == "SortFields"
                    || property.Name == "PageIndex"
                    || property.Name == "PageSize"
                    || property.Name == "Total") continue;
                var query = ParseFieldCondition(condition, property);
                if (query != null)
                    querys.Add(query);
            }

            if (querys.Count == 0) return null;
            return Query.And(querys);
        }
        /// <summary>
        /// 解析属性侦探条件
        /// </summary>
        /// <param name="property">条件属性定义</param>
        /// <param name="condition">条件定义</param>
        /// <returns></returns>
        private static IMongoQuery ParseFieldCondition(DataSearchCondition condition, PropertyInfo property)
        {
            // An unset property adds no clause.
            object modelCondition = property.GetValue(condition, null);//赋值
            if (modelCondition == null) return null;//如果条件没有定义则不拼接语句

            var type = property.PropertyType;//获取类型的基本属性
            // Only properties whose type is generic and whose base class has the same full name as
            // SearchCondition count as field conditions; any other property is skipped.
            if (!type.IsGenericType || type.BaseType.FullName != typeof(Mirorel.Enterprise.Data.SearchCondition).FullName)
                return null;//为NULL时不处理

            var fieldCondition = (modelCondition as SearchCondition);

            // None switches a field condition off.
            if (fieldCondition.ComparePattern == ComparePatterns.None) return null;
            // IsNull and IsNotNull are answered here, before the value-type dispatch, so they work
            // for any value type, including ones not listed below, and need no Values.
            if (fieldCondition.ComparePattern == ComparePatterns.IsNull)
                return Query.EQ(fieldCondition.Field, BsonNull.Value);
            if (fieldCondition.ComparePattern == ComparePatterns.IsNotNull)
                return Query.NE(fieldCondition.Field, BsonNull.Value);

            // The first generic argument is the value type. Each supported type is matched by full
            // name, and the object is cast to the matching FieldCondition type; long goes straight
            // to ValueCondition.
            Type valueType = type.GetGenericArguments()[0];//获取的就是值类型
            if (valueType.FullName == typeof(string).FullName)
                return StringCondition(modelCondition as FieldCondition<string>);
            if (valueType.FullName == typeof(int).FullName)
                return IntCondition(modelCondition as FieldCondition<int>);
            if (valueType.FullName == typeof(long).FullName)
                return ValueCondition<long>(modelCondition as FieldCondition<long>);
            if (valueType.FullName == typeof(float).FullName)
                return FloatCondition(modelCondition as FieldCondition<float>);
            if (valueType.FullName == typeof(double).FullName)
                return DoubleCondition(modelCondition as FieldCondition<double>);
            if (valueType.FullName == typeof(decimal).FullName)
                return DecimalCondition(modelCondition as FieldCondition<decimal>);
            if (valueType.FullName == typeof(bool).FullName)
                return BoolCondition(modelCondition as FieldCondition<bool>);
            if (valueType.FullName == typeof(DateTime).FullName)
                return DateTimeCondition(modelCondition as FieldCondition<DateTime>);
            if (valueType.FullName == typeof(ObjectId).FullName)
                return ObjectIdCondition(modelCondition as FieldCondition<ObjectId>);
            // A property with an unsupported value type adds no clause, so it is left out of the
            // filter without any error.
            return null;
        }

        #region 变量类型转换条件

        /// <summary>
        /// 整数条件
        /// </summary>
        /// <param name="condition">条件</param>
        /// <returns>查询表达式</returns>
        private static IMongoQuery IntCondition(FieldCondition<int> condition)
        {
            // The typed wrappers in this region forward to ValueCondition and differ only in the
            // FieldCondition type they accept, except BoolCondition, which also filters the
            // pattern.
            return ValueCondition<int>(condition);
        }
        /// <summary>
        /// 浮点数类型
        /// </summary>
        /// <param name="condition">条件</param>
        /// <returns>查询表达式</returns>
        private static IMongoQuery FloatCondition(FieldCondition<float> condition)
        {
            return ValueCondition<float>(condition);
        }
        /// <summary>
        /// 浮点数类型
        /// </summary>
        /// <param name="condition">条件</param>
        /// <returns>查询表达式</returns>
        private static IMongoQuery DoubleCondition(FieldCondition<double> condition)
        {
            return ValueCondition<double>(condition);
        }

        /// <summary>
        /// 高精度小数条件
        /// </summary>
        /// <param name="condition">条件</param>
        /// <returns>查询表达式</returns>
        private static IMongoQuery DecimalCondition(FieldCondition<decimal> condition)
        {
            return ValueCondition<decimal>(condition);
        }
        /// <summary>
        /// 布尔类型转换
        /// </summary>
        /// <param name="condition">条件</param>
        /// <returns>查询表达式</returns>
        private static IMongoQuery BoolCondition(FieldCondition<bool> condition)
        {
            // For booleans only Equal becomes a clause; any other pattern returns null, and the
            // field adds no filter.
            if (condition.ComparePattern == ComparePatterns.Equal)
                return ValueCondition<bool>(condition);
            return null;
        }

        /// <summary>
        /// 日期条件
        /// </summary>
        /// <param name="condition">条件</param>
        /// <returns>查询表达式</returns>
        private static IMongoQuery DateTimeCondition(FieldCondition<DateTime> condition)
        {
            return ValueCondition<DateTime>(condition);
        }
        /// <summary>
        /// 得到对象ID
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns>查询条件表达式</returns>
        private static IMongoQuery ObjectIdCondition(FieldCondition<ObjectId> condition)
        {
            return ValueCondition<ObjectId>(condition);
        }

        /// <summary>
        /// 字符串查询
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns>查询条件表达式</returns>
        private static IMongoQuery StringCondition(FieldCondition<string> condition)
        {
            return ValueCondition<string>(condition);
        }
        #endregion



        /// <summary>
        /// 创建值查询
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns>查询表达式</returns>
        private static IMongoQuery ValueCondition<TValule>(FieldCondition<TValule> condition)
        {
            // Single-value patterns read Values[0] and the range reads both Values[0] and
            // Values[1], so Values must hold at least that many items. Include and Nothave use the
            // whole Values list.
            switch (condition.ComparePattern)
            {
                // The lower bound is inclusive and the upper bound exclusive: Values {10, 20} matches 10 up to but not including 20.
                case ComparePatterns.GreaterEqualLess:
                    return Query.And(Query.GTE(condition.Field, BsonValue.Create(condition.Values[0]))
                        , Query.LT(condition.Field, BsonValue.Create(condition.Values[1])));
                case ComparePatterns.Equal: return Query.EQ(condition.Field, BsonValue.Create(condition.Values[0]));
                case ComparePatterns.GreaterEqualOnly: return Query.GTE(condition.Field, BsonValue.Create(condition.Values[0]));
                case ComparePatterns.GreaterOnly: return Query.GT(condition.Field, BsonValue.Create(condition.Values[0]));
                // Include maps to $in and Nothave to $nin over all the values converted by
                // MongoDBHelper.ToBsonValueArray. For example, Include with Values {1, 2, 3}
                // matches documents whose field is 1, 2 or 3.
                case ComparePatterns.Include: return Query.In(condition.Field, MongoDBHelper.ToBsonValueArray<TValule>(condition.Values));
                case ComparePatterns.Nothave: return Query.NotIn(condition.Field, MongoDBHelper.ToBsonValueArray<TValule>(condition.Values));
                case ComparePatterns.LessEqualOnly: return Query.LTE(condition.Field, BsonValue.Create(condition.Values[0]));
                case ComparePatterns.LessOnly: return Query.LT(condition.Field, BsonValue.Create(condition.Values[0]));
                // Like and LeftLike build the same pattern: the value goes through
                // MongoDBHelper.FormatRegexExpression and is wrapped as a case-insensitive regex,
                // so LeftLike matches exactly as Like does.
                case ComparePatterns.Like:
                case ComparePatterns.LeftLike:
                    string matchLikeValue = "/" + MongoDBHelper.FormatRegexExpression(condition.Values[0].ToString()) + "/i";
                    return Query.Matches(condition.Field,
                        BsonRegularExpression.Create(matchLikeValue)
                        );
                // Matches takes the value as the regex pattern without passing it through
                // FormatRegexExpression and always adds the i flag. For example, Values[0] "ab.c"
                // yields /ab.c/i.
                case ComparePatterns.Matches: return Query.Matches(condition.Field,
                        BsonRegularExpression.Create("/" + condition.Values[0].ToString() + "/i"));
                case ComparePatterns.IsNull: return Query.EQ(condition.Field, BsonValue.Create(null));
                case ComparePatterns.IsNotNull: return Query.NE(condition.Field, BsonValue.Create(null));
                // Exists and NotExists test only whether the field is present and ignore Values.
                case ComparePatterns.Exists: return Query.Exists(condition.Field);
                case ComparePatterns.NotExists: return Query.NotExists(condition.Field);
            }
            // Patterns not handled above yield null, so the field adds no clause.
            return null;
        }
    }
}
