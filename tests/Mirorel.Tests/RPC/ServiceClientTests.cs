/*
 * Drives the material and commit-history service clients end to end against a running service and
 * its database. Each test writes through Add, AddRange, Update and Remove, then reads back through
 * paged, sorted, filtered Get or Search calls. Expected counts follow from the writes made earlier
 * in the same test, so the steps must stay in order.
 */
using System;
using System.Linq;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using Mirorel.Portals.Data.Sql.Material;
using Mirorel.Repository.Data;
using Mirorel.Service.Material;
using Mirorel.Service.Repo;
using Xunit;

namespace Mirorel.Tests.RPC
{
    /// <summary>
    /// The 011 service clients against the stand-in service and MariaDB.
    /// </summary>
    [Collection("service")]
    public class ServiceClientTests
    {
        /// <summary>
        /// Always builds a single-value EQ filter, unlike PortalsDatabase.Eq, which switches to IN
        /// for several values.
        /// </summary>
        private static FieldCondition<string> Eq(string field, string value)
        {
            return new FieldCondition<string> { ComparePattern = ComparePatterns.EQ, Field = field, Values = new[] { value } };
        }

        /// <summary>
        /// One ascending sort field keeps page contents deterministic.
        /// </summary>
        private static SortField[] By(string field)
        {
            return new[] { new SortField { Field = field, Order = SortOrder.Ascending } };
        }

        [Fact]
        public void MaterialClient_WritesPagesAndNumbers()
        {
            // A material without mt_id is refused.
            Assert.False(MaterialClient.Add(new mate { mate_no = "MA000009" }));
            Assert.True(MaterialClient.Add(new mate { mate_no = "MA000001", mt_id = "MA", state = "new" }));
            Assert.False(MaterialClient.Add(new mate { mate_no = "MA000001", mt_id = "MA" }));
            Assert.True(MaterialClient.AddRange(new[] { new mate { mate_no = "MA000002", mt_id = "MA" }, new mate { mate_no = "MA000005", mt_id = "MA" } }));
            // The batch holds the duplicate MA000005, so AddRange returns false, and MA000007 is
            // not stored either: the count below is still 3.
            Assert.False(MaterialClient.AddRange(new[] { new mate { mate_no = "MA000007", mt_id = "MA" }, new mate { mate_no = "MA000005", mt_id = "MA" } }));
            Assert.True(MaterialClient.Update(new mate { mate_no = "MA000001", mt_id = "MA", state = "used" }));
            // Stored MA numbers are 001, 002 and 005; with two per page, page 2 holds only 005,
            // while totalCount still counts all 3.
            var page = MaterialClient.Get(new mateCondition { PageIndex = 2, PageSize = 2, mt_id = Eq("mt_id", "MA"), SortFields = By("mate_no") });
            Assert.Equal(3, page.totalCount);
            Assert.Equal("MA000005", page.result.Single().mate_no);
            Assert.Equal("used", MaterialClient.Get(new mateCondition { mate_no = Eq("mate_no", "MA000001") }).result.Single().state);
            // Numbering continues after the highest stored number, MA000005, and is joined with
            // commas; the rejected MA000007 does not count.
            Assert.Equal("MA000006,MA000007", MaterialClient.NextNo("MA", 2));
            Assert.True(MaterialClient.Remove("MA000002"));
            // A second Remove of the same number returns false.
            Assert.False(MaterialClient.Remove("MA000002"));
            // 3 stored minus the removed MA000002 leaves 2.
            Assert.Equal(2, MaterialClient.Get(new mateCondition { mt_id = Eq("mt_id", "MA") }).totalCount);
        }

        [Fact]
        public void MaterialCategoryAndTypeClients()
        {
            // A category without a name is refused.
            Assert.False(MaterialCategoryClient.Add(new mate_cate { mc_id = "C1" }));
            Assert.True(MaterialCategoryClient.Add(new mate_cate { mc_id = "C1", mc_name = "chips" }));
            Assert.True(MaterialCategoryClient.AddRange(new[] { new mate_cate { mc_id = "C2", mc_name = "boards" }, new mate_cate { mc_id = "C3", mc_name = "cables" } }));
            Assert.True(MaterialCategoryClient.Update(new mate_cate { mc_id = "C2", mc_name = "pcbs" }));
            Assert.True(MaterialCategoryClient.Remove("C3"));
            var cates = MaterialCategoryClient.Get(new mate_cateCondition { PageIndex = 1, PageSize = 10, SortFields = By("mc_id") });
            // C2 was renamed to pcbs and C3 was removed, leaving chips and pcbs in mc_id order.
            Assert.Equal(new[] { "chips", "pcbs" }, cates.result.Select(c => c.mc_name));

            // A type without mt_id is refused.
            Assert.False(MaterialTypeClient.Add(new mate_type { mt_name = "no id" }));
            Assert.True(MaterialTypeClient.Add(new mate_type { mt_id = "T1", mt_cate = "C1", size = "S" }));
            Assert.True(MaterialTypeClient.AddRange(new[] { new mate_type { mt_id = "T2", mt_cate = "C1", size = "L" } }));
            Assert.True(MaterialTypeClient.Update(new mate_type { mt_id = "T2", mt_cate = "C2", size = "L" }));
            Assert.Equal("T2", MaterialTypeClient.Get(new mate_typeCondition { mt_cate = Eq("mt_cate", "C2") }).result.Single().mt_id);
            Assert.True(MaterialTypeClient.Remove("T1"));
            // An empty condition matches all rows; with T1 removed, only T2 is left.
            Assert.Equal(1, MaterialTypeClient.Get(new mate_typeCondition()).totalCount);
        }

