/*
 * Tests the log writers, attribute-driven mapping to JSON and to a data-contract text, tree
 * serialization, OperatingResult JSON, SerializeObject under a comma-decimal culture and the
 * lookup of localization files. Tests that change the thread culture put it back in a finally
 * block, because later tests on the same thread would otherwise see it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Mirorel.Enterprise;
using Mirorel.Enterprise.DataConvert;
using Mirorel.Enterprise.Localization;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Mirorel.Tests.Enterprise
{
    public class LoggingMappingTests
    {
        [Fact]
        public void LogWritersAppendToTheDaysLogFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), "logs-" + Guid.NewGuid().ToString("N"));
            // The writer's file is named after today's local date, yyyyMMdd.log, inside the given
            // folder.
            var writer = new LogWriter(dir);
            writer.WriteLine("first");
            writer.Write(new Exception("outer", new Exception("inner")));
            string file = Path.Combine(dir, DateTime.Now.ToString("yyyyMMdd") + ".log");
            // An exception is written as one line, with the outer and inner messages joined by
            // "<=".
            Assert.Equal(new[] { "first", "outer<=inner" }, File.ReadAllLines(file));

            // A fresh GUID marks this run's line, since the shared log file next to the assembly
            // may already hold output from earlier runs.
            string mark = Guid.NewGuid().ToString("N");
            TextLogWriter.WriteLine(mark);
            string bin = Path.GetDirectoryName(typeof(TextLogWriter).Assembly.Location);
            Assert.Contains(mark, File.ReadAllText(Path.Combine(bin, "logs", DateTime.Now.ToString("yyyyMMdd") + ".log")));
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Menu is mapped to table t_menu, three members carry column names and Untagged carries
        /// none.
        /// </summary>
        [DataMapping("t_menu")]
        public class Menu
        {
            [DataMember("menu_id")] public int DBID { get; set; }
            [DataMember("menu_name")] public string Name { get; set; }
            [DataMember("invalid")] public string Hidden { get; set; }
            public string Untagged { get; set; }
        }

        [Fact]
        public void MappedObjectsSerializeToJsonContractAndTree()
        {
            var m = new Menu { DBID = 1, Name = "root", Hidden = "h", Untagged = "u" };
            // The JSON uses property names such as Name, not column names such as menu_name.
            var json = JObject.Parse(JSONSerializer.Serialize(m));
            Assert.Equal("root", (string)json["Name"]);
            // Quotes and a backslash must be escaped so that parsing gives the same string back.
            Assert.Equal("say \"hi\" \\", (string)JObject.Parse(JSONSerializer.Serialize(new Menu { Name = "say \"hi\" \\" }))["Name"]);
            Assert.Null(json["Untagged"]);
            // A class without a DataMapping attribute is refused with
            // NoDataMappingAttributeException.
            Assert.Throws<NoDataMappingAttributeException>(() => JSONSerializer.Serialize(new HelperTests.Model()));

            // Three items, two per page: the second page holds one row, while total still counts
            // all three.
            var page = JObject.Parse(JSONSerializer.Serialize(new List<Menu> { m, m, m }, 2, 2));
            Assert.Equal(3, (int)page["total"]);
            Assert.Single((JArray)page["rows"]);

            string contract = Mirorel.Enterprise.DataConvert.DataContractSerializer.Serialize(m);
            // The member tagged "invalid" is left out although it holds "h", and Untagged is left
            // out too; only the table and the two other columns appear.
            Assert.Equal("[tables]:[t_menu];[menu_id]:=[1],[menu_name]:=[root]", contract);
            Assert.Equal(new[] { "t_menu" }, Mirorel.Enterprise.DataConvert.DataContractSerializer.GetTableNames(contract, ","));

            var tree = new Tree<Menu>();
            var top = new TreeNode<Menu> { Node = m };
            top.SubNodes.Add(new TreeNode<Menu> { Node = new Menu { DBID = 2, Name = "leaf" } });
            tree.Leaves.Add(top);
            // The output nests one level above the Tree's leaves: the first child of arr[0] has
            // the top menu's DBID as id, and its own first child is the leaf.
            var arr = JArray.Parse(JSONSerializer.SerializeTree(tree));
            Assert.Equal(1, (int)arr[0]["children"][0]["id"]);
            Assert.Equal("leaf", (string)arr[0]["children"][0]["children"][0]["Name"]);
        }

        [Fact]
        public void OperatingResultsAndRootedListsAreValidJson()
        {
            // The text holds a quote, a backslash and a newline, all of which the result JSON must
            // escape.
            const string text = "say \"hi\" \\\n";
            var single = JObject.Parse(OperatingResult<object>.CreateSingleValueOperatingResult(true, text, 0, text).ToString());
            // A single-value result puts its data under result.message.d and its message under
            // result.message.m.
            Assert.Equal(text, (string)single["result"]["message"]["d"]);
            Assert.Equal(text, (string)single["result"]["message"]["m"]);
            var obj = JObject.Parse(OperatingResult<object>.CreateSingleObjectValueOperatingResult(false, new { A = 1 }, 3, text).ToString());
            Assert.Equal(text, (string)obj["result"]["message"]["m"]);
            // Passing a root name wraps the list in an object, here {"rows":[...]}.
            Assert.StartsWith("{\"rows\":[{", HelperRoutines.SerializeToJSON(new List<Menu> { new Menu { DBID = 1 } }, "rows"));
        }

        [Fact]
        public void SerializeObjectWritesDatesAsJsonStringsAndBooleansAsJson()
        {
            // Booleans are written as JSON true, with no spaces around the colon.
            Assert.Equal("{\"Ok\":true}", JSONSerializer.SerializeObject(new { Ok = true }));
            var json = JObject.Parse(JSONSerializer.SerializeObject(new HelperTests.Model { Name = "n", Time = new DateTime(2020, 1, 2) }));
            // Dates are written as strings in yyyy-MM-dd HH:mm:ss, and the null Note as a JSON
            // null.
            Assert.Equal("2020-01-02 00:00:00", (string)json["Time"]);
            Assert.Equal(JTokenType.Null, json["Note"].Type);

            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes 1.5 as 1,5; the parse below only works if the decimal is written with a
            // point.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var mixed = JObject.Parse(JSONSerializer.SerializeObject(new { Day = DayOfWeek.Monday, Price = 1.5m, Inner = new { A = 1 } }));
                // Enums are written as their names.
                Assert.Equal("Monday", (string)mixed["Day"]);
                Assert.Equal(1.5m, (decimal)mixed["Price"]);
                Assert.Equal(1, (int)mixed["Inner"]["A"]);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void LocalizationReadsTheCultureFileThenTheNeutralOne()
        {
            string dir = Path.Combine(Path.GetTempPath(), "loc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The neutral file has a comment line and spaces around a key and a value; the zh-CN
            // file has a value that itself contains '='.
            File.WriteAllText(Path.Combine(dir, "zh.txt"), "# neutral\nHello=你好\nBye = 再见 \n");
            File.WriteAllText(Path.Combine(dir, "zh-CN.txt"), "Hello=您好\nUrl=a=b\n");
            var old = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN");
                using (var m = LocalizationManagerFactory.CreateInstance(dir))
                {
                    // zh-CN's own file wins over the neutral one for Hello; Bye falls back to the
                    // neutral file with spaces trimmed; Url is split at its first '=' only; an
                    // unknown key gives back the key itself.
                    Assert.Equal("您好", m.Text("Hello"));
                    Assert.Equal("再见", m.Text("Bye"));
                    Assert.Equal("a=b", m.Text("Url"));
                    Assert.Equal("Missing", m.Text("Missing"));
                }
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-TW");
                using (var m = LocalizationManagerFactory.CreateInstance(dir))
                    Assert.Equal("你好", m.Text("Hello"));
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                using (var m = LocalizationManagerFactory.CreateInstance(dir))
                    Assert.Equal("Hello", m.Text("Hello"));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = old;
                Directory.Delete(dir, true);
            }
        }
    }
}
