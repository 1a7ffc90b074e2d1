/*
 * Reads and writes user rows through the DataMaintainer base, and builds part of its SQL by
 * concatenating strings passed through EscapeSql. Add and AddRange first look for existing account
 * names and refuse to write on a match. Activate links a user to a device in one transaction: it
 * deletes the first user already holding the same sno, inserts or updates the user under the sno
 * as account name if the requested name is taken, and stamps the device row. The org_id overload
 * of Get narrows a condition to users whose sno belongs to a device of that organization.
 */
namespace Mirorel.Portals.Data
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Linq;
    using Mirorel.Enterprise;
    using Mirorel.Enterprise.Data;
    using System.Text;
    using Mirorel.Portals.SearchCondition;

    class userMaintainer : DataMaintainer, IuserMaintainer
    {
        public userMaintainer(string accesserName)
            : base(accesserName)
        {

        }

        /// <summary>
        /// Doubles backslashes and then single quotes for use inside single-quoted literals, so
        /// a'b\c becomes a''b\\c. Null or empty input is returned unchanged, and concatenating a
        /// null gives an empty literal such as acc_name=''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Returns null rather than an empty array when nothing matches, so callers must check for
        /// null.
        /// </summary>
        public user[] Get(UserCondition condition)
        {
            var lst = GetRecords<user>(row=>(user)row, "user", condition);
            if (lst == null || lst.Count == 0)
            {
                return null;
            }
            return lst.ToArray();
        }

        /// <summary>
        /// Looks up the account name first and returns false on a match instead of attempting the
        /// insert.
        /// </summary>
        public bool Add(user data)
        {
            var tempList = GetRecords<user>(row => (user)row,
                                            "user",
                                            "acc_name='" + EscapeSql(data.acc_name) + "'");
            if (tempList.FirstOrDefault() != null)
            {
                return false;
            }

            return Add<user>(data);
        }

        public bool Update(user data)
        {
            return Update<user>(data);
        }

        /// <summary>
        /// Checks all incoming account names in one query with the INTERSECT pattern. The page size
        /// is 1 because only the total count is used.
        /// </summary>
        public bool AddRange(Mirorel.Portals.Data.user[] data)
        {
            var userCondition = new UserCondition
            {
                PageIndex = 1,
                PageSize = 1,
                acc_name = new FieldCondition<string>
                {
                    ComparePattern = ComparePatterns.INTERSECT,
                    Field = "acc_name",
                    Values = (from d in data
                              select d.acc_name).ToArray(),
                }
            };
            
            // The returned array is discarded; the check below reads userCondition.Total after the
            // lookup.
            Get(userCondition);
            // A single existing name among the batch rejects the whole batch, and nothing is
            // inserted.
            if (userCondition.Total > 0)
            {
                return false;// 如果是新加入的用户，那么原来的库里一定没有这些用户
            }
            return AddRange<user>(data);
        }

        public bool Remove(user data)
        {
            return Delete<user>(data);
        }

        /// <summary>
        /// Returns false for null data or an empty acc_name. Otherwise it builds one
        /// multi-statement script, runs it as a transaction, and reports success when at least one
        /// row is affected.
        /// </summary>
        public bool Activate(Mirorel.Portals.Data.user data)
        {
            if (data == null)
            {
                return false;
            }

            if (!data.CanInsert())
            {
                return false;
            }

            // Finds users already bound to this sno; only the first match gets a delete statement,
            // placed ahead of the insert in the script.
            var res = Get(new UserCondition
            {
                sno = new FieldCondition<string>
                {
                    Field = "sno",
                    Values = new string[] { data.sno },
                    ComparePattern = ComparePatterns.EQUALS
                }
            });
            // The original name is kept because data.acc_name may be replaced by the sno below; it
            // is restored once the SQL is built, so the caller's object keeps its name.
            var acc_name = data.acc_name;

            StringBuilder sb = new StringBuilder();

            if (res != null && res.Length > 0)
            {
                sb.AppendLine(res[0].ToDeleteSQLString());
            }

            // If the account name is taken, the inserted row and the device update use the sno
            // instead; e.g. an existing acc_name "a1" with sno "S1" makes both use "S1". This
            // check runs before the script executes, so it still sees a row that the delete above
            // will remove.
            res = Get(new UserCondition
            {
                acc_name = new FieldCondition<string> 
                { 
                    Field = "acc_name", 
                    Values = new string[]{data.acc_name}, 
                    ComparePattern = ComparePatterns.EQUALS
                }
            });

            if (res != null && res.Length > 0)
            {
                data.acc_name = data.sno;
            }

            // Captured once, so the device's first activation time is the moment the script was
            // built.
            DateTime dtFrom = DateTime.Now;

            // The trailing semicolon is trimmed so the ON DUPLICATE KEY UPDATE clause joins the
            // same INSERT; on a key clash only the listed columns are overwritten.
            sb.Append(data.ToInsertSQLString().Trim(';'));
            sb.Append(" ON DUPLICATE KEY UPDATE dev_id=VALUES(dev_id),nick_name=VALUES(nick_name),passwd=VALUES(passwd),sno=VALUES(sno)");
            // Contact fields are overwritten only when supplied, and supplying one resets its
            // verification flag to NULL.
            if (!string.IsNullOrEmpty(data.email))
            {
                sb.Append(",email=VALUES(email),email_valid=NULL");
            }
            if (!string.IsNullOrEmpty(data.phone))
            {
                sb.Append(",phone=VALUES(phone),phone_valid=NULL");
            }
            if (!string.IsNullOrEmpty(data.cname))
            {
                sb.Append(",cname=VALUES(cname)");
            }
            sb.Append(";");

            // The device row for this sno gets the account name in effect at this point and the
            // dev_id. active_time is set only if still null, so a later activation keeps the first
            // time.
            sb.AppendLine("UPDATE device SET "+
                          "active_time=if(isnull(active_time)," + dtFrom.ToDbDateTimeString() + ",active_time)," +
                          "acc_name='" + EscapeSql(data.acc_name) + "'," +
                          "dev_id='" + EscapeSql(data.dev_id) + "'" +
                          " WHERE sno='" + EscapeSql(data.sno) + "';");


            data.acc_name = acc_name;

            // Succeeds when the transaction reports more than zero affected rows.
            return DataAccesser.ExecuteNonQueryTransaction(sb.ToString()) > 0;
        }

        /// <summary>
        /// Without an org_id this falls back to the plain Get.
        /// </summary>
        public Mirorel.Portals.Data.user[] Get(UserCondition condition, string org_id)
        {
            if (string.IsNullOrEmpty(org_id))
            {
                return Get(condition);
            }

            int count;
            // The serialized WHERE text may end in an ORDER BY, and the organization filter has to
            // go before it to stay valid SQL.
            var sqlcWhere = SqlDataSearchConditionSerializer.ToMySql(condition, false, true, false);
            var pos1 = sqlcWhere.IndexOf(" ORDER BY ");
            // For example, "x=1 ORDER BY y" becomes "x=1 AND `user`.sno IN (...) ORDER BY y".
            if (pos1 > 0)
            {
                sqlcWhere = sqlcWhere.Substring(0, pos1) + 
                            " AND `user`.sno IN (SELECT sno FROM `device` WHERE org_id='" + EscapeSql(org_id) + "')"+
                            sqlcWhere.Substring(pos1);
            }
            else
            {
                // The appended filter starts with AND, so this relies on the serialized text
                // already holding a condition.
                sqlcWhere += " AND `user`.sno IN (SELECT sno FROM `device` WHERE org_id='" + EscapeSql(org_id) + "')";
            }

            var lst = GetRecords<user>(r => (user)r, "user", "*", sqlcWhere,
                                       condition.PageIndex, condition.PageSize, out count);
            // Total is copied back onto the caller's condition before the null check, so paging
            // callers get the match count even when null is returned.
            condition.Total = count;
            if (lst == null || lst.Count == 0)
            {
                return null;
            }
            return lst.ToArray();
        }
    }
}
