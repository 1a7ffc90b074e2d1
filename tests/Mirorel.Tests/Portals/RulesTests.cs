/*
 * Exercises the Portals rule types by building objects inline and checking what the public methods
 * return: Config and Configuration inheritance, the PackageProfile tree, ConditionObject set
 * operations, Property lookups and overrides built from JSON, and the OTA rollout checks. Where a
 * method is expected to work on copies, the tests also assert that the source objects stay
 * unchanged.
 */
using System;
using System.Linq;
using Mirorel.Portals;
using Mirorel.Portals.Data;
using Xunit;

namespace Mirorel.Tests.Portals
{
    public class RulesTests
    {
        static ConditionObject C(ConditionType t, params string[] e) { return new ConditionObject { Cond = t, Expr = e }; }

        [Fact]
        public void ConfigInheritSubsetExpiryAndUpdateParameters()
        {
            var parent = new Config
            {
                Name = "root", Type = "Product", Product = "AndroidPad", Markets = C(ConditionType.IN, "cn", "us"),
                Firmwares = new[] { new FirmwareProperty { Name = "fw", File = "a.bin", Version = "1" } },
                HardwareModels = new[] { new NameValueObject<string> { name = "hw", value = "x" } },
                Packages = new PackageProfile { Name = "p", LangNum = 3, Langs = C(ConditionType.IN, "en", "zh") }
            };
            var child = new Config
            {
                Name = "c", Parent = "root", Markets = C(ConditionType.EQ, "cn"), EndTime = DateTime.Now.AddDays(-1),
                Firmwares = new[] { new FirmwareProperty { Name = "fw", Version = "2" } },
                Packages = new PackageProfile { Name = "p", LangNum = 2 }
            };
            // Fields the child lacks come from the parent, while values the child sets are kept.
            // Product comes from the parent. The firmware named "fw" takes File "a.bin" from the
            // parent but keeps the child's Version "2". HardwareModels come whole from the parent.
            // Packages keeps LangNum 2 but takes Langs en, zh.
            child.Inherit(parent);
            Assert.Equal("AndroidPad", child.Product);
            Assert.Equal(new[] { "a.bin", "2" }, new[] { child.Firmwares[0].File, child.Firmwares[0].Version });
            Assert.Equal("x", child.HardwareModels.Single().value);
            Assert.Equal(2, child.Packages.LangNum);
            Assert.Equal(new[] { "en", "zh" }, child.Packages.Langs.Expr);
            // The child's Markets, EQ cn, lies inside the parent's IN cn, us.
            Assert.True(child.IsSubsetOf(parent));
            // The child's EndTime is a day in the past, so it is out of date. The parent sets no
            // EndTime and is not.
            Assert.True(child.IsOutOfDate);
            Assert.False(parent.IsOutOfDate);
            // The update parameters include Parent and flatten Markets into dotted names such as
            // "Markets.Cond", but leave Name out.
            var ps = child.ToUpdateParameters();
            Assert.Contains(ps, p => p.name == "Parent" && (string)p.value == "root");
            Assert.Contains(ps, p => p.name == "Markets.Cond");
            Assert.DoesNotContain(ps, p => p.name == "Name");
            child.Markets = C(ConditionType.EQ, "de");
            // EQ de lies outside IN cn, us, so the child is no longer a subset.
            Assert.False(child.IsSubsetOf(parent));

            // The first argument's Model m1 is kept over m0. Product and Global come from the
            // second argument.
            var cfg = Configuration.Inherit(new Configuration { Name = "c", Model = "m1" },
                new Configuration { Model = "m0", Product = "IOSApp", Global = new GlobalProperty { ShowVers = 2 } });
            Assert.Equal(new[] { "m1", "IOSApp" }, new[] { cfg.Model, cfg.Product });
            Assert.Equal(2, cfg.Global.ShowVers);
        }

