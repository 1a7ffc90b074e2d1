/*
 * Runs the user, device, trade, svcard and ota_profile maintainers of the Portals SQL database
 * through add, duplicate refusal, update, removal and paged search. Each maintainer comes from
 * DataMaintainerFactory by interface and is disposed by its using block. The user test also shows
 * how Activate ties a device serial to an account, and how a user search can be limited to one
 * organisation's devices, with Total set on the condition.
 */
using System;
using System.Linq;
using Mirorel.Enterprise.Data;
using Mirorel.Portals;
using Mirorel.Portals.Data;
using Mirorel.Portals.SearchCondition;
using Mirorel.Sql;
using Xunit;
using static Mirorel.Tests.Portals.PortalsDatabase;

namespace Mirorel.Tests.Portals
{
    public class AccountsDbTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so Ensure runs before every test method.
        /// </summary>
        public AccountsDbTests() { Ensure(); }

        [Fact]
        public void UsersAddUpdateRemoveActivateAndSearchByOrganisation()
        {
            using (var users = DataMaintainerFactory.CreateDataMaintainer<IuserMaintainer>(Name))
            using (var devices = DataMaintainerFactory.CreateDataMaintainer<IdeviceMaintainer>(Name))
            {
                // A search with no match yields null rather than an empty array.
                Assert.Null(users.Get(new UserCondition { acc_name = Eq("acc_name", "nobody") }));
                Assert.True(users.Add(new user { acc_name = "u1", sno = "S1", passwd = "p" }));
                // A second Add with an existing acc_name is refused even though the other fields
                // differ.
                Assert.False(users.Add(new user { acc_name = "u1", sno = "S0" }));
                Assert.True(users.AddRange(new[] { new user { acc_name = "u2", sno = "S2" }, new user { acc_name = "u3" } }));
                // The whole batch is refused because u3 is taken, so u4 is not stored either, as
                // the null search below confirms.
                Assert.False(users.AddRange(new[] { new user { acc_name = "u3" }, new user { acc_name = "u4" } }));
                // Update merges: sno, left unset here, stays S2 while nick_name is written, as the
                // next lines check.
                Assert.True(users.Update(new user { acc_name = "u2", nick_name = "nick" }));
                var u2 = users.Get(new UserCondition { acc_name = Eq("acc_name", "u2") })[0];
                Assert.Equal(new[] { "nick", "S2" }, new[] { u2.nick_name, u2.sno });
                Assert.True(users.Remove(new user { acc_name = "u3" }));
                Assert.Null(users.Get(new UserCondition { acc_name = Eq("acc_name", "u3", "u4") }));

                // Activate binds the serial to the account, and moves it when another account activates it.
                Assert.True(devices.Add(new device { sno = "S9", active_code = "A9", org_id = "org9" }));
                // Activate is called for an account never added through Add; the S9 device row
                // then carries u9, D9 and an activation time.
                Assert.True(users.Activate(new user { acc_name = "u9", sno = "S9", dev_id = "D9", email = "a@b.c" }));
                var dev = devices.Get(new DeviceCondition { sno = Eq("sno", "S9") })[0];
                Assert.Equal(new[] { "u9", "D9" }, new[] { dev.acc_name, dev.dev_id });
                Assert.NotNull(dev.active_time);
                // Activating S9 under u10 leaves no u9 user and gives u10 the serial; the users
                // left are u1, u2 and u10, three in all.
                Assert.True(users.Activate(new user { acc_name = "u10", sno = "S9" }));
                Assert.Null(users.Get(new UserCondition { acc_name = Eq("acc_name", "u9") }));
                Assert.Equal("S9", users.Get(new UserCondition { acc_name = Eq("acc_name", "u10") })[0].sno);
                Assert.Equal(3, users.Get(new UserCondition()).Length);

                // Search restricted to the users whose serial belongs to a device of the organisation, with paging.
                Assert.True(devices.AddRange(new[] { new device { sno = "S1", active_code = "A1", org_id = "org1" }, new device { sno = "S2", active_code = "A2", org_id = "org1" } }));
                // One row per page, so Single holds whichever of u1 and u2 comes first on the page
                // asked for; Total still counts both org1 users, while u10 on org9's S9 is left
                // out.
                var cond = new UserCondition { PageIndex = 1, PageSize = 1 };
                Assert.Contains(users.Get(cond, "org1").Single().acc_name, new[] { "u1", "u2" });
                Assert.Equal(2, cond.Total);
            }
        }

