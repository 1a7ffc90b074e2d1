using System;

using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.SearchCondition
{
    /// <summary>
    /// Search filter for users, one FieldCondition per user column that userMaintainer filters on.
    /// </summary>
    public class UserCondition : DataSearchCondition
    {
        public FieldCondition<string> acc_name { get; set; } //账号
        public FieldCondition<string> sno { get; set; } //绑定的序列号
    }
}
