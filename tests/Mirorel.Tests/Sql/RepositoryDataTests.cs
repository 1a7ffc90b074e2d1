/*
 * Tests the data maintainers for three tables of the repository schema: each test asks
 * DataMaintainerFactory for a maintainer under the "MirorelRepo" connection name and drives it
 * through Add, AddRange, Update, Delete and Search against a real database. RepoDatabase builds
 * that database once for the class, so all three tests share it, each working in its own table.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using Mirorel.Repository.Data;
using Mirorel.Sql;
using MySql.Data.MySqlClient;
using Xunit;

namespace Mirorel.Tests.Sql
{
    /// <summary>
    /// Creates the database of the "MirorelRepo" connection string afresh from the schema shipped with 009.
    /// </summary>
    public class RepoDatabase
    {
        /// <summary>
        /// Serves both as the key into the config's connection strings and as the name handed to
        /// the factory, so the two must stay the same.
        /// </summary>
        public const string Name = "MirorelRepo";

        public RepoDatabase()
        {
            // TestDatabase drops and recreates the database, then runs this schema file from the
            // test output folder.
            TestDatabase.Create(ConfigurationManager.ConnectionStrings[Name].ConnectionString, "Mirorel.Repository.Data.schema.sql");
        }
    }

    /// <summary>
    /// xUnit builds RepoDatabase once before the first test here, so the schema is fresh for the
    /// class but not for each test.
    /// </summary>
    public class RepositoryDataTests : IClassFixture<RepoDatabase>
    {
        /// <summary>
        /// Each call gives a new maintainer; the tests dispose it through using.
        /// </summary>
        private static T Create<T>() where T : class, IDataMaintainer
        {
            return DataMaintainerFactory.CreateDataMaintainer<T>(RepoDatabase.Name);
        }

        // acc through the factory: Add refuses a duplicate key, AddRange refuses a batch with
        // any existing key, Update, Delete, and Search with paging and Total.
        [Fact]
        public void AccMaintainerAddsUpdatesDeletesAndPages()
        {
            using (var maintainer = Create<IaccMaintainer>())
            {
                // The quote in the name checks that values are escaped on the way into the SQL.
                Assert.True(maintainer.Add(new acc { acc_id = "a1", acc_name = "O'Brien", repo_base = "r" }));
                // Same acc_id as the row just added, so Add reports false instead of throwing.
                Assert.False(maintainer.Add(new acc { acc_id = "a1", acc_name = "again" }));

                // Only the second item clashes, yet the whole batch is refused.
                Assert.False(maintainer.AddRange(new[] { new acc { acc_id = "a2", acc_name = "n2" }, new acc { acc_id = "a1", acc_name = "n1" } }));
                // Proves a2 from the refused batch was not kept either; Search gives null, not an
                // empty list, when nothing matches.
                Assert.Null(maintainer.Search(new accCondition { acc_id = new FieldCondition<string> { Field = "acc_id", ComparePattern = ComparePatterns.EQ, Values = new[] { "a2" } } }));
                Assert.True(maintainer.AddRange(new[] { new acc { acc_id = "a2", acc_name = "n2" }, new acc { acc_id = "a3", acc_name = "n3" } }));

                // Only acc_name is set, so the row's other columns must come through unchanged.
                Assert.True(maintainer.Update(new acc { acc_id = "a2", acc_name = "renamed" }));
                Assert.True(maintainer.Delete(new acc { acc_id = "a3", acc_name = "n3" }));
                // The row is already gone, so the second Delete reports false.
                Assert.False(maintainer.Delete(new acc { acc_id = "a3", acc_name = "n3" }));

                // Rows left are a1 and a2; with page size 1 sorted ascending, page 2 holds a2
                // alone, so PageIndex counts from 1.
                var page = new accCondition { PageIndex = 2, PageSize = 1, SortFields = new[] { new SortField { Field = "acc_id", Order = SortOrder.Ascending } } };
                var rows = maintainer.Search(page);
                // Total is written back onto the condition and counts all matches, not the rows of
                // the page.
                Assert.Equal(2, page.Total);
                Assert.Equal("a2", rows.Single().acc_id);
                Assert.Equal("renamed", rows[0].acc_name);
                Assert.Null(rows[0].repo_base);
            }
        }

        // commit_history round-trips dates and nullable counts; Update leaves null fields as stored.
        [Fact]
        public void CommitHistoryRoundTripsTypedColumns()
        {
            using (var maintainer = Create<Icommit_historyMaintainer>())
            {
                var time = new DateTime(2024, 5, 6, 7, 8, 9);
                Assert.True(maintainer.AddRange(new[]
                {
                    new commit_history { cmt_id = "c1", acc_id = "u", cmt_time = time, add_num = 4, path = "C:\\repo" },
                    new commit_history { cmt_id = "c2", acc_id = "u", cmt_time = time.AddDays(1) },
                }));
                // c2 is already stored, so even a one-item batch is refused.
                Assert.False(maintainer.AddRange(new[] { new commit_history { cmt_id = "c2", acc_id = "u" } }));
                // Only del_num is set; add_num, cmt_time and path stay as stored because null
                // fields are left out of the update.
                Assert.True(maintainer.Update(new commit_history { cmt_id = "c1", acc_id = "u", del_num = 1 }));

                // c1 is an hour before the bound, c2 a day later, so exactly one row matches.
                var condition = new commit_historyCondition { cmt_time = new FieldCondition<DateTime> { Field = "cmt_time", ComparePattern = ComparePatterns.LT, Values = new[] { time.AddHours(1) } } };
                var row = maintainer.Search(condition).Single();
                Assert.Equal(1, condition.Total);
                Assert.Equal(time, row.cmt_time);
                Assert.Equal(4, row.add_num);
                Assert.Equal(1, row.del_num);
                // chg_num was never set, so it comes back as null rather than zero.
                Assert.Null(row.chg_num);
                Assert.Equal("C:\\repo", row.path);
            }
        }

        // change_log with its composite key (cmt_id, path).
        [Fact]
        public void ChangeLogUsesCompositeKey()
        {
            using (var maintainer = Create<Ichange_logMaintainer>())
            {
                Assert.True(maintainer.Add(new change_log { cmt_id = "k1", path = "a", isfile = true, act = "add" }));
                Assert.True(maintainer.Add(new change_log { cmt_id = "k1", path = "b", isfile = false }));
                // Same (cmt_id, path) pair as the first row, so it is a duplicate.
                Assert.False(maintainer.Add(new change_log { cmt_id = "k1", path = "a" }));
                // The (k1, b) pair already exists, so (k2, c) is not stored either.
                Assert.False(maintainer.AddRange(new[] { new change_log { cmt_id = "k2", path = "c" }, new change_log { cmt_id = "k1", path = "b" } }));

                Assert.True(maintainer.Delete(new change_log { cmt_id = "k1", path = "b" }));
                // After deleting (k1, b), only (k1, a) is left under k1.
                var rows = maintainer.Search(new change_logCondition { cmt_id = new FieldCondition<string> { Field = "cmt_id", ComparePattern = ComparePatterns.EQ, Values = new[] { "k1" } } });
                Assert.Equal("a", rows.Single().path);
                Assert.True(rows[0].isfile.Value);
                // k1 and a are both taken, but only together: neither pair here is
                Assert.True(maintainer.AddRange(new[] { new change_log { cmt_id = "k1", path = "c" }, new change_log { cmt_id = "k3", path = "a" } }));
            }
        }
    }
}
