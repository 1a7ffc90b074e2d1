// Mirorel.Portals: a user account through DataMaintainerFactory on MariaDB, then a package through a Mongo maintainer
// (PackageMaintainer on the in-memory MongoDB stand-in).
// Run (from the repository root):
//   tests/mariadb.sh start
//   mariadb --no-defaults -h127.0.0.1 -P3307 -uroot -e "CREATE DATABASE IF NOT EXISTS mirorel_portals"
//   mariadb --no-defaults -h127.0.0.1 -P3307 -uroot mirorel_portals < 008_MirorelPortals/schema.sql
//   dotnet build examples/Portals/Mirorel.Examples.Portals.csproj && mono examples/Portals/bin/Debug/net48/Mirorel.Examples.Portals.exe
using System;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using Mirorel.Portals;
using Mirorel.Portals.Data;
using Mirorel.Portals.NoSql;
using Mirorel.Portals.SearchCondition;
using Mirorel.Sql;

namespace Mirorel.Examples.Portals
{
    class Program
    {
        static void Main()
        {
            using (var users = DataMaintainerFactory.CreateDataMaintainer<IuserMaintainer>("MirorelPortals"))
            {
                users.Add(new user { acc_name = "demo", nick_name = "Demo", sno = "SN-0001", cre_time = DateTime.Now });
                Console.WriteLine("taken name refused: " + !users.Add(new user { acc_name = "demo" }));

                var condition = new UserCondition
                {
                    acc_name = new FieldCondition<string> { Field = "acc_name", ComparePattern = ComparePatterns.EQ, Values = new[] { "demo" } }
                };
                foreach (var u in users.Get(condition))
                    Console.WriteLine(u.acc_name + " / " + u.nick_name + " / " + u.sno + "  (total " + condition.Total + ")");
                users.Remove(new user { acc_name = "demo" });
            }

            var packages = new PackageMaintainer();
            packages.Add(new SoftPackage { Name = "BMW_V10.20", Vehicle = "BMW", Culture = "en", Version = "10.20" });
            packages.Add(new SoftPackage { Name = "VW_V8.00", Vehicle = "VW", Culture = "en", Version = "8.00" });
            packages.Update(packages.Get("BMW_V10.20").Id, new SoftPackage { Version = "10.21" }.ToUpdateParameters().ToArray());
            foreach (var wrap in packages.Get(new[] { "BMW", "VW" }, "en").ToPackageWrapArray())
                Console.WriteLine(wrap.Id + "  " + wrap.Name + "  " + wrap.Version);
        }
    }
}
