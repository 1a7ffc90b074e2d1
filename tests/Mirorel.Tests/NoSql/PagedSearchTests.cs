/*
 * Inserts six items into a fresh MongoDB collection through a MongoDataMaintainer subclass. It
 * then checks that Get, given a condition object, filters on its field conditions, orders by its
 * sort fields and cuts out one page. It also checks that Get writes the full match count back onto
 * the condition.
 */
using System;
using System.Linq;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using Mirorel.NoSql;
using MongoDB.Bson;
using Xunit;

namespace Mirorel.Tests.NoSql
{
    public class PagedItem : MongoModel
    {
        public string Name { get; set; }
        public string Group { get; set; }
        public int Score { get; set; }
    }

    /// <summary>
    /// Search condition whose FieldCondition properties are the filters; properties left null, as
    /// in the empty condition below, add no filter.
    /// </summary>
    public class PagedItemCondition : DataSearchCondition
    {
        public FieldCondition<string> Group { get; set; }
        public FieldCondition<int> Score { get; set; }
    }

    public class PagedItemMaintainer : MongoDataMaintainer<PagedItem>
    {
        public PagedItemMaintainer(string collection)
            : base("mirorel_nosql", collection)
        {
        }

        /// <summary>
        /// Writes the items in one batch through the inherited Collection, so they land in the
        /// collection named in the constructor.
        /// </summary>
        public void Add(params PagedItem[] items)
        {
            Collection.InsertBatch(items);
        }
    }

    public class PagedSearchTests
    {
        [Fact]
        public void Get_FiltersSortsAscendingFieldsFirstAndPages()
        {
            // A new collection name on each run keeps rows from earlier runs out of the counts
            // asserted below.
            var maintainer = new PagedItemMaintainer("paged_" + Guid.NewGuid().ToString("N"));
            maintainer.Add(
                new PagedItem { Name = "a", Group = "x", Score = 3 },
                new PagedItem { Name = "b", Group = "x", Score = 1 },
                new PagedItem { Name = "c", Group = "y", Score = 9 },
                new PagedItem { Name = "d", Group = "x", Score = 3 },
                new PagedItem { Name = "e", Group = "x", Score = 7 },
                new PagedItem { Name = "f", Group = "x", Score = 0 });

            var condition = new PagedItemCondition
            {
                Group = new FieldCondition<string> { Field = "Group", ComparePattern = ComparePatterns.Equal, Values = new[] { "x" } },
                Score = new FieldCondition<int> { Field = "Score", ComparePattern = ComparePatterns.GreaterEqualOnly, Values = new[] { 1 } },
                // Listed descending first, yet the ascending field sorts first: Score asc, then Name desc.
                SortFields = new[]
                {
                    new SortField { Field = "Name", Order = SortOrder.Descending },
                    new SortField { Field = "Score", Order = SortOrder.Ascending }
                },
                PageIndex = 2,
                PageSize = 2
            };

            // Matches b(1), d(3), a(3), e(7) in that order; page 2 of size 2 is a, e.
            var page = maintainer.Get(condition);
            Assert.Equal(new[] { "a", "e" }, page.Select(p => p.Name).ToArray());
            // Total counts every match, four here, not just the two rows on the page; f fails
            // Score >= 1 and c fails Group = x.
            Assert.Equal(4L, condition.Total);
            // Rows read back carry the ObjectId stored with them, none left at the empty default.
            Assert.DoesNotContain(page, p => p.Id == ObjectId.Empty);

            var none = new PagedItemCondition();
            // With no field conditions, sort fields or page size, the search returns all six rows
            // and Total equals that row count.
            Assert.Equal(6, maintainer.Get(none).Length);
            Assert.Equal(6L, none.Total);

            // the range pattern keeps its lower bound and drops its upper one: 1 <= Score < 7 is b, a, d
            var range = new PagedItemCondition { Score = new FieldCondition<int> { Field = "Score", ComparePattern = ComparePatterns.GreaterEqualLess, Values = new[] { 1, 7 } } };
            Assert.Equal(new[] { "a", "b", "d" }, maintainer.Get(range).Select(p => p.Name).OrderBy(n => n).ToArray());
        }
    }
}
