/*
 * Clears the OTA collections of the Diagnosis database, then checks the MongoDB maintainers for
 * package comparisons, upgrade records, per-model OTA settings, per-model daily counters and
 * rollout state. Comparisons are found by id, by name, by package code with culture, or by a full
 * key DTO; upgrade records are found by their five key fields. Settings merge by name and counters
 * accumulate per model and day. A rollout stat gets an end time when its state moves to OK, but
 * not when it is set to doing.
 */
using System;
using System.Linq;
using Mirorel.Portals;
using Mirorel.Portals.Data;
using Mirorel.Portals.Data.NoSql;
using Mirorel.Portals.Data.SearchCondition;
using MongoDB.Bson;
using MongoDB.Driver.Builders;
using Xunit;
using static Mirorel.Tests.Portals.MongoKit;

namespace Mirorel.Tests.Portals
{
    public class OtaMongoTests
    {
        [Fact]
        public void DeltaPackagesUpgradeRecordsAndRolloutStatistics()
        {
            Clear("Diagnosis", "PackageCompareData", "PackageUpgradeRecord", "padotaconfig", "padotaperday", "padotastat");

            var compares = new PackageCompareMaintainer();
            // DownCnt exceeds the Int32 range, and the read-back below checks that it stays
            // intact.
            var d1 = new PackageCompareData { Name = "d1", PackageCode = "P", Culture = "en", OriginVersion = "1", DestVersion = "2", EnableFlag = 1, DownCnt = 5000000000L };
            Assert.True(compares.Add(d1));
            // Name must be unique, so a second d1 is refused.
            Assert.False(compares.Add(new PackageCompareData { Name = "d1" }));
            Assert.True(compares.Add(new[] { new PackageCompareData { Name = "d2", PackageCode = "P", Culture = "zh" }, new PackageCompareData { Name = "d3", PackageCode = "Q", Culture = "en" } }));
            Assert.Equal(5000000000L, compares.Get(new[] { d1.Id }).Single().DownCnt);
            // Package code P with culture en matches d1 only: d2 is zh and d3 has code Q.
            Assert.Equal(new[] { "d1" }, compares.Get(new[] { "P" }, "en").Select(d => d.Name));
            Assert.Equal(2, compares.Get(new[] { "d2", "d3" }).Length);
            // The DTO carries code, culture, both versions and the enable flag, and all five match
            // d1.
            Assert.Equal("d1", compares.Get(new[] { new PackageCompareInputDto { PackageCode = "P", Culture = "en", OriginVersion = "1", DestVersion = "2", EnableFlag = 1 } }).Single().Name);
            // Update by id with name and value pairs writes only Status, so PackageCode stays P.
            Assert.True(compares.Update(d1.Id, new[] { new NameValueObject<object> { name = "Status", value = "ready" } }));
            Assert.Equal(new[] { "ready", "P" }, new[] { compares.Get("d1").Status, compares.Get("d1").PackageCode });
            // Update with a whole object replaces the document, so PackageCode, left unset here,
            // reads back null.
            Assert.True(compares.Update(new PackageCompareData { Id = d1.Id, Name = "d1", Status = "new" }));
            Assert.Null(compares.Get("d1").PackageCode);
            Assert.True(compares.UpdateByName(new PackageCompareData { Name = "d2", Status = "s" }));
            Assert.True(compares.RemoveByName("d2"));
            Assert.True(compares.Remove(compares.Get("d3").Id.ToString()));
            // Null filters return every comparison, and only d1 is left after d2 and d3 were
            // removed.
            Assert.Single(compares.Get((string[])null, null));

            var upgrades = new PackageUpgradeRecordMaintainer();
            var u1 = new PackageUpgradeRecord { SerialNo = "S1", PackageCode = "P", LanguageCode = "en", OriginVersion = "1", DestVersion = "2", Status = 0 };
            Assert.True(upgrades.Add(u1));
            Assert.True(upgrades.Add(new[] { new PackageUpgradeRecord { SerialNo = "S2", PackageCode = "P", LanguageCode = "en", OriginVersion = "1", DestVersion = "2" } }));
            var dto = new PackageUpgradeRecordDto { SerialNo = "S1", PackageCode = "P", LanguageCode = "en", OriginVersion = "1", DestVersion = "2" };
            // Both records share package, language and versions, so the serial number decides that
            // only u1 matches.
            Assert.Equal(u1.Id, upgrades.Get(new[] { dto }).Single().Id);
            // The parameters come from a record with only Status and Remark set, and SerialNo is
            // still S1 afterwards.
            Assert.True(upgrades.Update(u1.Id, new PackageUpgradeRecord { Status = 1, Remark = "ok" }.ToUpdateParameters().ToArray()));
            Assert.Equal(new object[] { 1, "ok", "S1" }, new object[] { upgrades.Get(new[] { u1.Id })[0].Status, upgrades.Get(new[] { u1.Id })[0].Remark, upgrades.Get(new[] { u1.Id })[0].SerialNo });
            // Removal is by the five key fields, not by id.
            Assert.True(upgrades.Remove(new PackageUpgradeRecord { SerialNo = "S1", PackageCode = "P", LanguageCode = "en", OriginVersion = "1", DestVersion = "2" }));
            Assert.Null(upgrades.Get(new[] { dto }).FirstOrDefault());

            var configs = new padotaconfigMaintainer();
            // the first settings of a model are added
            Assert.True(configs.AddOrUpdateSettings("m1", new[] { new OTASetting { name = OTASetting.OTASETTING_PERDAY, vals = new[] { "5" } } }));
            Assert.True(configs.AddOrUpdate(new padotaconfigModel { model = "m1", allowota = true }));
            // Settings merge by name: perday keeps its vals of 5 but valid becomes False,
            // allowdevs is added, and allowota from the call above is kept.
            Assert.True(configs.AddOrUpdateSettings("m1", new[] { new OTASetting { name = OTASetting.OTASETTING_PERDAY, valid = false }, new OTASetting { name = OTASetting.OTASETTING_ALLOWDEVS, vals = new[] { "S1" } } }));
            var m1 = configs.Get(new padotaconfigCondition()).Single();
            Assert.Equal(new object[] { true, "perday:5:False,allowdevs:S1:" }, new object[] { m1.allowota, string.Join(",", m1.settings.Select(s => s.name + ":" + (s.vals == null ? "" : s.vals[0]) + ":" + s.valid)) });
            Assert.True(m1.Pass("S1", null, 100));
            // Removing allowdevs leaves just the perday setting.
            Assert.True(configs.RemoveSettings("m1", new[] { OTASetting.OTASETTING_ALLOWDEVS }));
            Assert.Single(configs.Get(new padotaconfigCondition()).Single().settings);
            Assert.True(configs.Remove("m1"));
            Assert.Empty(configs.Get(new padotaconfigCondition()));

            // counters are kept per model and day
            var perday = new padotaperdayMaintainer();
            var yesterday = DateTime.Now.Date.AddDays(-1);
            // Today's row for m1 starts here; today and yesterday are kept as separate rows.
            Assert.True(perday.IncreaseOkNum("m1", 2));
            Assert.True(perday.AddOrUpdate(new padotaperdayModel { model = "m1", day = yesterday, oknum = 7 }));
            Assert.True(perday.IncreaseOkNum("m1", 3));
            Assert.True(perday.IncreaseFailNum("m1", 1));
            Assert.True(perday.IncreaseRequestNum("m1", 4));
            // Merging into yesterday keeps oknum 7 and adds fnum 1, with reqnum unset, giving
            // 7/1/. Today sums to 2+3 ok, 1 fail and 4 requests, giving 5/1/4.
            Assert.True(perday.AddOrUpdate(new padotaperdayModel { model = "m1", day = yesterday, fnum = 1 }));
            var rows = perday.Get(new padotaperdayCondition()).OrderBy(r => r.day).ToArray();
            Assert.Equal(new[] { "7/1/", "5/1/4" }, rows.Select(r => r.oknum + "/" + r.fnum + "/" + r.reqnum));
            // day is read back so that converting it to local time gives today's midnight.
            Assert.Equal(DateTime.Now.Date, rows[1].day.Value.ToLocalTime());

            var stats = new padotastatMaintainer();
            // Refused without verto and start, which the next Add supplies.
            Assert.False(stats.Add(new padotastatModel { model = "m1", sno = "S1", stat = padotastatModel.STAT_DOING }));
            Assert.True(stats.Add(new padotastatModel { model = "m1", sno = "S1", verto = "2", stat = padotastatModel.STAT_DOING, start = DateTime.Now }));
            var stat = stats.Get(new padotastatCondition()).Single();
            Assert.True(stats.UpdateState(stat.Id.ToString(), padotastatModel.STAT_DOING));
            Assert.Null(stats.Get(new padotastatCondition()).Single().end);
            // Setting doing again left end null; moving to OK fills it.
            Assert.True(stats.UpdateState(stat.Id.ToString(), padotastatModel.STAT_OK));
            stat = stats.Get(new padotastatCondition()).Single();
            Assert.Equal(padotastatModel.STAT_OK, stat.stat);
            Assert.NotNull(stat.end);
            Assert.True(stats.Delete(stat.Id.ToString()));
            Assert.Empty(stats.Get(new padotastatCondition()));
        }
    }
}
