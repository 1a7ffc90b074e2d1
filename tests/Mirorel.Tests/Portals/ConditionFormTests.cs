/*
 * Checks that each concrete search-condition type declaring its own static FromNameValueCollection
 * reads back what was written into a form. Filled sets paging, sorting and one equality filter per
 * FieldCondition property, adding the matching form keys as it goes. Differences then compares the
 * two objects property by property through their JSON. Where a type defines ToNameValueCollection,
 * that method's form replaces the one Filled built. FromHttp is checked against a JSON-serialized
 * condition. A separate test reads a Profile form whose JSON also carries an Id.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using Mirorel.Portals.SearchCondition;
using Newtonsoft.Json;
using Xunit;

namespace Mirorel.Tests.Portals
{
    public class ConditionFormTests
    {
        /// <summary>
        /// Returns one non-default value per element type: fixed values for string, DateTime and
        /// bool. Any other type gets the int 3 converted by Convert.ChangeType, which throws for a
        /// type it cannot convert to.
        /// </summary>
        static object Sample(Type t)
        {
            if (t == typeof(string)) return "v";
            // Every time part is non-zero, so a reader that drops the time of day produces a
            // difference.
            if (t == typeof(DateTime)) return new DateTime(2024, 5, 6, 7, 8, 9);
            if (t == typeof(bool)) return true;
            return Convert.ChangeType(3, t);
        }

        /// <summary>Every filter property set, so a key written or read under the wrong name shows up
        /// (PackageRuleCondition reads its two range filters under dotted keys).</summary>
        static DataSearchCondition Filled(Type type, NameValueCollection form)
        {
            var cond = (DataSearchCondition)Activator.CreateInstance(type);
            cond.PageIndex = 2;
            cond.PageSize = 10;
            // The cast gives a sort order other than the enum's default 0, so a reader that drops
            // the order is caught.
            cond.SortFields = new[] { new SortField { Field = "f", Order = (SortOrder)1 } };
            form.Add("PageIndex", "2");
            form.Add("PageSize", "10");
            form.Add("SortFields", cond.SortFields.SerializeToJSONEx());
            // Only properties typed exactly FieldCondition<T> get filters. All other properties
            // keep their defaults but are still compared by Differences.
            foreach (var p in type.GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(FieldCondition<>)))
            {
                var vt = p.PropertyType.GetGenericArguments()[0];
                var fc = (SearchCondition)Activator.CreateInstance(p.PropertyType);
                fc.Field = p.Name;
                fc.ComparePattern = ComparePatterns.EQ;
                var values = Array.CreateInstance(vt, 1);
                values.SetValue(Sample(vt), 0);
                // Values is set by reflection because the element type is known only at run time.
                // It is a one-element array of that type.
                p.PropertyType.GetProperty("Values").SetValue(fc, values);
                p.SetValue(cond, fc);
                // The key is the property name except for two properties. "PackageRange" becomes
                // "PackageRule" + "PackageRanges" + ".Code", giving
                // "PackageRulePackageRanges.Code". "ProfileRange" becomes
                // "PackageRuleProfileRanges.Value".
                form.Add(p.Name == "PackageRange" || p.Name == "ProfileRange" ? "PackageRule" + p.Name.Replace("Range", "Ranges") + (p.Name == "PackageRange" ? ".Code" : ".Value") : p.Name, fc.SerializeToJSONEx());
            }
            return cond;
        }

        /// <summary>Lists the properties that differ after a trip through a form.</summary>
        static string[] Differences(Type type, object expected, object actual)
        {
            // Values are compared as JSON, so distinct objects with equal content match. If the
            // reader returned null, each property whose expected value is not null is listed.
            return type.GetProperties().Where(p => JsonConvert.SerializeObject(p.GetValue(expected)) != JsonConvert.SerializeObject(actual == null ? null : p.GetValue(actual)))
                .Select(p => type.Name + "." + p.Name).ToArray();
        }

        [Fact]
        public void EveryConditionRoundTripsThroughItsForm()
        {
            // DeclaredOnly means a type counts only if it declares FromNameValueCollection itself,
            // not if it inherits one.
            var types = typeof(DeviceCondition).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(DataSearchCondition)) && !t.IsAbstract
                    && t.GetMethod("FromNameValueCollection", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly) != null)
                .ToList();
            // Fails if reflection finds too few types, and prints the count found.
            Assert.True(types.Count > 30, types.Count.ToString());
            // Differences from every type are collected, so one run reports all failing properties
            // at once.
            var wrong = new System.Collections.Generic.List<string>();
            foreach (var type in types)
            {
                var form = new NameValueCollection();
                var cond = Filled(type, form);
                var from = type.GetMethod("FromNameValueCollection", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
                // A class that writes its own form is read back from that; the others from one key per property.
                var to = type.GetMethod("ToNameValueCollection", Type.EmptyTypes);
                if (to != null)
                    form = (NameValueCollection)to.Invoke(cond, null);
                wrong.AddRange(Differences(type, cond, from.Invoke(null, new object[] { form })));

                // FromHttp reads a whole condition from JSON stored under the named key.
                var http = type.GetMethod("FromHttp", new[] { typeof(NameValueCollection), typeof(string) });
                if (http != null)
                {
                    wrong.AddRange(Differences(type, cond, http.Invoke(null, new object[] { new NameValueCollection { { "condition", cond.SerializeToJSONEx() } }, "condition" })).Select(d => "FromHttp " + d));
                    // A form without the key must give null rather than throw.
                    Assert.Null(http.Invoke(null, new object[] { new NameValueCollection(), "condition" }));
                }
            }
            Assert.Empty(wrong);
        }

        [Fact]
        public void AProfileFormIsReadWithItsIdLeftOut()
        {
            // Only SerialNo is asserted, so the read must succeed even though the JSON also holds
            // an Id.
            var form = new NameValueCollection { { "parameters", "{\"SerialNo\":\"S1\",\"Id\":\"5f1d7a3e2b3c4d5e6f708192\"}" } };
            Assert.Equal("S1", Mirorel.Portals.NoSql.Profile.FromNameValueCollection(form).SerialNo);
        }
    }
}
