/*
 * Exercises the risk-control Mongo maintainers against a live database through the MongoKit
 * helpers. It clears the collections it writes, then runs a generic CRUD pass on each maintainer
 * using Crud. It adds targeted checks for duplicate refusal, add-or-update merging, batch adds,
 * status updates and bulk flag updates. Raw reads stored documents directly, so the counts reflect
 * what is actually in each collection.
 */
using System;
using System.Linq;
using Mirorel.Portals.Data.NoSql.RiskControl;
using Mirorel.Portals.Data.NoSql.RiskControl.EarlyWarning;
using Xunit;
using static Mirorel.Tests.Portals.MongoKit;

namespace Mirorel.Tests.Portals
{
    public class RiskControlMongoTests
    {
        [Fact]
        public void RiskControlMaintainers()
        {
            // The first argument names the database and the rest name the collections this test
            // writes, so the counts read through Raw start from zero.
            Clear("RiskControl", "WhiteList", "SerialNoConfig", "ControlConfig", "CallServiceRecord", "LocationCallServiceRecord",
                "EarlyWarningPosition", "EarlyWarningRecord", "EarlyWarningNoticeRule", "SpecialFaultCode", "DeviceOperationRecord");

            var white = new WhiteListMaintainer();
            Assert.True(white.Add(new WhiteList { Type = WhiteList.TYPE_DEVICE, Code = "SN1" }));
            // The same Type and Code a second time is refused with false rather than stored twice.
            Assert.False(white.Add(new WhiteList { Type = WhiteList.TYPE_DEVICE, Code = "SN1" }));
            Crud(white.Add, white.Get, white.Update, white.Remove,
                new WhiteList { Type = WhiteList.TYPE_ADDRESS_POSITION, Code = "SN1", CreationTime = DateTime.UtcNow }, w => w.Remark = "r", w => w.Remark);

            var serials = new SerialNoConfigMaintainer();
            Crud(serials.Add, serials.Get, serials.Update, serials.Remove,
                new SerialNoConfig { SerialNo = "S1", BpicAlertCount = 3 }, s => s.BpicBlockCount = 5, s => s.BpicAlertCount + "/" + s.BpicBlockCount);
            Assert.True(serials.Add(new SerialNoConfig { SerialNo = "S2", CodeFileAlertCount = 7 }));
            // The duplicate S2 is refused, and the next line shows the stored record still has
            // CodeFileAlertCount 7, so a refused Add does not overwrite.
            Assert.False(serials.Add(new SerialNoConfig { SerialNo = "S2" }));
            Assert.Equal(7, serials.GetBySerialNo("S2").CodeFileAlertCount);

            var configs = new ControlConfigMaintainer();
            var created = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            Assert.True(configs.AddOrUpdate(new ControlConfig { Type = ControlConfig.TYPE_EARLY_WARNING_ADDRESS, DeviceSameAddressLimit = 2, Creator = "a", CreationTime = created }));
            var first = configs.Get(ControlConfig.TYPE_EARLY_WARNING_ADDRESS);
            // A second AddOrUpdate for the same Type merges into the existing record: Id, Creator
            // "a" and the first CreationTime are kept, while DeviceSameAddressLimit becomes 4.
            Assert.True(configs.AddOrUpdate(new ControlConfig { Type = ControlConfig.TYPE_EARLY_WARNING_ADDRESS, DeviceSameAddressLimit = 4, Creator = "b", CreationTime = DateTime.UtcNow }));
            var second = configs.Get(ControlConfig.TYPE_EARLY_WARNING_ADDRESS);
            Assert.Equal(new object[] { first.Id, "a", created, 4 }, new object[] { second.Id, second.Creator, second.CreationTime, second.DeviceSameAddressLimit });
            second.Value1 = 9;
            Assert.True(configs.Update(second));
            Assert.Equal(9, configs.Get(ControlConfig.TYPE_EARLY_WARNING_ADDRESS).Value1);
            Assert.True(configs.Remove(second.Id.ToString()));
            Assert.Null(configs.Get(ControlConfig.TYPE_EARLY_WARNING_ADDRESS));

            var calls = new CallServiceRecordMaintainer();
            var call = new CallServiceRecord { ServiceName = "svc", SerialNo = "S1", CreationTime = DateTime.UtcNow };
            // A batch Add stores both records; call.Id is used right after, so the test relies on
            // Add filling in Ids.
            Assert.True(calls.Add(new[] { call, new CallServiceRecord { ServiceName = "svc2" } }));
            Assert.Equal(2, Raw("RiskControl", "CallServiceRecord").Count());
            Assert.True(calls.Remove(call.Id.ToString()));
            // Removing one of the two batch records by its Id string takes the count from 2 to 1.
            Assert.Equal(1, Raw("RiskControl", "CallServiceRecord").Count());
            var located = new LocationCallServiceRecordMaintainer();
            var loc = new LocationCallServiceRecord { ServiceName = "loc", Ip = "127.0.0.1" };
            Assert.True(located.Add(new[] { loc }));
            Assert.True(located.Remove(loc.Id.ToString()));
            Assert.Equal(0, Raw("RiskControl", "LocationCallServiceRecord").Count());

            var positions = new EarlyWarningPositionMaintainer();
            Crud(positions.Add, positions.Get, positions.Update, positions.Remove,
                new EarlyWarningPosition { Code = "P1", Longitude = 113.5m, Latitude = 22.25m }, p => p.DiameterRange = 500, p => p.Code + p.Longitude + p.DiameterRange);
            var pos = new EarlyWarningPosition { Code = "P2", Status = "on" };
            Assert.True(positions.Add(pos));
            // A second position with Code P2 is refused.
            Assert.False(positions.Add(new EarlyWarningPosition { Code = "P2" }));
            Assert.True(positions.UpdateStatus(pos.Id.ToString(), "off"));
            Assert.Equal("off", positions.Get(pos.Id.ToString()).Status);

            var records = new EarlyWarningRecordMaintainer();
            Crud(records.Add, records.Get, records.Update, records.Remove,
                new EarlyWarningRecord { Type = EarlyWarningRecord.TYPE_EARLY_WARNING_FAULT_CODE, SNo = "S1" }, r => r.HaveNotification = true, r => r.SNo + r.HaveNotification);
            var rules = new EarlyWarningNoticeRuleMaintainer();
            Crud(rules.Add, rules.Get, rules.Update, rules.Remove,
                new EarlyWarningNoticeRule { SerialNoPrefix = "98" }, r => r.Receivers = "x,y", r => r.Receivers);
            Assert.True(rules.Add(new EarlyWarningNoticeRule { SerialNoPrefix = "97" }));
            Assert.True(rules.Add(new EarlyWarningNoticeRule { SerialNoPrefix = "96" }));
            // Only 96 and 97 are expected, so the rule passed to Crud must be gone by now.
            Assert.Equal(new[] { "96", "97" }, rules.GetAll().Select(r => r.SerialNoPrefix).OrderBy(s => s));
            var codes = new SpecialFaultCodeMaintainer();
            Crud(codes.Add, codes.Get, codes.Update, codes.Remove,
                new SpecialFaultCode { Type = SpecialFaultCode.TYPE_DTC, Code = "P0001" }, c => c.Brand = "b", c => c.Code + c.Brand);

            var ops = new DeviceOperationRecordMaintainer();
            // DeviceOperationRecordMaintainer is given no Update delegate here, so the change step
            // is a no-op.
            Crud(ops.Add, ops.Get, null, ops.Remove, new DeviceOperationRecord { Type = DeviceOperationRecord.Type_LOCK, SNo = "S1" }, o => { }, o => o.SNo);
            var op1 = new DeviceOperationRecord { Type = DeviceOperationRecord.Type_LOCK, SNo = "S5" };
            var op2 = new DeviceOperationRecord { Type = DeviceOperationRecord.Type_UNLOCK, SNo = "S5" };
            var op3 = new DeviceOperationRecord { Type = DeviceOperationRecord.Type_LOCK, SNo = "S6" };
            Assert.True(ops.Add(op1) && ops.Add(op2) && ops.Add(op3));
            // UpdateIsSend marks every record for S5, both the lock and the unlock, while S6 stays
            // false; it also sets LastModificationTime.
            Assert.True(ops.UpdateIsSend("S5"));
            Assert.Equal(new[] { true, true, false }, new[] { op1, op2, op3 }.Select(o => ops.Get(o.Id.ToString()).IsSend));
            Assert.NotNull(ops.Get(op1.Id.ToString()).LastModificationTime);
        }
    }
}
