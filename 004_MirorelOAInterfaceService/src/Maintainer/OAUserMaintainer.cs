/*
 * Fetches one HrmResource row by loginid, renaming id to uid so that it maps onto OAUser2 along
 * with loginid, lastname and password; the result is null when no login matches.
 */
using System.Linq;
using System.Data.Common;
using Dapper;
using Mirorel.OA.InterfaceService.Models;

namespace Mirorel.OA.InterfaceService.Maintainer
{
    /// <summary>
    /// OA人员数据维护
    /// </summary>
    public class OAUserMaintainer: BaseMaintainer
    {
        /// <summary>
        /// 根据登录名查询用户
        /// </summary>
        /// <param name="loginid"></param>
        /// <returns></returns>
        public OAUser2 GetUser(string loginid)
        {
            string sql = "select id as uid,loginid,lastname,password from HrmResource where loginid=@loginid";
            var data = conn.QueryFirstOrDefault<OAUser2>(sql, new { loginid });
            return data;
        }
    }
}
