using System;

namespace Mirorel.Enterprise.Data
{
    /// <summary>
    /// 数据模型：能否增删改，以及对应的 SQL 语句。
    /// </summary>
    public interface IModel
    {
        /// <summary>
        /// 是否可以增加
        /// </summary>
        Boolean CanInsert();

        /// <summary>
        /// 是否可以更新
        /// </summary>
        Boolean CanUpdate();

        /// <summary>
        /// 是否可以删除
        /// </summary>
        Boolean CanDelete();

        /// <summary>
        /// 增加语句（以 ';' 结尾）
        /// </summary>
        String ToInsertSQLString();

        /// <summary>
        /// 更新语句（以 ';' 结尾）
        /// </summary>
        String ToUpdateSQLString();

        /// <summary>
        /// 删除语句（以 ';' 结尾）
        /// </summary>
        String ToDeleteSQLString();

        /// <summary>
        /// 按主键定位本记录的条件表达式（不含 WHERE）
        /// </summary>
        String ToKeysConditionExpr();
    }
}
