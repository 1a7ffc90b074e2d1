/*
 * Runs the Portals maintainers against the in-memory MongoDB: packages, package types, categories,
 * profile functions, device configs, profile templates and profile masters. Storage is one list
 * per database and collection for the whole process, so each test first clears the collections it
 * uses. Each test is one long sequence in which every step relies on the state the earlier steps
 * left, so moving or removing a step changes later results.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Mirorel.Portals;
using Mirorel.Portals.Data.NoSql;
using Mirorel.Portals.NoSql;
using MongoDB.Bson;
using Xunit;
using static Mirorel.Tests.Portals.MongoKit;

namespace Mirorel.Tests.Portals
{
    public class CatalogueMongoTests
    {
        /// <summary>
        /// Builds a ConditionObject from a condition type and its expression values.
        /// </summary>
        static ConditionObject C(ConditionType t, params string[] e) { return new ConditionObject { Cond = t, Expr = e }; }

        [Fact]
        public void PackagesTypesCategoriesFunctionsAndDeviceConfigs()
        {
            Clear("Diagnosis", "Packages", "PackageTypes", "Categories", "ProfileFunctions");
            Clear("DevCfgDb", "DevCfgs");

            var packages = new PackageMaintainer();
            var a = new SoftPackage { Name = "A", Vehicle = "BMW", Culture = "en", Version = "1.0" };
            Assert.True(packages.Add(a));
            // A second package with an existing name is refused.
            Assert.False(packages.Add(new SoftPackage { Name = "A" }));
            Assert.True(packages.Add(new[] { new SoftPackage { Name = "B", Vehicle = "BMW", Culture = "zh" }, new SoftPackage { Name = "C", Vehicle = "VW", Culture = "en" } }));
            // The batch add fails because C already exists.
            Assert.False(packages.Add(new[] { new SoftPackage { Name = "C" } }));
            Assert.Equal("A", packages.Get(new[] { a.Id }).Single().Name);
            // Lookup by names ignores the unknown "Z".
            Assert.Equal(new[] { "A", "C" }, packages.Get(new[] { "A", "C", "Z" }).Select(p => p.Name).OrderBy(n => n));
            Assert.Equal(new[] { "A" }, packages.Get(new[] { "BMW" }, "en").Select(p => p.Name));
            // A null culture matches every culture, so both BMW packages come back; null for both
            // arguments returns all three.
            Assert.Equal(new[] { "A", "B" }, packages.Get(new[] { "BMW" }, null).Select(p => p.Name).OrderBy(n => n));
            Assert.Equal(3, packages.Get((string[])null, null).Length);
            // partial update: only the members set are written
            var change = new SoftPackage { Version = "1.1", Groups = C(ConditionType.IN, "g1") };
            Assert.True(packages.Update(a.Id, change.ToUpdateParameters().ToArray()));
            var a2 = packages.Get("A");
            // Culture keeps "en" because the change did not set it.
            Assert.Equal(new object[] { "1.1", "en", ConditionType.IN, "g1" }, new object[] { a2.Version, a2.Culture, a2.Groups.Cond, a2.Groups.Expr[0] });
            // replace
            Assert.True(packages.Update(new SoftPackage { Id = a.Id, Name = "A", Version = "2.0" }));
            // Update with a whole package replaces the document, so the Culture that was not set
            // becomes null.
            Assert.Equal(new object[] { "2.0", null }, new object[] { packages.Get("A").Version, packages.Get("A").Culture });
            Assert.True(packages.UpdateByName(new SoftPackage { Name = "B", Version = "9" }));
            Assert.Equal("9", packages.Get("B").Version);
            Assert.True(packages.RemoveByName("B"));
            Assert.True(packages.Remove(packages.Get("C").Id.ToString()));
            // After removing B by name and C by id text, only A is left.
            Assert.Equal(new[] { "A" }, packages.Get((string[])null, null).Select(p => p.Name));
            // an update by id removes that package only, even under another package's name
            var d = new SoftPackage { Name = "D" };
            Assert.True(packages.Add(d));
            Assert.True(packages.Update(new SoftPackage { Id = packages.Get("A").Id, Name = "D" }));
            // D's own document is still found by its id.
            Assert.Single(packages.Get(new[] { d.Id }));

            var types = new PackageTypeMaintainer();
            Assert.True(types.Add(new PackageType { Code = "T1", Vehicles = new[] { "BMW" }, Folder = "f" }));
            Assert.False(types.Add(new PackageType { Code = "T1" }));
            Assert.True(types.Add(new[] { new PackageType { Code = "T2" }, new PackageType { Code = "T3" } }));
            Assert.True(types.Update("T1", new PackageType { Folder = "g", Models = C(ConditionType.EQ, "m") }.ToUpdateParameters().ToArray()));
            var t1 = types.Get("T1");
            // The partial update keeps Vehicles and sets Folder and Models.
            Assert.Equal(new object[] { "g", "BMW", "m" }, new object[] { t1.Folder, t1.Vehicles[0], t1.Models.Expr[0] });
            Assert.Equal(new[] { "T1", "T3" }, types.Get(new[] { "T1", "T3" }).Select(t => t.Code).OrderBy(c => c));
            Assert.True(types.Remove("T2"));
            // Removing T2 leaves T1 and T3.
            Assert.Equal(2, types.GetAll().Length);

            var categories = new CategoryMaintainer();
            Assert.True(categories.Add(new Category { name = "lang", Group = "g", value = new[] { "en" } }));
            Assert.False(categories.Add(new Category { name = "lang", Group = "g" }));
            Assert.True(categories.AddValue("lang", "zh"));
            // Adding a value that is already there still returns true, and it is stored only once.
            Assert.True(categories.AddValue("lang", "zh"));
            Assert.True(categories.AddValues("lang", new[] { "de", "fr", "en" }));
            Assert.True(categories.RemoveValue("lang", "de"));
            // Removing a value that is not there ("xx") does not make the call fail.
            Assert.True(categories.RemoveValues("lang", new[] { "fr", "xx" }));
            // After these steps "lang" holds en and zh: de and fr were removed and the repeated en
            // and zh were not stored twice.
            Assert.Equal(new[] { "en", "zh" }, Stored(categories, "lang"));
            // SetValues replaces the whole list.
            Assert.True(categories.SetValues("lang", new[] { "ja" }));
            Assert.Equal(new[] { "ja" }, Stored(categories, "lang"));
            Assert.True(categories.Update(new Category { name = "lang", Group = "h", value = new[] { "ko" } }));
            Assert.True(categories.Add(new[] { new Category { name = "zone", Group = "g" } }));
            Assert.True(categories.Remove("zone"));
            // An empty condition matches every category; only "lang" is left, with the group set
            // by Update.
            Assert.Equal("h", categories.Get(new CategoryCondition()).Single().Group);

            var functions = new ProfileFunctionMaintainer();
            var f = new ProfileFunction { Name = "F1", SerialNos = new[] { "S1" }, EnableFlag = 1 };
            Assert.True(functions.Add(f));
            Assert.False(functions.Add(new ProfileFunction { Name = "F1" }));
            Assert.True(functions.Add(new[] { new ProfileFunction { Name = "F2" } }));
            Assert.True(functions.Update(f.Id, new ProfileFunction { Description = "d", FunctionCodes = new[] { "x", "y" } }.ToUpdateParameters().ToArray()));
            var f1 = functions.Get("F1");
            // The partial update set Description and two FunctionCodes while SerialNos and
            // EnableFlag 1 remain.
            Assert.Equal(new object[] { "d", "S1", 2, 1 }, new object[] { f1.Description, f1.SerialNos[0], f1.FunctionCodes.Length, f1.EnableFlag });
            Assert.True(functions.Update(new ProfileFunction { Id = f.Id, Name = "F1", EnableFlag = 0 }));
            // The full Update replaces the document, so Description is null again.
            Assert.Null(functions.Get("F1").Description);
            Assert.True(functions.UpdateByName(new ProfileFunction { Name = "F2", Description = "e" }));
            Assert.Equal(2, functions.Get(new[] { "F1", "F2" }).Length);
            Assert.True(functions.RemoveByName("F2"));
            Assert.True(functions.Remove(functions.Get("F1").Id.ToString()));
            // Get by name returns null once the function is removed.
            Assert.Null(functions.Get("F1"));

#pragma warning disable 612, 618
            var devCfgs = new DeviceConfigDataMaintainer();
            var cfg = new DeviceConfig { name = "pad", value = new[] { new Property { name = "screen", value = 10 }, new Property { name = "os", value = "7.1" } } };
            Assert.True(devCfgs.AddConfig(cfg));
            // Adding the same config name again is refused.
            Assert.False(devCfgs.AddConfig(cfg));
            // The raw stored document is read through MongoKit to check the field name written.
            Assert.Equal("pad", Raw("DevCfgDb", "DevCfgs").FindAll().Single()["name"].AsString);
            var read = devCfgs.GetConfig("pad");
            Assert.NotEqual(ObjectId.Empty, read.Id);
            // Values are read by a path starting with "this.", falling back to the given default.
            Assert.Equal(10, read.GetValue("this.screen", 0));
            // an integer past the int range, such as a time in milliseconds, is read as long
            Assert.Equal(1700000000000L, Property.BuildFromJson("{\"name\":\"stamp\",\"value\":1700000000000}").value);
            Assert.Equal(new[] { 1L, 1700000000000L }, Property.BuildFromJson("{\"name\":\"stamps\",\"value\":[1,1700000000000]}").value);
            // Unknown names such as "none" are skipped.
            Assert.Equal("7.1", devCfgs.GetConfigs(new[] { "pad", "none" }).Single().GetValue<string>("this.os", null));
#pragma warning restore 612, 618
        }

        [Fact]
        public void ProfileTemplatesAndProfileMasters()
        {
            Clear("Diagnosis", "Profiles", "ProfileTemplates");

            var templates = new ProfileTemplateMaintainer();
            Assert.True(templates.AddProfileTemplate(new ProfileTemplate { Name = "base", Product = "AndroidPad", Model = "m0", Global = new GlobalProperty { ShowVers = 3 } }));
            Assert.True(templates.AddProfileTemplate(new ProfileTemplate { Name = "kid", Parent = "base", Model = "m1" }));
            Assert.False(templates.AddProfileTemplate(new ProfileTemplate { Name = "kid" }));
            // Passing true fills in members left unset from the parent: Product and Global come
            // from base while the kid's own Model is kept.
            var kid = templates.GetProfileTemplate("kid", true);
            Assert.Equal(new object[] { "AndroidPad", "m1", 3 }, new object[] { kid.Product, kid.Model, kid.Global.ShowVers });
            // Without that flag the kid's unset Product stays null.
            Assert.Null(templates.GetProfileTemplate("kid").Product);
            Assert.True(templates.AddProfileTemplate(new ProfileTemplate { Name = "kid3", Parent = "base" }));
            Assert.All(templates.GetProfileTemplates(new[] { "kid", "kid3" }, true), t => Assert.Equal("AndroidPad", t.Product));
            Assert.True(templates.Update("kid", new[] { new NameValueObject<object> { name = "Culture", value = "en" } }));
            // Clone copies the document under a new name and a new id, including the Culture just
            // set by Update.
            var copy = templates.Clone("kid", "kid2");
            Assert.NotEqual(kid.Id, copy.Id);
            Assert.Equal(new[] { "en", "m1" }, new[] { templates.GetProfileTemplate("kid2").Culture, templates.GetProfileTemplate("kid2").Model });
            // Cloning onto a name that already exists returns null.
            Assert.Null(templates.Clone("kid", "kid2"));
            Assert.True(templates.RemoveProfileTemplate("kid2"));
            Assert.Null(templates.GetProfileTemplate("kid2"));

            var masters = new ProfileMasterMaintainer();
            Assert.True(masters.Add(new ProfileMaster { Name = "root", Type = "Product", Markets = C(ConditionType.IN, "cn"),
                Packages = new PackageProfile { Name = "pk", LangNum = 2, List = new[] { new PackageProfile { Name = "a" } } } }));
            Assert.True(masters.Add(new ProfileMaster { Name = "leaf", Parent = "root", Culture = "en" }));
            Assert.False(masters.Add(new ProfileMaster { Name = "leaf" }));
            // The leaf takes Type, Markets and Packages from root.
            var leaf = masters.Get("leaf", true);
            Assert.Equal(new object[] { "Product", "cn", 2 }, new object[] { leaf.Type, leaf.Markets.Expr[0], leaf.Packages.LangNum });
            Assert.True(masters.Add(new ProfileMaster { Name = "leaf3", Parent = "root" }));
            Assert.All(masters.Get(new[] { "leaf", "leaf3", "root" }, true), p => Assert.Equal("Product", p.Type));
            Assert.True(masters.Remove("leaf3"));

            Assert.True(masters.AddFirmwares("leaf", new[] { new FirmwareProperty { Name = "fw1", File = "a.bin", Version = "1" }, new FirmwareProperty { Name = "fw2", File = "b.bin" } }));
            Assert.True(masters.UpdateFirmware("leaf", new FirmwareProperty { Name = "fw1", File = "a.bin", Version = "2" }));
            Assert.True(masters.RemoveFirmware("leaf", "fw2"));
            var fws = masters.Get("leaf").Firmwares;
            // fw1 has its new version and fw2 is gone.
            Assert.Equal("fw1:2", string.Join(",", fws.Select(x => x.Name + ":" + x.Version)));
            Assert.True(masters.AddHardwareModels("leaf", new[] { new NameValueObject<string> { name = "h1", value = "x" }, new NameValueObject<string> { name = "h2", value = "y" } }));
            Assert.True(masters.UpdateHardwareModels("leaf", new NameValueObject<string> { name = "h1", value = "z" }));
            Assert.True(masters.RemoveHardwareModels("leaf", "h2"));
            Assert.Equal("h1=z", string.Join(",", masters.Get("leaf").HardwareModels.Select(x => x.name + "=" + x.value)));
            Assert.True(masters.AddMisc("leaf", new[] { new NameValueObject<string> { name = "m1", value = "1" }, new NameValueObject<string> { name = "m2", value = "2" } }));
            Assert.True(masters.UpdateMisc("leaf", new NameValueObject<string> { name = "m2", value = "3" }));
            Assert.True(masters.RemoveMisc("leaf", "m1"));
            Assert.Equal("m2=3", string.Join(",", masters.Get("leaf").Misc.Select(x => x.name + "=" + x.value)));

            // Sets Model while keeping the Culture set earlier; Misc ends with one entry.
            Assert.True(masters.UpdateNoPackage(new ProfileMaster { Name = "leaf", Model = "m9", Misc = new[] { new NameValueObject<string> { name = "m3", value = "4" } } }));
            leaf = masters.Get("leaf");
            Assert.Equal(new object[] { "m9", "en", 2 }, new object[] { leaf.Model, leaf.Culture, leaf.Misc.Length });

            // Package profile paths are dotted names starting at the root profile "pk", so "pk.a"
            // is the child named a.
            Assert.True(masters.AddPackageProfile("root", "pk.a", new PackageProfile { Name = "b", VehNum = 1 }));
            // "a" is not "ab": no node has that path
            Assert.False(masters.AddPackageProfile("root", "pk.ab", new PackageProfile { Name = "c" }));
            // The update changes VehNum of the new child b.
            Assert.True(masters.UpdatePackageProfile("root", "pk.a.b", new PackageProfile { VehNum = 5 }));
            Assert.Equal(5, PackageProfile.FindPackageProfileInTree(masters.Get("root").Packages, "pk.a.b").VehNum);
            Assert.True(masters.RemovePackageProfile("root", "pk.a.b"));
            Assert.Empty(masters.Get("root").Packages.List[0].List);
            Assert.True(masters.RemovePackageProfile("root", "pk"));
            // Removing the root path clears Packages entirely, so there is no longer any node to
            // add under.
            Assert.Null(masters.Get("root").Packages);
            Assert.False(masters.AddPackageProfile("root", "pk", new PackageProfile { Name = "a" }));

            Assert.True(masters.Update("root", new[] { new NameValueObject<object> { name = "Description", value = "d" } }));
            Assert.Equal("d", masters.Get("root").Description);
            Assert.True(masters.Replace(new ProfileMaster { Name = "root", Type = "Service" }));
            // Replace writes the whole document, so the Description set just before is gone.
            Assert.Equal(new object[] { "Service", null }, new object[] { masters.Get("root").Type, masters.Get("root").Description });
            var clone = masters.Clone("leaf", "leaf2");
            Assert.Equal("m9", masters.Get("leaf2").Model);
            Assert.NotEqual(masters.Get("leaf").Id, clone.Id);
            Assert.True(masters.Remove("leaf2"));
            Assert.Null(masters.Get("leaf2"));

            // a profile posted from a form, with and without an "Id"
            Assert.Equal("S1", Profile.FromNameValueCollection(new NameValueCollection { { "parameters", "{\"Name\":\"p1\",\"SerialNo\":\"S1\"}" } }).SerialNo);
            // An "Id" posted as ObjectId text is accepted along with the other members.
            Assert.Equal("p2", Profile.FromNameValueCollection(new NameValueCollection { { "parameters", "{\"Id\":\"" + ObjectId.GenerateNewId() + "\",\"Name\":\"p2\"}" } }).Name);
        }

        /// <summary>
        /// Reads a category by exact name and sorts its values, so comparisons do not depend on
        /// storage order.
        /// </summary>
        static string[] Stored(CategoryMaintainer m, string name)
        {
            return m.Get(new CategoryCondition { name = PortalsDatabase.Eq("name", name) }).Single().value.OrderBy(v => v).ToArray();
        }
    }
}
