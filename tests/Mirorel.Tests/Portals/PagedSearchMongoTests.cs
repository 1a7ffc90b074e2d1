/*
 * Checks that every Mongo maintainer pages and filters with its own condition class, driving each
 * one by reflection rather than through typed code. Paged empties the maintainer's collection and
 * inserts five fresh model instances. It then sets a single equality filter on the condition and
 * reads pages 1 and 2 back through the maintainer's public Get(DataSearchCondition). Each page is
 * reported as the insertion positions of the documents returned plus the condition's Total, so one
 * string comparison checks filtering, ordering, paging and counting for all maintainers.
 */
using System;
using System.Linq;
using System.Reflection;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using Mirorel.NoSql;
using Mirorel.Portals;
using Mirorel.Portals.Data;
using Mirorel.Portals.Data.NoSql;
using Mirorel.Portals.Data.NoSql.BaseDocRepo;
using Mirorel.Portals.Data.NoSql.LinkUpCustomer;
using Mirorel.Portals.Data.NoSql.RiskControl;
using Mirorel.Portals.Data.NoSql.RiskControl.EarlyWarning;
using Mirorel.Portals.Data.NoSql.RuleEngine;
using Mirorel.Portals.Data.SearchCondition;
using Mirorel.Portals.Data.SearchCondition.RiskControl;
using Mirorel.Portals.NoSql;
using Mirorel.Portals.NoSql.Diagnosis;
using Mirorel.Portals.NoSql.Location;
using Mirorel.Portals.NoSql.Scan;
using Mirorel.Portals.SearchCondition;
using MongoDB.Bson;
using MongoDB.Driver;
using Xunit;

