/*
 * Holds the connection that derived maintainers query through, taken from DbBase.ecology or from
 * the caller, and opens or closes it on demand.
 */
using System.Data.Common;
using System.Data;

namespace Mirorel.OA.InterfaceService.Maintainer
{
    public class BaseMaintainer
    {
        protected DbConnection conn { get; set; }

        public BaseMaintainer()
        {
            conn = DbBase.ecology;
        }
        public BaseMaintainer(DbConnection cur_conn)
        {
            conn = cur_conn;
        }

        public void OpenConn()
        {
            // With conn null the test is false, so nothing happens.
            if (conn?.State == ConnectionState.Closed)
                conn.Open();
        }
        public void CloseConn()
        {
            if (conn?.State == ConnectionState.Open)
                conn.Close();
        }
    }
}
