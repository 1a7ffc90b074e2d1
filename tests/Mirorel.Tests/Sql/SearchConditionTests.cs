/*
 * Checks the MySQL text that condition objects build with ToMySql: a WHERE clause from each
 * FieldCondition that is set, ORDER BY from the sort fields, and LIMIT from the paging values. The
 * second test builds the same one-field condition once per compare pattern, so each alias can be
 * checked against the SQL its canonical name gives. No database is opened; only the returned
 * strings are compared.
 */
using System;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using Mirorel.Repository.Data;
using Xunit;

namespace Mirorel.Tests.Sql
{
    public class SearchConditionTests
    {
        // Where, order and limit text for the patterns and value types ToMySql handles.
        [Fact]
        public void ToMySqlWritesWhereOrderAndLimit()
        {
            // Each field uses a different compare pattern, so one expected string covers In, GE,
            // IsNull, Like and Between, plus an Undefined pattern that adds nothing even though it
            // has a value.
            var condition = new commit_historyCondition
            {
                PageIndex = 3,
                PageSize = 10,
                SortFields = new[]
                {
                    new SortField { Field = "cmt_time", Order = SortOrder.Descending },
                    new SortField { Field = "path", Order = SortOrder.DontSort },
                    new SortField { Field = "cmt_id", Order = SortOrder.Ascending },
                },
                acc_id = new FieldCondition<string> { Field = "acc_id", ComparePattern = ComparePatterns.In, Values = new[] { "a", "b'c" } },
                cmt_time = new FieldCondition<DateTime> { Field = "cmt_time", ComparePattern = ComparePatterns.GE, Values = new[] { new DateTime(2024, 1, 2, 3, 4, 5) } },
                remarks = new FieldCondition<string> { Field = "remarks", ComparePattern = ComparePatterns.IsNull },
                path = new FieldCondition<string> { Field = "path", ComparePattern = ComparePatterns.Like, Values = new[] { "src" } },
                add_num = new FieldCondition<int> { Field = "add_num", ComparePattern = ComparePatterns.Between, Values = new[] { 1, 5 } },
                del_num = new FieldCondition<int> { Field = "del_num", ComparePattern = ComparePatterns.Undefined, Values = new[] { 9 } },
            };

            // Worked numbers: PageIndex 3 and PageSize 10 give LIMIT 20,10, an offset of (3−1)×10.
            // The DontSort field is left out of ORDER BY, the quote in b'c is doubled, Like wraps
            // the value in % on both sides, and del_num is absent. The double space after IS NULL
            // is part of the expected text.
            Assert.Equal(" WHERE acc_id IN ('a','b''c') AND cmt_time>= '2024-01-02 03:04:05' AND remarks IS NULL  AND path LIKE '%src%'"
                         + " AND add_num BETWEEN 1 AND 5 ORDER BY cmt_time DESC,cmt_id ASC LIMIT 20,10", condition.ToMySql());
            // A condition with no field set still yields the always-true WHERE 1=1, with a
            // trailing space, not an empty string.
            Assert.Equal(" WHERE 1=1 ", new change_logCondition().ToMySql());
            var flags = new change_logCondition { isfile = new FieldCondition<bool> { Field = "isfile", ComparePattern = ComparePatterns.EQ, Values = new[] { true } } };
            // Passing false leaves out the WHERE keyword and returns only the term, and a true
            // bool is written as 1.
            Assert.Equal(" isfile=1", flags.ToMySql(false));
            // an empty IN list matches no row, an empty NOT IN list leaves every row
            var none = new accCondition { acc_id = new FieldCondition<string> { Field = "acc_id", ComparePattern = ComparePatterns.In, Values = new string[0] } };
            // IN (NULL) matches nothing, because a comparison with NULL is never true in SQL.
            Assert.Equal(" WHERE acc_id IN (NULL)", none.ToMySql());
            none.acc_id.ComparePattern = ComparePatterns.NotIn;
            Assert.Equal(" WHERE 1=1 ", none.ToMySql());
        }

        // The Mongo and 008 names of one pattern must filter like the SQL name; otherwise the
        // serializer drops the filter and every AddRange existence check matches the whole table.
        [Fact]
        public void PatternAliasesFilterLikeTheSqlNames()
        {
            // Builds a fresh accCondition with the single value x for a given pattern, so the
            // assertions below differ only in the pattern.
            Func<ComparePatterns, string> where = p => new accCondition
            {
                acc_id = new FieldCondition<string> { Field = "acc_id", ComparePattern = p, Values = new[] { "x" } }
            }.ToMySql();

            // Each of these six names must give the same IN clause as ComparePatterns.In.
            foreach (var p in new[] { ComparePatterns.IN, ComparePatterns.INTERSECT, ComparePatterns.EqualsAny, ComparePatterns.InRange, ComparePatterns.InArray, ComparePatterns.Include })
                Assert.Equal(" WHERE acc_id IN ('x')", where(p));
            foreach (var p in new[] { ComparePatterns.EQUALS, ComparePatterns.Equals, ComparePatterns.Equal })
                Assert.Equal(" WHERE acc_id= 'x'", where(p));
            foreach (var p in new[] { ComparePatterns.NIN, ComparePatterns.Nothave, ComparePatterns.NotInArray })
                Assert.Equal(" WHERE acc_id NOT IN ('x')", where(p));
            // IsNotNull ignores the value x and writes no operand.
            Assert.Equal(" WHERE acc_id IS NOT NULL ", where(ComparePatterns.IsNotNull));
            // None adds no term, just as Undefined does in the first test.
            Assert.Equal(" WHERE 1=1 ", where(ComparePatterns.None));
        }
    }
}