        [Fact]
        public void MaterialMapAndTypeMapClients()
        {
            // A map row without c_mate is refused.
            Assert.False(MaterialMapClient.Add(new mate_map { p_mate = "P1" }));
            Assert.True(MaterialMapClient.AddRange(new[] { new mate_map { p_mate = "P1", c_mate = "C1" }, new mate_map { p_mate = "P1", c_mate = "C2" } }));
            Assert.True(MaterialMapClient.Add(new mate_map { p_mate = "P2", c_mate = "C1" }));
            Assert.True(MaterialMapClient.Remove("P1", "C2"));
            // After P1/C2 is removed, both remaining rows with c_mate C1 belong to P1 and P2.
            Assert.Equal(new[] { "P1", "P2" }, MaterialMapClient.Get(new mate_mapCondition { c_mate = Eq("c_mate", "C1"), SortFields = By("p_mate") }).result.Select(m => m.p_mate));
            // A null second key removes P1's remaining rows, leaving only P2/C1.
            Assert.True(MaterialMapClient.Remove("P1", null));
            Assert.Equal(1, MaterialMapClient.Get(new mate_mapCondition()).totalCount);

            Assert.False(MaterialTypeMapClient.Add(new mt_map { c_mt = "T1" }));
            Assert.True(MaterialTypeMapClient.Add(new mt_map { p_mt = "T1", c_mt = "T2", u_num = 2 }));
            Assert.True(MaterialTypeMapClient.AddRange(new[] { new mt_map { p_mt = "T1", c_mt = "T3", u_num = 1 } }));
            Assert.True(MaterialTypeMapClient.Update(new mt_map { p_mt = "T1", c_mt = "T2", u_num = 4 }));
            Assert.Equal(4, MaterialTypeMapClient.Get(new mt_mapCondition { c_mt = Eq("c_mt", "T2") }).result.Single().u_num);
            // mt_map's keys are p_mt/c_mt
            Assert.True(MaterialTypeMapClient.Remove("T1", "T3"));
            // With T1/T3 removed, T2 is T1's only remaining child.
            Assert.Equal("T2", MaterialTypeMapClient.Get(new mt_mapCondition { p_mt = Eq("p_mt", "T1") }).result.Single().c_mt);
        }

        [Fact]
        public void CommitHistoryClient_StaticAndExplicitHostPort()
        {
            var at = new DateTime(2026, 1, 2, 3, 4, 5);
            Assert.True(CommitHistoryClient.Add(new commit_history { cmt_id = "c1", acc_id = "a1", cmt_time = at, add_num = 3 }));
            // A duplicate cmt_id is refused.
            Assert.False(CommitHistoryClient.Add(new commit_history { cmt_id = "c1", acc_id = "a1" }));
            Assert.True(CommitHistoryClient.AddRange(new[] { new commit_history { cmt_id = "c2", acc_id = "a1" } }));
            // This instance client talks to the same service as the static methods, so its writes
            // share one table with them.
            var client = new CommitHistoryClient("127.0.0.1", ServiceFixture.Port);
            Assert.True(client.AddData(new commit_history { cmt_id = "c3", acc_id = "a2", path = "/x" }));
            Assert.True(client.AddDataRange(new[] { new commit_history { cmt_id = "c4", acc_id = "a2" }, new commit_history { cmt_id = "c5", acc_id = "a2" } }));
            var mine = client.SearchData(new commit_historyCondition { PageIndex = 1, PageSize = 2, acc_id = Eq("acc_id", "a2"), SortFields = By("cmt_id") });
            // a2 has c3, c4 and c5, so totalCount is 3 while the first page of two holds c3 and
            // c4.
            Assert.Equal(3, mine.totalCount);
            Assert.Equal(new[] { "c3", "c4" }, mine.result.Select(c => c.cmt_id));
            var first = CommitHistoryClient.Search(new commit_historyCondition { cmt_id = Eq("cmt_id", "c1") }).result.Single();
            // cmt_time and add_num come back from the service unchanged.
            Assert.Equal(at, first.cmt_time);
            Assert.Equal(3, first.add_num);

            // a record that fails CanInsert is refused before any call: nothing listens on port 1
            var nowhere = new CommitHistoryClient("127.0.0.1", 1);
            // The record has no acc_id, so it is refused with false.
            Assert.False(nowhere.AddData(new commit_history { cmt_id = "c6" }));
            // One record in the batch lacks cmt_id, so the whole batch is refused.
            Assert.False(nowhere.AddDataRange(new[] { new commit_history { cmt_id = "c6", acc_id = "a" }, new commit_history { acc_id = "a" } }));
            // A valid record passes the check and reaches the network, so the refused connection
            // surfaces as an exception instead of false.
            Assert.ThrowsAny<Exception>(() => nowhere.AddData(new commit_history { cmt_id = "c6", acc_id = "a" }));
        }
    }
}
