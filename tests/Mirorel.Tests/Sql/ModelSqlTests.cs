using System;
using System.Collections.Specialized;
using Mirorel.Repository.Data;
using Xunit;

namespace Mirorel.Tests.Sql
{
    public class ModelSqlTests
    {
        // Insert/update/delete/keys text from the ModelAttribute (composite key, escaping,
        // null fields left out of insert and of the null-skipping update).
        [Fact]
        public void MySqlModelWritesSqlFromModelAttribute()
        {
            var log = new change_log { cmt_id = "c1", path = "a\\b'c", isfile = true, act = "add" };
            const string keys = "`cmt_id`='c1' AND `path`='a\\\\b''c'";

            Assert.Equal(keys, log.ToKeysConditionExpr());
            Assert.Equal("INSERT INTO `change_log` (`cmt_id`,`path`,`isfile`,`act`) VALUES ('c1','a\\\\b''c',1,'add');", log.ToInsertSQLString());
            Assert.Equal("UPDATE `change_log` SET `isfile`=1,`act`='add' WHERE " + keys + ";", log.ToUpdateSQLString());
            Assert.Equal("DELETE FROM `change_log` WHERE " + keys + ";", log.ToDeleteSQLString());

            var commit = new commit_history { cmt_id = "9", acc_id = "u", cmt_time = new DateTime(2024, 1, 2, 3, 4, 5), add_num = 3 };
            Assert.Equal("INSERT INTO `commit_history` (`cmt_id`,`acc_id`,`cmt_time`,`add_num`) VALUES ('9','u','2024-01-02 03:04:05',3);", commit.ToInsertSQLString());
        }

        // FromHttp reads the JSON "parameters" field, else the plain form fields.
        [Fact]
        public void MySqlModelReadsHttpParameters()
        {
            var fromJson = change_log.FromHttp(new NameValueCollection { { "parameters", "{\"cmt_id\":\"c1\",\"path\":\"p\",\"isfile\":true}" } });
            Assert.Equal("c1", fromJson.cmt_id);
            Assert.True(fromJson.isfile.Value);

            Assert.Null(change_log.FromParameters(new NameValueCollection { { "parameters", "{not json" } }));

            // Form values holding backslashes or quotes (Windows paths) must reach the model unchanged.
            var fromForm = change_log.FromHttp(new NameValueCollection { { "cmt_id", "c2" }, { "path", "C:\\dir\\\"x\"" }, { "isfile", "false" } });
            Assert.Equal("c2", fromForm.cmt_id);
            Assert.Equal("C:\\dir\\\"x\"", fromForm.path);
            Assert.False(fromForm.isfile.Value);
            Assert.Null(change_log.FromNameValue(new NameValueCollection { { "other", "1" } }));
        }
    }
}