namespace Mirorel.Tests.Portals
{
    public class PagedSearchMongoTests
    {
        /// <summary>
        /// Stores five documents whose filtered member alternates a, b, a, b, a, then pages through the
        /// matches newest first with the maintainer's own condition class: 2 per page, Total 3.
        /// </summary>
        static string Paged(object maintainer, DataSearchCondition cond, string name = null, Func<object, object> memberValue = null)
        {
            // The model type is taken as the first generic argument of the maintainer's base
            // class, so every maintainer passed in must derive from a generic base whose first
            // argument is the stored model.
            var modelType = maintainer.GetType().BaseType.GetGenericArguments()[0];
            // Collection is a non-public instance property, so it is reached by reflection; the
            // cast fails if it holds anything other than a MongoCollection.
            var coll = (MongoCollection)maintainer.GetType().GetProperty("Collection", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(maintainer);
            // The expected Total of 3 holds only if the five documents inserted below are the only
            // ones in the collection, which is why it is emptied first.
            coll.Remove(null);
            // Without an explicit name, the first FieldCondition<string> property whose name also
            // exists as a property or field on the model is used; First throws if the condition
            // class has none.
            var filter = name != null ? cond.GetType().GetProperty(name)
                : cond.GetType().GetProperties().First(p => p.PropertyType == typeof(FieldCondition<string>) && Member(modelType, p.Name) != null);
            var member = Member(modelType, filter.Name);
            // The element type of the filter's values, string in the default case and long for
            // FileSize, sizes the typed Values array built below.
            var valueType = filter.PropertyType.GetGenericArguments()[0];
            // Even positions get "a" and odd ones "b", so positions 0, 2 and 4 match the filter;
            // memberValue maps those two letters to another type, for example 7L and 8L.
            Func<int, object> value = i => memberValue != null ? memberValue(i % 2 == 0 ? "a" : "b") : (object)(i % 2 == 0 ? "a" : "b");
            // Insert is found as the first generic overload on MongoCollection and closed over the
            // model type, because the model type is only known at run time.
            var insert = typeof(MongoCollection).GetMethods().First(m => m.Name == "Insert" && m.IsGenericMethod).MakeGenericMethod(modelType);
            var ids = new ObjectId[5];
            for (int i = 0; i < 5; i++)
            {
                var doc = Activator.CreateInstance(modelType);
                // Member may be a property or a public field, so the value is set through
                // whichever kind Member returned.
                if (member is PropertyInfo) ((PropertyInfo)member).SetValue(doc, value(i)); else ((FieldInfo)member).SetValue(doc, value(i));
                insert.Invoke(coll, new[] { doc });
                // Ids are read after Insert, and their positions in this array are what the page
                // strings report.
                ids[i] = ((IMongoModel)doc).Id;
            }
            var fc = (SearchCondition)Activator.CreateInstance(filter.PropertyType);
            fc.Field = filter.Name;
            fc.ComparePattern = ComparePatterns.EQ;
            // Values must be an array of exactly valueType (string[] or long[]), because it is
            // assigned through the condition's typed Values property.
            var values = Array.CreateInstance(valueType, 1);
            values.SetValue(value(0), 0);
            filter.PropertyType.GetProperty("Values").SetValue(fc, values);
            filter.SetValue(cond, fc);
            // Sorting on _id descending puts later inserts first, since generated ObjectIds rise
            // with insertion order.
            cond.SortFields = new[] { new SortField { Field = "_id", Order = SortOrder.Descending } };
            cond.PageSize = 2;
            // The overload taking DataSearchCondition is asked for by signature, so other Get
            // overloads on the maintainer are not picked.
            var get = maintainer.GetType().GetMethod("Get", new[] { typeof(DataSearchCondition) });
            string Page(int index)
            {
                // PageIndex is 1-based here: page 1 must hold the two newest matches.
                cond.PageIndex = index;
                // Each returned document becomes its insertion position; Array.IndexOf gives -1
                // for a document not inserted by this run.
                var found = ((Array)get.Invoke(maintainer, new object[] { cond })).Cast<IMongoModel>().Select(d => Array.IndexOf(ids, d.Id));
                // Total is read after Get runs, so it is the full match count Get stores on the
                // condition, not the page length.
                return string.Join(",", found) + "/" + cond.Total;
            }
            // Example: matches at 4, 2 and 0 give "WhiteList.Code 4,2/3 0/3" when the first filter
            // found is Code.
            return modelType.Name + "." + filter.Name + " " + Page(1) + " " + Page(2);
        }

        /// <summary>
        /// Looks for a property first and falls back to a public field, returning null when the
        /// model has neither.
        /// </summary>
        static MemberInfo Member(Type type, string name)
        {
            return (MemberInfo)type.GetProperty(name) ?? type.GetField(name);
        }

        [Fact]
        public void EachMaintainerSearchesWithItsOwnCondition()
        {
            var pairs = new Tuple<object, DataSearchCondition>[]
            {
                Tuple.Create<object, DataSearchCondition>(new WhiteListMaintainer(), new WhiteListCondition()),
                Tuple.Create<object, DataSearchCondition>(new SerialNoConfigMaintainer(), new SerialNoConfigCondition()),
                Tuple.Create<object, DataSearchCondition>(new CallServiceRecordMaintainer(), new CallServiceRecordCondition()),
                Tuple.Create<object, DataSearchCondition>(new DeviceOperationRecordMaintainer(), new DeviceOperationRecordCondition()),
                Tuple.Create<object, DataSearchCondition>(new EarlyWarningNoticeRuleMaintainer(), new EarlyWarningNoticeRuleCondition()),
                Tuple.Create<object, DataSearchCondition>(new EarlyWarningPositionMaintainer(), new EarlyWarningPositionCondition()),
                Tuple.Create<object, DataSearchCondition>(new EarlyWarningRecordMaintainer(), new EarlyWarningRecordCondition()),
                Tuple.Create<object, DataSearchCondition>(new SpecialFaultCodeMaintainer(), new SpecialFaultCodeCondition()),
                Tuple.Create<object, DataSearchCondition>(new PackageRuleMaintainer(), new PackageRuleCondition()),
                Tuple.Create<object, DataSearchCondition>(new ValueGroupMaintainer(), new ValueGroupCondition()),
                Tuple.Create<object, DataSearchCondition>(new ConfigPackageRuleMaintainer(), new ConfigPackageRuleCondition()),
                Tuple.Create<object, DataSearchCondition>(new UpgradeRecordMaintainer(), new UpgradeRecordCondition()),
                Tuple.Create<object, DataSearchCondition>(new PackageMaintainer(), new PackageCondition()),
                Tuple.Create<object, DataSearchCondition>(new PackageTypeMaintainer(), new PackageTypeCondition()),
                Tuple.Create<object, DataSearchCondition>(new CategoryMaintainer(), new CategoryCondition()),
                Tuple.Create<object, DataSearchCondition>(new ProfileMasterMaintainer(), new ProfileCondition()),
                Tuple.Create<object, DataSearchCondition>(new ProfileFunctionMaintainer(), new ProfileFunctionCondition()),
                Tuple.Create<object, DataSearchCondition>(new PackageCompareMaintainer(), new PackageCompareCondition()),
                Tuple.Create<object, DataSearchCondition>(new PackageUpgradeRecordMaintainer(), new PackageUpgradeRecordCondition()),
                Tuple.Create<object, DataSearchCondition>(new padotaconfigMaintainer(), new padotaconfigCondition()),
                Tuple.Create<object, DataSearchCondition>(new padotaperdayMaintainer(), new padotaperdayCondition()),
                Tuple.Create<object, DataSearchCondition>(new padotastatMaintainer(), new padotastatCondition()),
                Tuple.Create<object, DataSearchCondition>(new diagnoselogMaintainer(), new diagnoselogCondition()),
                Tuple.Create<object, DataSearchCondition>(new DiagnosisRecordMaintainer(), new DiagnosisRecordCondition()),
                Tuple.Create<object, DataSearchCondition>(new ScanRecordMaintainer(), new ScanRecordCondition()),
                Tuple.Create<object, DataSearchCondition>(new VINReportMaintainer(), new VINReportCondition()),
                Tuple.Create<object, DataSearchCondition>(new CustomerFeedbackMaintainer(), new CustomerFeedbackCondition()),
                Tuple.Create<object, DataSearchCondition>(new PositionMaintainer(), new PositionSearchCondition()),
                Tuple.Create<object, DataSearchCondition>(new DocLibMaintainer(), new DocLibCondition()),
                Tuple.Create<object, DataSearchCondition>(new DocLibTempMaintainer(), new DocLibTempCondition()),
            };
            var results = pairs.Select(p => Paged(p.Item1, p.Item2)).ToList();
            // An Int64 filter (DocLibTemp.FileSize) is searched too.
            results.Add(Paged(new DocLibTempMaintainer(), new DocLibTempCondition(), "FileSize", v => (string)v == "a" ? 7L : 8L));
            // Assert.Empty on the failing strings puts every failing maintainer and member name
            // into the failure message at once, instead of stopping at the first one.
            Assert.Empty(results.Where(r => !r.EndsWith(" 4,2/3 0/3")));
        }
    }
}