        [Fact]
        public void DevicesTradesCardsAndOtaProfiles()
        {
            using (var devices = DataMaintainerFactory.CreateDataMaintainer<IdeviceMaintainer>(Name))
            {
                // D1 sets optional columns so that the later update and null-setting can be
                // checked against them.
                Assert.True(devices.AddRange(new[] { new device { sno = "D1", active_code = "A", dev_type = "pad", osv = "7", pctool = true }, new device { sno = "D2", active_code = "A" } }));
                Assert.False(devices.Add(new device { sno = "D1", active_code = "A" }));
                Assert.False(devices.AddRange(new[] { new device { sno = "D2", active_code = "A" }, new device { sno = "D3", active_code = "A" } }));
                // Only appv is written; pctool stays true from the first insert, as the check of
                // d1 shows.
                Assert.True(devices.Update(new device { sno = "D1", appv = "2.0" }));
                // SetFieldsNull clears the named columns of the device with that serial and
                // returns false when no such device exists.
                Assert.True(devices.SetFieldsNull("D1", new[] { "dev_type", "osv" }));
                Assert.False(devices.SetFieldsNull("nope", new[] { "osv" }));
                var d1 = devices.Get(new DeviceCondition { sno = Eq("sno", "D1") })[0];
                Assert.Equal(new object[] { null, null, "2.0", true }, new object[] { d1.dev_type, d1.osv, d1.appv, d1.pctool });
                Assert.True(devices.Remove(new device { sno = "D2" }));
                Assert.Null(devices.Get(new DeviceCondition { sno = Eq("sno", "D2") }));
            }

            using (var trades = DataMaintainerFactory.CreateDataMaintainer<ItradeMaintainer>(Name))
            {
                // amount and tdate are set only here, so the later read checks that they survive
                // the state update.
                Assert.True(trades.Add(new trade { tid = "T1", tstate = trade.TRADE_STATE_PENDING, amount = 9.5m, tdate = new DateTime(2024, 1, 2, 3, 4, 5) }));
                Assert.False(trades.Add(new trade { tid = "T1" }));
                Assert.True(trades.AddRange(new[] { new trade { tid = "T2" }, new trade { tid = "T3" } }));
                Assert.False(trades.AddRange(new[] { new trade { tid = "T3" } }));
                Assert.True(trades.Update(new trade { tid = "T1", tstate = trade.TRADE_STATE_COMPLETED }));
                var t1 = trades.Get(new TradeSearchCondition { tid = Eq("tid", "T1") })[0];
                Assert.Equal(new object[] { "COMPLETED", 9.5m, new DateTime(2024, 1, 2, 3, 4, 5) }, new object[] { t1.tstate, t1.amount, t1.tdate });
                Assert.False(trades.Remove(new trade { tid = "T3" }));   // trades are never deleted
                // Total is 3: T1, T2 and T3 all remain because Remove refused T3.
                var cond = new TradeSearchCondition { PageIndex = 1, PageSize = 1 };
                Assert.Single(trades.Get(cond));
                Assert.Equal(3, cond.Total);
            }

            using (var cards = DataMaintainerFactory.CreateDataMaintainer<ISvcardMaintainer>(Name))
            {
                Assert.False(cards.Add(new svcard { cid = "C1" }));   // svcset and orgid are required
                Assert.True(cards.Add(new svcard { cid = "C1", svcset = "s", orgid = "o", svcdays = 30 }));
                // Refused as a duplicate cid, not for missing fields, since svcset and orgid are
                // given.
                Assert.False(cards.Add(new svcard { cid = "C1", svcset = "s", orgid = "o" }));
                // Only devid changes; svcset and svcdays keep their inserted values.
                Assert.True(cards.Update(new svcard { cid = "C1", devid = "D1" }));
                var c1 = cards.Get(new SvcardCondition { cid = Eq("cid", "C1") })[0];
                Assert.Equal(new object[] { "D1", "s", 30 }, new object[] { c1.devid, c1.svcset, c1.svcdays });
            }

            using (var ota = DataMaintainerFactory.CreateDataMaintainer<Iota_profileMaintainer>(Name))
            {
                Assert.True(ota.Add(new ota_profile { sno = "O1", tgt_ver = "1.0" }));
                Assert.False(ota.Add(new ota_profile { sno = "O1" }));
                Assert.True(ota.AddRange(new[] { new ota_profile { sno = "O2" }, new ota_profile { sno = "O3" } }));
                // A one-item batch with an existing sno is refused.
                Assert.False(ota.AddRange(new[] { new ota_profile { sno = "O1" } }));
                Assert.True(ota.Update(new ota_profile { sno = "O2", cause = "beta" }));
                Assert.Equal("beta", ota.Get(new OtaProfileCondition { sno = Eq("sno", "O2") })[0].cause);
                Assert.True(ota.Remove(new ota_profile { sno = "O3" }));
                // With O3 removed, O1 and O2 are left, and an empty condition returns both.
                Assert.Equal(2, ota.Get(new OtaProfileCondition()).Length);
            }
        }
    }
}