        [Fact]
        public void PackageProfileTreeInheritsIntoClonesAndNullEntries()
        {
            var b = new PackageProfile { Name = "b" };
            var a = new PackageProfile { Name = "a", List = new[] { b },
                PackageVers = new[] { new NameValueObject<ConditionObject> { name = "pk", value = null } } };
            var root = new PackageProfile { Name = "root", LangNum = 5, List = new[] { a },
                PackageVers = new[] { new NameValueObject<ConditionObject> { name = "pk", value = C(ConditionType.GE, "2") } } };

            // With the last argument true, the node found at "root.a.b" inherits along its path.
            // It takes LangNum 5 from root, and root's "pk" version GE 2, because a's "pk" entry
            // is null.
            var found = PackageProfile.FindPackageProfileInTree(root, "root.a.b", true);
            Assert.Equal("b", found.Name);
            Assert.Equal(5, found.LangNum);
            Assert.Equal("2", found.PackageVers.Single().value.Expr[0]);
            Assert.Null(a.LangNum);                 // the stored tree is left as it was
            Assert.Null(a.PackageVers[0].value);
            // An unknown last segment gives null.
            Assert.Null(PackageProfile.FindPackageProfileInTree(root, "root.a.zz"));
            // a first-level child without children takes the stored siblings; the next step leaves them as they were
            var sibling = new PackageProfile { Name = "s" };
            var flat = new PackageProfile { Name = "root", LangNum = 5, List = new[] { new PackageProfile { Name = "e" }, sibling } };
            // Lookup through "e" still finds the sibling "s" and inherits LangNum 5 into the
            // result.
            Assert.Equal(5, PackageProfile.FindPackageProfileInTree(flat, "root.e.s", true).LangNum);
            Assert.Null(sibling.LangNum);
            var leaf = new PackageProfile { Name = "root" };
            // A node with no children returns itself for a path it cannot follow.
            Assert.Same(leaf, leaf.GetNodeValidProfile("root.x"));
            Assert.Equal(5, root.GetNodeValidProfile("root.a", true).LangNum);

            // Clone copies the child list, so renaming a child in the copy leaves root's child "a"
            // unchanged.
            var copy = root.Clone();
            copy.List[0].Name = "changed";
            Assert.Equal("a", root.List[0].Name);
            // Subset here needs LangNum 1 ≤ 2 and EQ en inside IN en, zh.
            Assert.True(new PackageProfile { Name = "p", LangNum = 1, Langs = C(ConditionType.EQ, "en") }
                .IsSubsetOf(new PackageProfile { Name = "p", LangNum = 2, Langs = C(ConditionType.IN, "en", "zh") }));
            // LangNum 3 exceeds 2, so this is not a subset.
            Assert.False(new PackageProfile { Name = "p", LangNum = 3 }.IsSubsetOf(new PackageProfile { Name = "p", LangNum = 2 }));
            // A null version condition counts as a subset of GE 2.
            Assert.True(new PackageProfile { Name = "p", PackageVers = a.PackageVers }.IsSubsetOf(new PackageProfile { Name = "p", PackageVers = root.PackageVers }));
        }

