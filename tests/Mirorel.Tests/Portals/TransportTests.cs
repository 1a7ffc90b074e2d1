/*
 * Round-trips Mongo models through their transport wraps as an HTTP form would carry them. Form
 * serializes a wrap to JSON under the "parameters" key, and FromHttp reads it back. UnwrapWithId
 * restores the ObjectId from its string form. It also checks null and Id-less edge cases and the
 * array conversion helpers.
 */
using System;
using System.Collections.Specialized;
using Mirorel.Enterprise;
using Mirorel.Portals;
using Mirorel.Portals.Data;
using Mirorel.Portals.Data.NoSql;
using Mirorel.Portals.NoSql;
using Mirorel.Portals.NoSql.Diagnosis;
using Mirorel.Portals.NoSql.Scan;
using MongoDB.Bson;
using Xunit;

namespace Mirorel.Tests.Portals
{
    public class TransportTests
    {
        /// <summary>
        /// FromHttp is handed this collection, so the JSON must sit under the "parameters" key.
        /// </summary>
        static NameValueCollection Form(object o) { return new NameValueCollection { { "parameters", o.SerializeToJSONEx() } }; }

        [Fact]
        public void PackageWrapRoundTripsThroughHttp()
        {
            var id = ObjectId.GenerateNewId();
            var pkg = new SoftPackage { Id = id, Name = "n", Version = "1.0", VersionCode = 3, Size = 10,
                Groups = new ConditionObject { Cond = ConditionType.IN, Expr = new[] { "g" } } };

            var wrap = PackageWrap.WrapWithId(pkg);
            Assert.Equal(id.ToString(), wrap.Id);
            // A package with no Id set wraps with a null Id string, and wrapping a null package
            // gives null.
            Assert.Null(PackageWrap.WrapWithId(new SoftPackage()).Id);
            Assert.Null(PackageWrap.Wrap(null));

            // Full path: the wrap goes to JSON in the form, FromHttp parses it, and UnwrapWithId
            // turns the Id string back into the same ObjectId.
            var back = PackageWrap.FromHttp(Form(wrap)).UnwrapWithId();
            Assert.Equal(id, back.Id);
            Assert.Equal(new object[] { "n", "1.0", 3, 10, "g" }, new object[] { back.Name, back.Version, back.VersionCode, back.Size, back.Groups.Expr[0] });

            // A null array converts to an empty array, not to null.
            Assert.Empty(((SoftPackage[])null).ToPackageWrapArray());
            Assert.Equal(id.ToString(), new[] { pkg }.ToPackageWrapArray()[0].Id);
            var rec = new DbDiagnosisRecord { Id = id, VIN = "V1" };
            Assert.Equal("V1", new[] { rec }.ToDiagnosisRecordWrapArray()[0].VIN);
            // ToDiagnosisRecordArray hands back the same instance, not a copy.
            Assert.Same(rec, new[] { rec }.ToDiagnosisRecordArray()[0]);
            Assert.Equal(id.ToString(), new[] { new DbScanRecord { Id = id, VIN = "V2" } }.ToScanRecordWrapArray()[0].Id);
        }

        [Fact]
        public void NoSqlWrapsRoundTripThroughHttp()
        {
            var id = ObjectId.GenerateNewId();
            var cmp = PackageCompareWrap.FromHttp(Form(PackageCompareWrap.WrapWithId(
                new PackageCompareData { Id = id, Name = "c", OriginVersion = "1", DestVersion = "2" }))).UnwrapWithId();
            Assert.Equal(new object[] { id, "c", "1", "2" }, new object[] { cmp.Id, cmp.Name, cmp.OriginVersion, cmp.DestVersion });

            var up = PackageUpgradeRecordWrap.FromHttp(Form(PackageUpgradeRecordWrap.WrapWithId(
                new PackageUpgradeRecord { Id = id, SerialNo = "sn", Status = 2 }))).UnwrapWithId();
            Assert.Equal(new object[] { id, "sn", 2 }, new object[] { up.Id, up.SerialNo, up.Status });

            var fn = ProfileFunctionWrap.FromHttp(Form(ProfileFunctionWrap.WrapWithId(
                new ProfileFunction { Id = id, Name = "f", SerialNos = new[] { "a", "b" } }))).UnwrapWithId();
            Assert.Equal(id, fn.Id);
            Assert.Equal(new[] { "a", "b" }, fn.SerialNos);

            Assert.Null(ProfileFunctionWrap.WrapWithId(new ProfileFunction()).Id);
            // A wrap with no Id unwraps to ObjectId.Empty rather than failing.
            Assert.Equal(ObjectId.Empty, new PackageCompareWrap { Name = "x" }.UnwrapWithId().Id);
        }
    }
}
