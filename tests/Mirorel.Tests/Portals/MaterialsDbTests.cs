/*
 * Drives five material maintainers of the Portals SQL database through one shared sequence: add,
 * duplicate refusal, update, delete and paged search. It then checks that the two mapping tables
 * accept any new parent and child pair, that mate_type can be filtered by size, and that
 * CategoryLabelMaintainer queries rows inserted with raw SQL. Each row factory builds row i from
 * its index, so make(1) to make(4) give distinct keys, and calling make again gives the same key.
 */
using System;
using System.Linq;
using Mirorel.Enterprise.Data;
using Mirorel.Portals.Data.Sql.Maintainer;
using Mirorel.Portals.Data.Sql.Material;
using Mirorel.Sql;
using Xunit;
using static Mirorel.Tests.Portals.PortalsDatabase;

namespace Mirorel.Tests.Portals
{
    public class MaterialsDbTests
    {
        /// <summary>
        /// Runs Ensure before each test, since xUnit creates a fresh instance per test.
        /// </summary>
        public MaterialsDbTests() { Ensure(); }

        /// <summary>
        /// Add refuses a taken key, AddRange refuses a batch with any taken key, Update, Delete, and a
        /// paged Search whose Total counts every match.
        /// </summary>
        static void Maintain<T>(IDataMaintainer<T> m, Func<int, T> make, Func<T, T> change, Func<T, string> probe, DataSearchCondition paged)
            where T : IModel
        {
            // The maintainer passed in is disposed when this block ends, so each call needs a new
            // one.
            using (m)
            {
                Assert.True(m.Add(make(1)));
                Assert.False(m.Add(make(1)));
                Assert.True(m.AddRange(new[] { make(2), make(3) }));
                // Refused whole because row 3 exists, so row 4 is never stored.
                Assert.False(m.AddRange(new[] { make(3), make(4) }));
                if (change != null)
                {
                    Assert.True(m.Update(change(make(2))));
                    // A new, empty condition of the paged condition's type searches every row;
                    // this needs a public parameterless constructor on that type.
                    Assert.Contains(m.Search(paged.GetType().GetConstructor(Type.EmptyTypes).Invoke(null) as DataSearchCondition), d => probe(d) == "changed");
                }
                else
                    Assert.True(m.Update(make(2))); // a keys-only row: the update finds it
                // Afterwards only rows 2 and 3 remain. Sorted ascending by key with one row per
                // page, page 2 holds row 3, so its probe equals that of make(3); for mate that is
                // M3, since its state is null.
                Assert.True(m.Delete(make(1)));
                var page = m.Search(paged);
                Assert.Equal(2, paged.Total);
                Assert.Equal(probe(make(3)), probe(page.Single()));
            }
        }

        /// <summary>
        /// One ascending sort on the given field, which puts row 2 before row 3 for the page check.
        /// </summary>
        static SortField[] By(string field) { return new[] { new SortField { Field = field, Order = SortOrder.Ascending } }; }

        [Fact]
        public void MaterialMaintainersAndCategoryLabels()
        {
            Maintain(DataMaintainerFactory.CreateDataMaintainer<ImateMaintainer>(Name),
                i => new mate { mate_no = "M" + i, mt_id = "T1" }, d => { d.state = "changed"; return d; }, d => d.state ?? d.mate_no,
                new mateCondition { PageIndex = 2, PageSize = 1, SortFields = By("mate_no") });
            Maintain(DataMaintainerFactory.CreateDataMaintainer<Imate_cateMaintainer>(Name),
                i => new mate_cate { mc_id = "C" + i, mc_name = "n" + i }, d => { d.mc_name = "changed"; return d; }, d => d.mc_name,
                new mate_cateCondition { PageIndex = 2, PageSize = 1, SortFields = By("mc_id") });
            Maintain(DataMaintainerFactory.CreateDataMaintainer<Imate_mapMaintainer>(Name),
                i => new mate_map { p_mate = "P", c_mate = "C" + i }, null, d => d.c_mate,
                new mate_mapCondition { PageIndex = 2, PageSize = 1, SortFields = By("c_mate") });
            Maintain(DataMaintainerFactory.CreateDataMaintainer<Imate_typeMaintainer>(Name),
                i => new mate_type { mt_id = "T" + i, mt_name = "t" + i, size = "s" + i, build_date = new DateTime(2024, 1, i) }, d => { d.mt_name = "changed"; return d; }, d => d.mt_name,
                new mate_typeCondition { PageIndex = 2, PageSize = 1, SortFields = By("mt_id") });
            // probe maps meas_num 7 to changed so that Maintain's string check works on an int
            // column; otherwise it yields p_mt, which is P3 for the last page.
            Maintain(DataMaintainerFactory.CreateDataMaintainer<Imt_mapMaintainer>(Name),
                i => new mt_map { p_mt = "P" + i, c_mt = "C" + i, u_num = i }, d => { d.meas_num = 7; return d; }, d => d.meas_num == 7 ? "changed" : d.p_mt,
                new mt_mapCondition { PageIndex = 2, PageSize = 1, SortFields = By("p_mt") });

            // parents and children that are stored, but never as these pairs
            using (var maps = DataMaintainerFactory.CreateDataMaintainer<Imate_mapMaintainer>(Name))
                Assert.True(maps.AddRange(new[] { new mate_map { p_mate = "P", c_mate = "C9" }, new mate_map { p_mate = "Q", c_mate = "C2" } }));
            // (P2,C2) and (P3,C3) exist from Maintain, and (P,C2) from the mate_map run, so these
            // added pairs reuse parents and children but form new pairs.
            using (var maps = DataMaintainerFactory.CreateDataMaintainer<Imt_mapMaintainer>(Name))
                Assert.True(maps.AddRange(new[] { new mt_map { p_mt = "P2", c_mt = "C3" }, new mt_map { p_mt = "P3", c_mt = "C2" } }));

            // mate_type's size column, filtered by mate_typeCondition.size
            using (var types = DataMaintainerFactory.CreateDataMaintainer<Imate_typeMaintainer>(Name))
                Assert.Equal("T3", types.Search(new mate_typeCondition { size = Eq("size", "s3") }).Single().mt_id);

            Execute("INSERT INTO category_label VALUES ('L1',1,'en','Engine',2),('L2',1,'en','Body',1),('L3',2,'en','Other',0),('L4',1,'zh','x',0);" +
                    "INSERT INTO category_label_item VALUES ('I1','L1','P01'),('I2','L2','B02'),('I3','L3','U03');");
            using (var labels = new CategoryLabelMaintainer(Name))
            {
                // Only L1 and L2 have 1 and en; L3 differs in the number and L4 in the language.
                Assert.Equal(new[] { "L1", "L2" }, labels.QueryCategoryLabel(1, "en").Select(l => l.Id).OrderBy(x => x));
                // No matching label gives an empty result, whereas an unknown label id passed to
                // QueryCategoryLabelItem gives null.
                Assert.Empty(labels.QueryCategoryLabel(9, "en"));
                // Items whose label is L1 or L2; I3 belongs to L3.
                Assert.Equal(new[] { "B02", "P01" }, labels.QueryCategoryLabelItem(new[] { "L1", "L2" }).Select(i => i.ItemCode).OrderBy(x => x));
                Assert.Null(labels.QueryCategoryLabelItem(new[] { "nope" }));
            }
        }
    }
}