        [Fact]
        public void ConditionObjectValiditySubsetUnionAndClone()
        {
            // AND with a single expression is not valid.
            Assert.False(C(ConditionType.AND, "a").IsValid());
            Assert.True(C(ConditionType.EQ, "b").IsSubsetOf(C(ConditionType.OR, "a", "b")));
            // By these asserts, IN a, b is not a subset of OR a, b, although EQ b is.
            Assert.False(C(ConditionType.IN, "a", "b").IsSubsetOf(C(ConditionType.OR, "a", "b")));
            // c is outside the excluded a, b, so IN c is a subset of NIN a, b.
            Assert.True(C(ConditionType.IN, "c").IsSubsetOf(C(ConditionType.NIN, "a", "b")));

            // IN joined with EQ stays IN with the distinct values in order: a, b plus b, c gives
            // a, b, c.
            var u = C(ConditionType.IN, "a", "b").UnionSet(C(ConditionType.EQ, "b", "c"));
            Assert.Equal(ConditionType.IN, u.Cond);
            Assert.Equal(new[] { "a", "b", "c" }, u.Expr);
            // Joining IN with NIN gives NIN minus the included values, in either order: NIN a, b
            // joined with IN a gives NIN b.
            u = C(ConditionType.IN, "a").UnionSet(C(ConditionType.NIN, "a", "b"));
            Assert.Equal(ConditionType.NIN, u.Cond);
            Assert.Equal(new[] { "b" }, u.Expr);
            u = C(ConditionType.NIN, "a", "b").UnionSet(C(ConditionType.IN, "a"));
            Assert.Equal(ConditionType.NIN, u.Cond);
            Assert.Equal(new[] { "b" }, u.Expr);
            // A GT comparison cannot be joined with IN, so the result is null.
            Assert.Null(C(ConditionType.IN, "a").UnionSet(C(ConditionType.GT, "1")));

            var src = C(ConditionType.IN, "a");
            // The clone has its own Expr array, so editing it leaves the source unchanged.
            var clone = src.Clone();
            clone.Expr[0] = "z";
            Assert.Equal("a", src.Expr[0]);
        }

#pragma warning disable 612, 618
        /// <summary>
        /// Warnings 612 and 618 are the obsolete-member warnings, disabled for the Property calls
        /// below.
        /// </summary>
        [Fact]
        public void PropertyJsonPathsAndOverrideKeepTheChildsValues()
        {
            var parent = Property.BuildFromJson("{\"name\":\"cfg\",\"value\":[{\"name\":\"a\",\"value\":1},{\"name\":\"d\",\"value\":\"p\"},{\"name\":\"b\",\"value\":{\"name\":\"c\",\"value\":\"x\"}}]}");
            // Paths start at "this." and step down through names. A missing name gives the
            // default, as "this.zz" gives 7.
            Assert.Equal(1, parent.GetValue("this.a", 0));
            Assert.Equal("x", parent.GetValue<string>("this.b.c", null));
            Assert.Equal(7, parent.GetValue("this.zz", 7));
            // A path that does not start with "this." throws.
            Assert.Throws<InvalidOperationException>(() => parent.GetValue("a", 0));
            var sparse = Property.BuildFromJson("{\"name\":\"cfg\",\"value\":[{\"name\":\"e\",\"value\":[]},{\"name\":\"n\",\"value\":null}]}");
            // A null value gives the default, and an empty array gives an empty result.
            Assert.Equal(4, sparse.GetValue("this.n", 4));
            Assert.Empty(sparse.GetValue("this.e", new string[0]));

            var child = Property.BuildFromJson("{\"name\":\"child\",\"value\":[{\"name\":\"a\",\"value\":2}]}");
            // With false, the merged tree keeps the parent's name "cfg" and takes the child's a =
            // 2. It keeps the parent's d and b.c, which the child does not set.
            var merged = parent.Override(child, false);
            Assert.Equal("cfg", merged.name);
            Assert.Equal(2, merged.GetValue("this.a", 0));
            Assert.Equal("p", merged.GetValue<string>("this.d", null));
            Assert.Equal("x", merged.GetValue<string>("this.b.c", null));
        }
#pragma warning restore 612, 618

        [Fact]
        public void OtaRolloutRules()
        {
            var perday = new OTASetting { name = OTASetting.OTASETTING_PERDAY, vals = new[] { "5" } };
            // The per-day limit of 5 lets a count of 4 pass and blocks a count of 5, so the count
            // must be below the limit.
            Assert.True(perday.Pass("sn1", null, 4));
            Assert.False(perday.Pass("sn1", null, 5));
            // A null serial number fails.
            Assert.False(perday.Pass(null, null, 0));
            // A setting marked not valid lets any device pass.
            Assert.True(new OTASetting { name = OTASetting.OTASETTING_ALLOWDEVS, valid = false }.Pass("sn9", null, 0));

            var settings = new[]
            {
                perday,
                new OTASetting { name = OTASetting.OTASETTING_ALLOWDEVS, vals = new[] { "sn1", "sn2" } },
                new OTASetting { name = OTASetting.OTASETTING_NALLOWGRPS, vals = new[] { "g2" } },
            };
            // The device must pass every setting: sn1 is in the allowed devices and g1 is not in
            // the blocked groups.
            Assert.True(OTASetting.Pass(settings, "sn1", "g1", 0));
            Assert.False(OTASetting.Pass(settings, "sn3", "g1", 0));
            // sn2 is allowed, but group g2 is blocked, so the device fails.
            Assert.False(OTASetting.Pass(settings, "sn2", "g2", 0));
            // A null settings list passes.
            Assert.True(OTASetting.Pass(null, "sn3", null, null));

            var model = new padotaconfigModel { model = "m", settings = settings };
            Assert.True(model.Pass("sn1", "g1", 1));
            Assert.False(model.Pass("sn3", "g1", 1));
            // When allowota is false, the model rejects even a device that passes every setting.
            model.allowota = false;
            Assert.False(model.Pass("sn1", "g1", 1));
        }
    }
}
