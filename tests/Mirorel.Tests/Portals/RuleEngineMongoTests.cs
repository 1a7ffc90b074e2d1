/*
 * Exercises the rule-engine Mongo maintainers in the Diagnosis database. Each maintainer gets a
 * generic Crud pass, then checks that duplicate Codes are refused in single and batch adds. The
 * rest covers status updates, status-filtered lists and the way UpgradeRecord Add folds a repeat
 * of the same upgrade into one document. Collections are cleared first, so the Raw counts are
 * exact.
 */
using System;
using System.Linq;
using Mirorel.Portals.Data.NoSql.RuleEngine;
using Xunit;
using static Mirorel.Tests.Portals.MongoKit;

namespace Mirorel.Tests.Portals
{
    public class RuleEngineMongoTests
    {
        [Fact]
        public void RuleEngineMaintainers()
        {
            Clear("Diagnosis", "PackageRule", "ValueGroup", "ConfigPackageRule", "UpgradeRecord");

            var rules = new PackageRuleMaintainer();
            Crud(rules.Add, rules.Get, rules.Update, rules.Remove,
                new PackageRule { Type = PackageRule.TYPE_DIAGNOSE_PACKAGE, Code = "R1", Name = "r",
                    PackageRulePackageRanges = new[] { new PackageRulePackageRange { Type = PackageRulePackageRange.TYPE_CODE, Code = "BMW", Version = "1.0" } } },
                r => r.PackageRuleProfileRanges = new[] { new PackageRuleProfileRange { Type = PackageRuleProfileRange.TYPE_SNO, Value = "S1" } },
                r => r.PackageRulePackageRanges[0].Code + (r.PackageRuleProfileRanges == null ? "" : r.PackageRuleProfileRanges[0].Value));
            Assert.True(rules.Add(new[] { new PackageRule { Type = PackageRule.TYPE_OS_OTA_PACKAGE, Code = "R2", Name = "a" }, new PackageRule { Type = PackageRule.TYPE_OS_OTA_PACKAGE, Code = "R3", Name = "b" } }));
            // Code R2 already exists from the batch add, so a single Add with it returns false.
            Assert.False(rules.Add(new PackageRule { Type = PackageRule.TYPE_OS_OTA_PACKAGE, Code = "R2", Name = "c" }));
            // A batch holding only a duplicate Code is refused as well.
            Assert.False(rules.Add(new[] { new PackageRule { Type = PackageRule.TYPE_OS_OTA_PACKAGE, Code = "R3", Name = "d" } }));
            // Eq with one value builds an EQ filter, and Single asserts that exactly one R2 is
            // stored.
            var r2 = rules.Get(new Mirorel.Portals.PackageRuleCondition { Code = PortalsDatabase.Eq("Code", "R2") }).Single();
            Assert.True(rules.UpdateStatus(r2.Id.ToString(), "Valid"));
            Assert.Equal("Valid", rules.Get(r2.Id.ToString()).Status);

            var groups = new ValueGroupMaintainer();
            Crud(groups.Add, groups.Get, groups.Update, groups.Remove,
                new ValueGroup { Type = ValueGroup.TYPE_PRODUCT, Code = "G1", Name = "g", GroupValues = new[] { new GroupValue { Value = "S1" } } },
                g => g.GroupValues = g.GroupValues.Concat(new[] { new GroupValue { Value = "S2" } }).ToArray(), g => string.Join(",", g.GroupValues.Select(v => v.Value)));
            Assert.True(groups.Add(new[] { new ValueGroup { Type = ValueGroup.TYPE_PRODUCT, Code = "G2", Name = "x" } }));
            Assert.False(groups.Add(new ValueGroup { Type = ValueGroup.TYPE_PRODUCT, Code = "G2", Name = "y" }));

            var configRules = new ConfigPackageRuleMaintainer();
            Crud(configRules.Add, configRules.Get, configRules.Update, configRules.Remove,
                new ConfigPackageRule { Type = ConfigPackageRule.TYPE_DEFERRED_UPGRADE, Code = "C1", Name = "c",
                    ConfigRanges = new[] { new ConfigPackageRule.ConfigRange { Code = "cfg" } } },
                c => c.Name = "c2", c => c.Name + c.ConfigRanges[0].Code);
            var on = new ConfigPackageRule { Type = ConfigPackageRule.TYPE_LIMIT_UPGRADE_VERSION, Code = "C2", Name = "on" };
            Assert.True(configRules.Add(on));
            Assert.True(configRules.Add(new ConfigPackageRule { Type = ConfigPackageRule.TYPE_LIMIT_UPGRADE_VERSION, Code = "C3", Name = "off" }));
            Assert.False(configRules.Add(new ConfigPackageRule { Type = ConfigPackageRule.TYPE_LIMIT_UPGRADE_VERSION, Code = "C3", Name = "dup" }));
            Assert.True(configRules.UpdateStatus(on.Id.ToString(), "Valid"));
            // Only C2 was set Valid, so FindList("Valid") returns just "on".
            Assert.Equal(new[] { "on" }, configRules.FindList("Valid").Select(c => c.Name));
            // FindList(null) returns the rule with no status, C3 "off"; the Crud rule is not in
            // the result either.
            Assert.Equal(new[] { "off" }, configRules.FindList(null).Select(c => c.Name));

            var upgrades = new UpgradeRecordMaintainer();
            var start = new DateTime(2024, 3, 4, 5, 6, 7, DateTimeKind.Utc);
            var rec = new UpgradeRecord { SNo = "S1", Type = "OsOtaPackage", PackageId = "p1", VerTo = "2.0", Start = start };
            Assert.True(upgrades.Add(rec));
            // Same SNo, Type, PackageId, VerTo and Start as rec: Add still returns true, but the
            // next line shows no second document is stored.
            Assert.True(upgrades.Add(new UpgradeRecord { SNo = "S1", Type = "OsOtaPackage", PackageId = "p1", VerTo = "2.0", Start = start, ErrCode = 1 }));
            Assert.Equal(1, Raw("Diagnosis", "UpgradeRecord").Count());
            // A different VerTo counts as a new upgrade, and with the two-record batch the count
            // becomes 1 + 1 + 2 = 4.
            Assert.True(upgrades.Add(new UpgradeRecord { SNo = "S1", Type = "OsOtaPackage", PackageId = "p1", VerTo = "2.1", Start = start }));
            Assert.True(upgrades.Add(new[] { new UpgradeRecord { SNo = "S2" }, new UpgradeRecord { SNo = "S3" } }));
            Assert.Equal(4, Raw("Diagnosis", "UpgradeRecord").Count());
            // rec keeps VerTo "2.0"; the 2.1 upgrade went to its own document.
            Assert.Equal("2.0", upgrades.Get(rec.Id.ToString()).VerTo);
            Assert.True(upgrades.Remove(rec.Id.ToString()));
            Assert.Null(upgrades.Get(rec.Id.ToString()));
        }
    }
}
